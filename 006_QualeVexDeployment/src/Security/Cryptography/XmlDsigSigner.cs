namespace QualeVex.Security.Cryptography
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Xml;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Signs with an RSA private key: RSA-SHA256 over exclusively canonicalized SignedInfo, SHA-256
    /// digests.
    /// </summary>
    public class XmlDsigSigner : ISigner
    {
        private readonly RSA _key;

        public XmlDsigSigner(RSA key)
        {
            _key = key ?? throw new ArgumentNullException(nameof(key));
        }

        public XElement Sign(XElement document, string reference, string id)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));

            var xml = ToXmlDocument(document);
            var signedXml = CreateSignedXml(new SignedXml(xml), id);
            var xmlReference = new Reference(reference) { DigestMethod = SignedXml.XmlDsigSHA256Url };
            xmlReference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            xmlReference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(xmlReference);
            signedXml.ComputeSignature();

            xml.DocumentElement.AppendChild(xml.ImportNode(signedXml.GetXml(), true));
            return XElement.Parse(xml.OuterXml, LoadOptions.PreserveWhitespace);
        }

        public XElement Sign(Stream data, string reference, string id)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));

            var signedXml = CreateSignedXml(new SignedXml(), id);
            signedXml.AddReference(new Reference(data) { Uri = reference, DigestMethod = SignedXml.XmlDsigSHA256Url });
            signedXml.ComputeSignature();
            return XElement.Parse(signedXml.GetXml().OuterXml, LoadOptions.PreserveWhitespace);
        }

        internal static XmlDocument ToXmlDocument(XElement element)
        {
            var xml = new XmlDocument { PreserveWhitespace = true };
            using (var reader = element.CreateReader())
            {
                xml.Load(reader);
            }

            return xml;
        }

        private SignedXml CreateSignedXml(SignedXml signedXml, string id)
        {
            signedXml.SigningKey = _key;
            signedXml.Signature.Id = id;
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
            return signedXml;
        }
    }
}
