/*
 * Holds one help page's metadata: name, description, type, group, template link and bookmark state
 * are set through the base class's SetProperty. ModifiedDate is a plain auto-property that carries
 * a System.Text.Json date converter. Html, IsTrashed, ContextualHelpType and GroupedHelpPages are
 * marked IgnoreDataMember, so serializers that honor that attribute read and write only the other
 * members.
 */
using ZALSALIN.DocGen.Converters;
using ZALSALIN.DocGen.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace ZALSALIN.DocGen.Models
{
    public class HelpDocument : ViewModelBase
    {

        #region properties

        /// <summary>
        /// Unlike the members below, this setter does not go through SetProperty. The converter
        /// attribute only affects how System.Text.Json writes and reads this date.
        /// </summary>
        [JsonConverter(typeof(JsonDateTimeConverter))]
        public DateTime ModifiedDate { get; set; }

        #endregion

        #region bindable properties

        private string _docName;
        public string DocName
        {
            get { return _docName; }
            set { SetProperty(ref _docName, value, () => DocName); ; }
        }

        private string _docDescription;
        public string DocDescription
        {
            get { return _docDescription; }
            set { SetProperty(ref _docDescription, value, () => DocDescription); ; }
        }

        private Utility.Enumerators.HelpDocumentType _docType;
        public Utility.Enumerators.HelpDocumentType DocType
        {
            get { return _docType; }
            set { SetProperty(ref _docType, value, () => DocType); ; }
        }

        private string _groupType;
        public string GroupType
        {
            get { return _groupType; }
            set { SetProperty(ref _groupType, value, () => GroupType); ; }
        }

        private string _templateLinkName;
        public string TemplateLinkName
        {
            get { return _templateLinkName; }
            set { SetProperty(ref _templateLinkName, value, () => TemplateLinkName); ; }
        }

        private bool _isBookmarked;
        public bool IsBookmarked
        {
            get { return _isBookmarked; }
            set { SetProperty(ref _isBookmarked, value, () => IsBookmarked); ; }
        }


        [IgnoreDataMember]
        public string Html { get; set; }

        [IgnoreDataMember]
        public bool IsTrashed { get; set; }

        [IgnoreDataMember]
        public string ContextualHelpType { get; set; }

        /// <summary>
        /// A help document can hold further help documents here, forming a group. The list is null
        /// until something assigns it, and serializers that honor IgnoreDataMember do not keep it.
        /// </summary>
        [IgnoreDataMember]
        public List<HelpDocument> GroupedHelpPages { get; set; }

        #endregion
    }
}
