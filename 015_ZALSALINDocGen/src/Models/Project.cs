/*
 * Describes one user project: its identity, file name, trash and publish flags, modification date,
 * and the ProjectTemplateModel it was built from. Each of these is set through the base class's
 * SetProperty. FixedDocument, DocViewer and TemplateUpdated are marked IgnoreDataMember, so for
 * serializers that honor that attribute they exist only in memory.
 */
using ZALSALIN.DocGen.Utility;
using System;
using System.Runtime.Serialization;
using System.Windows.Documents;

namespace ZALSALIN.DocGen.Models
{
    public class Project : ViewModelBase
    {

        #region bindable properties

        private Guid _id;
        public Guid ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value, () => ID); }
        }

        private string _projectName;
        public string ProjectName
        {
            get { return _projectName; }
            set { SetProperty(ref _projectName, value, () => ProjectName); }
        }

        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set { SetProperty(ref _fileName, value, () => FileName); }
        }

        /// <summary>
        /// Both flags start at false explicitly, so a new project is neither trashed nor published
        /// until one is set.
        /// </summary>
        private bool _isTrashed = false;
        public bool IsTrashed
        {
            get { return _isTrashed; }
            set { SetProperty(ref _isTrashed, value, () => IsTrashed); }
        }

        private bool _isPublished = false;
        public bool IsPublished
        {
            get { return _isPublished; }
            set { SetProperty(ref _isPublished, value, () => IsPublished); }
        }

        private DateTime _modifiedDate;
        public DateTime ModifiedDate
        {
            get { return _modifiedDate; }
            set { SetProperty(ref _modifiedDate, value, () => ModifiedDate); }
        }

        /// <summary>
        /// WizardTemplate is kept with the project. The user's answers persist inside its Sections
        /// tree, while the template's descriptive fields are ignored for serialization inside
        /// ProjectTemplateModel.
        /// </summary>
        private ProjectTemplateModel _wizardTemplate;
        public ProjectTemplateModel WizardTemplate
        {
            get { return _wizardTemplate; }
            set { SetProperty(ref _wizardTemplate, value, () => WizardTemplate); }
        }

        private string _fixedDocument;
        [IgnoreDataMember]
        public string FixedDocument
        {
            get { return _fixedDocument; }
            set { SetProperty(ref _fixedDocument, value, () => FixedDocument); }
        }

        /// <summary>
        /// A FixedDocumentSequence is a WPF document object. It is kept out of serialized data, as
        /// is the FixedDocument string beside it.
        /// </summary>
        private FixedDocumentSequence _docViewer;
        [IgnoreDataMember]
        public FixedDocumentSequence DocViewer
        {
            get { return _docViewer; }
            set { SetProperty(ref _docViewer, value, () => DocViewer); }
        }

        private bool _templateUpdated;
        [IgnoreDataMember]
        public bool TemplateUpdated
        {
            get { return _templateUpdated; }
            set { SetProperty(ref _templateUpdated, value, () => TemplateUpdated); }
        }

        #endregion
    }
}
