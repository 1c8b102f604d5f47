/*
 * Represents one input control within a template subsection: its type, labels, hints, default
 * font, replacement token, options, and the values the user entered. Descriptive members are
 * marked IgnoreDataMember, while the ID, sort order, user inputs and the save and error flags
 * persist. ParentSubSection points back to the owning ProjectSubSection. When it is set, every
 * user input setter except UserInputCheckedOption flags that subsection as needing a save.
 * ProjectControlOption writes into UserInputOption and UserInputCheckedOption when its IsChecked
 * changes.
 */
using ZALSALIN.DocGen.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZALSALIN.DocGen.Models
{
    public class ProjectControl : ViewModelBase
    {

        #region bindable properties

        /// <summary>
        /// ProjectControlID and SortOrder persist, so a saved control keeps its identity and
        /// position. Its type, title, hints and other descriptive members are not written.
        /// </summary>
        private Guid _projectControlID;
        public Guid ProjectControlID
        {
            get { return _projectControlID; }
            set { SetProperty(ref _projectControlID, value, () => ProjectControlID); }
        }
        private int _sortOrder;
        public int SortOrder
        {
            get { return _sortOrder; }
            set { SetProperty(ref _sortOrder, value, () => SortOrder); }
        }

        private Enumerators.ControlType _controlType;

        [IgnoreDataMember]
        public Enumerators.ControlType ControlType
        {
            get { return _controlType; }
            set { SetProperty(ref _controlType, value, () => ControlType); }
        }

        private string _title;
        [IgnoreDataMember]
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value, () => Title); }
        }

        private string _name;
        [IgnoreDataMember]
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, () => Name); }
        }

        private string _replaceToken;
        [IgnoreDataMember]
        public string ReplaceToken
        {
            get { return _replaceToken; }
            set { SetProperty(ref _replaceToken, value, () => ReplaceToken); }
        }

        private string _controlHint;
        [IgnoreDataMember]
        public string ControlHint
        {
            get { return _controlHint; }
            set { SetProperty(ref _controlHint, value, () => ControlHint); }
        }

        /// <summary>
        /// New controls default to Times New Roman. DefaultFontSize stays null until it is
        /// assigned.
        /// </summary>
        private string _defaultFontType = "Times New Roman";
        [IgnoreDataMember]
        public string DefaultFontType
        {
            get { return _defaultFontType; }
            set { SetProperty(ref _defaultFontType, value, () => DefaultFontType); }
        }

        private double? _defaultFontSize;
        [IgnoreDataMember]
        public double? DefaultFontSize
        {
            get { return _defaultFontSize; }
            set { SetProperty(ref _defaultFontSize, value, () => DefaultFontSize); }
        }

        private string _html;
        [IgnoreDataMember]
        public string Html
        {
            get { return _html; }
            set { SetProperty(ref _html, value, () => Html); }
        }

        [IgnoreDataMember]
        private List<ProjectControlOption> _options;
        /// <summary>
        /// These are the choices of a radio button or check box control. ProjectControlOption
        /// expects this list to be non-null when one of its entries is checked or unchecked while
        /// the parent links are set.
        /// </summary>
        public List<ProjectControlOption> Options
        {
            get { return _options; }
            set { SetProperty(ref _options, value, () => Options); }
        }

        /// <summary>
        /// This back-pointer is not serialized. While it is null, the input setters below store
        /// values without marking any subsection for saving.
        /// </summary>
        private ProjectSubSection _parentSubSection;
        [IgnoreDataMember]
        public ProjectSubSection ParentSubSection
        {
            get { return _parentSubSection; }
            set { SetProperty(ref _parentSubSection, value, () => ParentSubSection); }
        }

        private string _userInput;
        public string UserInput
        {
            get { return _userInput; }
            set
            {
                // The subsection is flagged after every assignment, including one that passes the
                // same value again, because nothing here compares the old and new values.
                SetProperty(ref _userInput, value, () => UserInput);
                if (ParentSubSection != null)
                {
                    ParentSubSection.SubSectionRequiresSave = true;
                }
            }
        }

        /// <summary>
        /// The value starts at the moment the control object is created, not when the user enters a
        /// date. Setting it marks the parent subsection for saving like the other inputs.
        /// </summary>
        private DateTime _userInputDate = DateTime.Now;
        public DateTime UserInputDate
        {
            get { return _userInputDate; }
            set
            {
                SetProperty(ref _userInputDate, value, () => UserInputDate);
                if (ParentSubSection != null)
                {
                    ParentSubSection.SubSectionRequiresSave = true;
                }
            }
        }

        /// <summary>
        /// The format defaults to the text Short, and this class does not interpret it.
        /// </summary>
        private string _dateFormat = "Short";
        public string DateFormat
        {
            get { return _dateFormat; }
            set { SetProperty(ref _dateFormat, value, () => DateFormat); }
        }

        private string _userInputRichText;
        public string UserInputRichText
        {
            get { return _userInputRichText; }
            set
            {
                SetProperty(ref _userInputRichText, value, () => UserInputRichText);
                if (ParentSubSection != null)
                {
                    ParentSubSection.SubSectionRequiresSave = true;
                }
            }
        }

        private string _userSelectedImage;
        public string UserSelectedImage
        {
            get { return _userSelectedImage; }
            set
            {
                SetProperty(ref _userSelectedImage, value, () => UserSelectedImage);
                if (ParentSubSection != null)
                {
                    ParentSubSection.SubSectionRequiresSave = true;
                }
            }
        }

        /// <summary>
        /// For radio buttons, ProjectControlOption.IsChecked puts the matching option here, or null
        /// on uncheck. This setter then flags the subsection.
        /// </summary>
        private ProjectControlOption _userInputOption;
        public ProjectControlOption UserInputOption
        {
            get { return _userInputOption; }
            set
            {
                SetProperty(ref _userInputOption, value, () => UserInputOption);
                if (ParentSubSection != null)
                {
                    ParentSubSection.SubSectionRequiresSave = true;
                }
            }
        }

        /// <summary>
        /// Holds the Value of every checked option, each followed by a space, as rebuilt by
        /// ProjectControlOption.IsChecked. Unlike the setters above, it does not touch
        /// SubSectionRequiresSave, so the option setter flags the subsection itself.
        /// </summary>
        private string _userInputCheckedOption;
        public string UserInputCheckedOption
        {
            get { return _userInputCheckedOption; }
            set { SetProperty(ref _userInputCheckedOption, value, () => UserInputCheckedOption); }
        }

        private bool _isRequired;
        [IgnoreDataMember]
        public bool IsRequired
        {
            get { return _isRequired; }
            set { SetProperty(ref _isRequired, value, () => IsRequired); }
        }

        /// <summary>
        /// RequiresSave and HasError are per-control flags that persist. Nothing in this class sets
        /// them, and they are separate from SubSectionRequiresSave.
        /// </summary>
        private bool _requiresSave;
        public bool RequiresSave
        {
            get { return _requiresSave; }
            set { SetProperty(ref _requiresSave, value, () => RequiresSave); }
        }

        private bool _hasError;
        public bool HasError
        {
            get { return _hasError; }
            set { SetProperty(ref _hasError, value, () => HasError); }
        }

        private bool _isGlobal;
        [IgnoreDataMember]
        public bool IsGlobal
        {
            get { return _isGlobal; }
            set { SetProperty(ref _isGlobal, value, () => IsGlobal); }
        }

        #endregion
    }
}
