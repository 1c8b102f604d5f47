using System.Xml.Linq;

namespace QualeVex.OpenXml.DocProperties
{
    /// <summary>
    /// Names of the document properties part: a docProperties root with one group per dialog tab,
    /// each holding one element per property, whose settings are plain attributes.
    /// </summary>
    public static class DP
    {
        public static readonly XNamespace dp = "http://schemas.qualevex.com/docProperties/2020";

        public static readonly XAttribute xmlns_dp = new XAttribute(XNamespace.Xmlns + "dp", dp.NamespaceName);

        public static readonly XName docProperties = dp + "docProperties";
        public static readonly XName titlePageProperties = dp + "titlePageProperties";
        public static readonly XName tabularFormProperties = dp + "tabularFormProperties";
        public static readonly XName templateProperties = dp + "templateProperties";

        // The negotiating parties' properties.
        public static readonly XName firstParty = dp + "firstParty";
        public static readonly XName secondParty = dp + "secondParty";

        public static readonly XName track = "track";
        public static readonly XName dataColumnName = "dataColumnName";
        public static readonly XName outlineLevel = "outlineLevel";
        public static readonly XName includeInFileName = "includeInFileName";
        public static readonly XName preserve = "preserve";
        public static readonly XName scope = "scope";
    }
}
