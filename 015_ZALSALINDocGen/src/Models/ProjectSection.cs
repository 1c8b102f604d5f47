/*
 * Represents one section of a project template, ordered by SortOrder and holding a list of
 * ProjectSubSection objects. Serializers that honor IgnoreDataMember keep only the ID, sort order,
 * completion and error flags, and the subsection list. The title, help page and start and end
 * hints exist only in memory. Each subsection points back here through its own ParentSection,
 * which is also not serialized.
 */
using ZALSALIN.DocGen.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZALSALIN.DocGen.Models
{
    public class ProjectSection : ViewModelBase
    {
        #region bindable properties

        private Guid _projectSectionID;
        public Guid ProjectSectionID
        {
            get { return _projectSectionID; }
            set { SetProperty(ref _projectSectionID, value, () => ProjectSectionID); }
        }

        private int _sortOrder;
        public int SortOrder
        {
            get { return _sortOrder; }
            set { SetProperty(ref _sortOrder, value, () => SortOrder); }
        }

        /// <summary>
        /// IsComplete and SectionHasErrors are plain stored flags. This class does not compute them
        /// from its subsections.
        /// </summary>
        private bool _isComplete;
        public bool IsComplete
        {
            get { return _isComplete; }
            set { SetProperty(ref _isComplete, value, () => IsComplete); }
        }

        private bool _sectionHasErrors;
        public bool SectionHasErrors
        {
            get { return _sectionHasErrors; }
            set { SetProperty(ref _sectionHasErrors, value, () => SectionHasErrors); }
        }

        private string _sectionTitle;
        [IgnoreDataMember]
        public string SectionTitle
        {
            get { return _sectionTitle; }
            set { SetProperty(ref _sectionTitle, value, () => SectionTitle); }
        }

        /// <summary>
        /// The list stays null until assigned; there is no default empty list.
        /// </summary>
        private List<ProjectSubSection> _subSections;
        public List<ProjectSubSection> SubSections
        {
            get { return _subSections; }
            set { SetProperty(ref _subSections, value, () => SubSections); }
        }

        private string _sectionHelpPage;
        [IgnoreDataMember]
        public string SectionHelpPage
        {
            get { return _sectionHelpPage; }
            set { SetProperty(ref _sectionHelpPage, value, () => SectionHelpPage); }
        }

        /// <summary>
        /// StartHint and EndHint are plain strings with no default. Like SectionHelpPage, they are
        /// not serialized.
        /// </summary>
        private string _startHint;
        [IgnoreDataMember]
        public string StartHint
        {
            get { return _startHint; }
            set { SetProperty(ref _startHint, value, () => StartHint); }
        }

        private string _endHint;
        [IgnoreDataMember]
        public string EndHint
        {
            get { return _endHint; }
            set { SetProperty(ref _endHint, value, () => EndHint); }
        }

        #endregion
    }
}
