/*
 * Represents one subsection inside a ProjectSection, holding its ordered list of ProjectControl
 * objects. Controls set SubSectionRequiresSave to true whenever the user changes an input, giving
 * one dirty flag per subsection, and this class never clears it. The title, contextual help page
 * and the ParentSection back-pointer are not serialized. The ID, order, controls, save flag and
 * error count are.
 */
using ZALSALIN.DocGen.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZALSALIN.DocGen.Models
{
    public class ProjectSubSection : ViewModelBase
    {

        #region bindable properties

        private Guid _projectSubSectionID;
        public Guid ProjectSubSectionID
        {
            get { return _projectSubSectionID; }
            set { SetProperty(ref _projectSubSectionID, value, () => ProjectSubSectionID); }
        }

        private int _sortOrder;
        public int SortOrder
        {
            get { return _sortOrder; }
            set { SetProperty(ref _sortOrder, value, () => SortOrder); }
        }

        private string _title;
        [IgnoreDataMember]
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value, () => Title); }
        }

        /// <summary>
        /// This back-pointer to the owning section is not serialized. With serializers that honor
        /// IgnoreDataMember, it is null after loading until something assigns it.
        /// </summary>
        private ProjectSection _parentSection;
        [IgnoreDataMember]
        public ProjectSection ParentSection
        {
            get { return _parentSection; }
            set { SetProperty(ref _parentSection, value, () => ParentSection); }
        }

        private string _contextualHelpPage;
        [IgnoreDataMember]
        public string ContextualHelpPage
        {
            get { return _contextualHelpPage; }
            set { SetProperty(ref _contextualHelpPage, value, () => ContextualHelpPage); }
        }

        private List<ProjectControl> _controls;
        public List<ProjectControl> Controls
        {
            get { return _controls; }
            set { SetProperty(ref _controls, value, () => Controls); }
        }

        private bool _subSectionRequiresSave;
        public bool SubSectionRequiresSave
        {
            get { return _subSectionRequiresSave; }
            set { SetProperty(ref _subSectionRequiresSave, value, () => SubSectionRequiresSave); }
        }

        /// <summary>
        /// A plain stored count; nothing in this class derives it from the controls' HasError
        /// flags.
        /// </summary>
        private int _subSectionErrorCount;
        public int SubSectionErrorCount
        {
            get { return _subSectionErrorCount; }
            set { SetProperty(ref _subSectionErrorCount, value, () => SubSectionErrorCount); }
        }
        #endregion
    }
}
