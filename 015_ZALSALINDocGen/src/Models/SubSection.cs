using ZALSALIN.DocGen.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZALSALIN.DocGen.Models
{
    /// <summary>
    /// A group of controls within a template section.
    /// </summary>
    public class SubSection : ViewModelBase
    {
        #region bindable properties

        private Guid _subSectionID;
        public Guid SubSectionID
        {
            get { return _subSectionID; }
            set { SetProperty(ref _subSectionID, value, () => SubSectionID); }
        }

        private int _sortOrder;
        public int SortOrder
        {
            get { return _sortOrder; }
            set { SetProperty(ref _sortOrder, value, () => SortOrder); }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value, () => Title); }
        }

        private string _contextualHelpPage;
        public string ContextualHelpPage
        {
            get { return _contextualHelpPage; }
            set { SetProperty(ref _contextualHelpPage, value, () => ContextualHelpPage); }
        }

        private Section _parentSection;
        [IgnoreDataMember]
        public Section ParentSection
        {
            get { return _parentSection; }
            set { SetProperty(ref _parentSection, value, () => ParentSection); }
        }

        private List<Control> _controls;
        public List<Control> Controls
        {
            get { return _controls; }
            set { SetProperty(ref _controls, value, () => Controls); }
        }

        private int _subSectionErrorCount;
        public int SubSectionErrorCount
        {
            get { return _subSectionErrorCount; }
            set { SetProperty(ref _subSectionErrorCount, value, () => SubSectionErrorCount); }
        }

        private bool _subSectionRequiresSave;
        public bool SubSectionRequiresSave
        {
            get { return _subSectionRequiresSave; }
            set { SetProperty(ref _subSectionRequiresSave, value, () => SubSectionRequiresSave); }
        }

        #endregion
    }
}
