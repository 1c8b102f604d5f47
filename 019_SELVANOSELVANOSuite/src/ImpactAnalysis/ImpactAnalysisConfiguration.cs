namespace SELVANO.SELVANOSuite.QuaveFen
{
    // The configuration an impact analysis report is run with, and the table it returns; these are the data of
    // the QuaveFen impact analysis service (018), which ImpactAnalysisReport reads and fills.

    public class ImpactAnalysisConfiguration
    {
        public Mapping[] mappings;
        /// <summary>Paths of nodes; each path runs from the left elements to the right elements.</summary>
        public ImpactAnalysisNode[][] connections;
        public string modelsQuery;
        public string rowCombiningAttribute;
        public string[] separator;
        /// <summary>Per column: the datatype, then its format.</summary>
        public string[][] columnFormats;
    }

    /// <summary>Maps a value to the text shown instead.</summary>
    public class Mapping
    {
        public string from;
        public string to;
    }

    public class ImpactAnalysisNode
    {
        public string nodeLabel;
        public string[] elementTypes;
        public string filter;
        public string customQuery;
        public bool instance;
        public int matchingLevel;
        public string[] attributes;
        public string[] attributeLabels;
        public string[] portalLinkAttributes;
        public string[] connectionToPrevious;
        public string[] connectionToNext;
        public bool connectionToPreviousAsAttribute;
        public bool connectionToNextAsAttribute;
        public string connectionToPreviousAttributeLabel;
        public string connectionToNextAttributeLabel;
        public bool includeRelationToSelf;
        public bool preserveNonMatching;
    }

    public class ResultDataTable
    {
        public ResultDataTableHeader[] headers;
        public ResultDataTableRow[] rows;
    }

    public class ResultDataTableHeader
    {
        public ResultDataTableHeaderCell[] cells;
    }

    public class ResultDataTableHeaderCell
    {
        public string label;
        public int columnSpan;
    }

    public class ResultDataTableRow
    {
        public ResultDataTableCell[] cells;
        public string leftIdentifier;
        public string rightIdentifier;
    }

    public class ResultDataTableCell
    {
        public string rawValue;
        public string formattedValue;
        public string sortValue;
    }
}
