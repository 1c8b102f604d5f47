namespace QualeVex.Security.Cryptography
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Verifies signatures made by <see cref="XmlDsigSigner"/> against one trusted RSA public key;
    /// a key carried in the signature itself is not trusted.
    /// </summary>
    public class XmlDsigVerifier : IVerifier
    {
        private readonly RSA _key;

        public XmlDsigVerifier(RSA key)
        {
            _key = key ?? throw new ArgumentNullException(nameof(key));
        }

        public bool Verify(XElement signedDocument, string id)
        {
            if (signedDocument == null) throw new ArgumentNullException(nameof(signedDocument));

            var xml = XmlDsigSigner.ToXmlDocument(signedDocument);
            var signature = xml.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)
                .OfType<XmlElement>()
                .FirstOrDefault(element => element.GetAttribute("Id") == id);
            if (signature == null)
            {
                return false;
            }

            try
            {
                var signedXml = new SignedXml(xml);
                signedXml.LoadXml(signature);
                // Only a signature over the whole document counts, so no unsigned part can be
                // added beside a signed one.
                return signedXml.SignedInfo.References.Cast<Reference>().All(reference => reference.Uri == "")
                    && signedXml.CheckSignature(_key);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        public bool Verify(Stream data, XElement signature)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (signature == null) throw new ArgumentNullException(nameof(signature));

            try
            {
                var loaded = new SignedXml();
                loaded.LoadXml(XmlDsigSigner.ToXmlDocument(signature).DocumentElement);
                if (loaded.SignedInfo.References.Count != 1)
                {
                    return false;
                }

                // A detached reference can't be resolved from the signature alone, so SignedInfo is
                // built again around the stream with the signed digest and signature value; the
                // signature check then covers the digest and the stream must match it.
                var signedReference = (Reference)loaded.SignedInfo.References[0];
                var signedXml = new SignedXml();
                signedXml.SignedInfo.CanonicalizationMethod = loaded.SignedInfo.CanonicalizationMethod;
                signedXml.SignedInfo.SignatureMethod = loaded.SignedInfo.SignatureMethod;
                signedXml.AddReference(new Reference(data)
                {
                    Uri = signedReference.Uri,
                    DigestMethod = signedReference.DigestMethod,
                    DigestValue = signedReference.DigestValue
                });
                signedXml.Signature.SignatureValue = loaded.SignatureValue;
                return signedXml.CheckSignature(_key);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
