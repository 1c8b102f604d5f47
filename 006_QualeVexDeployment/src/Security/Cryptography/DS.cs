namespace QualeVex.Security.Cryptography
{
    using System.Security.Cryptography.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Names of the XML digital signature (XML-DSig) namespace.
    /// </summary>
    public static class DS
    {
        public static readonly XNamespace ds = SignedXml.XmlDsigNamespaceUrl;

        public static readonly XName Signature = ds + "Signature";
    }
}
