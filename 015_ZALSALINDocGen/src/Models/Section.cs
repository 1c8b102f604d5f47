using ZALSALIN.DocGen.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZALSALIN.DocGen.Models
{
    /// <summary>
    /// A wizard step of a template. The back-links of its subsections are not serialized.
    /// </summary>
    public class Section : ViewModelBase
    {
        #region bindable properties

        private Guid _sectionID;
        public Guid SectionID
        {
            get { return _sectionID; }
            set { SetProperty(ref _sectionID, value, () => SectionID); }
        }

        private int _sortOrder;
        public int SortOrder
        {
            get { return _sortOrder; }
            set { SetProperty(ref _sortOrder, value, () => SortOrder); }
        }

        private string _sectionTitle;
        public string SectionTitle
        {
            get { return _sectionTitle; }
            set { SetProperty(ref _sectionTitle, value, () => SectionTitle); }
        }

        private string _startHint;
        public string StartHint
        {
            get { return _startHint; }
            set { SetProperty(ref _startHint, value, () => StartHint); }
        }

        private string _endHint;
        public string EndHint
        {
            get { return _endHint; }
            set { SetProperty(ref _endHint, value, () => EndHint); }
        }

        private string _sectionHelpPage;
        public string SectionHelpPage
        {
            get { return _sectionHelpPage; }
            set { SetProperty(ref _sectionHelpPage, value, () => SectionHelpPage); }
        }

        private bool _isComplete;
        public bool IsComplete
        {
            get { return _isComplete; }
            set { SetProperty(ref _isComplete, value, () => IsComplete); }
        }

        private List<SubSection> _subSections;
        public List<SubSection> SubSections
        {
            get { return _subSections; }
            set { SetProperty(ref _subSections, value, () => SubSections); }
        }

        #endregion
    }
}
