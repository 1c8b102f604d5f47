using ZALSALIN.DocGen.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZALSALIN.DocGen.Models
{
    /// <summary>
    /// One input control of a template subsection, with its token, hint, defaults and options.
    /// </summary>
    public class Control : ViewModelBase
    {
        #region bindable properties

        private Guid _controlID;
        public Guid ControlID
        {
            get { return _controlID; }
            set { SetProperty(ref _controlID, value, () => ControlID); }
        }

        private int _sortOrder;
        public int SortOrder
        {
            get { return _sortOrder; }
            set { SetProperty(ref _sortOrder, value, () => SortOrder); }
        }

        private Enumerators.ControlType _controlType;
        public Enumerators.ControlType ControlType
        {
            get { return _controlType; }
            set { SetProperty(ref _controlType, value, () => ControlType); }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value, () => Title); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, () => Name); }
        }

        private string _replaceToken;
        public string ReplaceToken
        {
            get { return _replaceToken; }
            set { SetProperty(ref _replaceToken, value, () => ReplaceToken); }
        }

        private string _controlHint;
        public string ControlHint
        {
            get { return _controlHint; }
            set { SetProperty(ref _controlHint, value, () => ControlHint); }
        }

        private string _defaultFontType = "Times New Roman";
        public string DefaultFontType
        {
            get { return _defaultFontType; }
            set { SetProperty(ref _defaultFontType, value, () => DefaultFontType); }
        }

        private double? _defaultFontSize;
        public double? DefaultFontSize
        {
            get { return _defaultFontSize; }
            set { SetProperty(ref _defaultFontSize, value, () => DefaultFontSize); }
        }

        private string _dateFormat = "Short";
        public string DateFormat
        {
            get { return _dateFormat; }
            set { SetProperty(ref _dateFormat, value, () => DateFormat); }
        }

        private bool _isRequired;
        public bool IsRequired
        {
            get { return _isRequired; }
            set { SetProperty(ref _isRequired, value, () => IsRequired); }
        }

        private bool _isGlobal;
        public bool IsGlobal
        {
            get { return _isGlobal; }
            set { SetProperty(ref _isGlobal, value, () => IsGlobal); }
        }

        private bool _requiresSave;
        public bool RequiresSave
        {
            get { return _requiresSave; }
            set { SetProperty(ref _requiresSave, value, () => RequiresSave); }
        }

        private string _userInput;
        public string UserInput
        {
            get { return _userInput; }
            set { SetProperty(ref _userInput, value, () => UserInput); }
        }

        private DateTime _userInputDate = DateTime.Now;
        public DateTime UserInputDate
        {
            get { return _userInputDate; }
            set { SetProperty(ref _userInputDate, value, () => UserInputDate); }
        }

        private string _userInputRichText;
        public string UserInputRichText
        {
            get { return _userInputRichText; }
            set { SetProperty(ref _userInputRichText, value, () => UserInputRichText); }
        }

        private string _userSelectedImage;
        public string UserSelectedImage
        {
            get { return _userSelectedImage; }
            set { SetProperty(ref _userSelectedImage, value, () => UserSelectedImage); }
        }

        private ControlOption _userInputOption;
        public ControlOption UserInputOption
        {
            get { return _userInputOption; }
            set { SetProperty(ref _userInputOption, value, () => UserInputOption); }
        }

        private string _userInputCheckedOption;
        public string UserInputCheckedOption
        {
            get { return _userInputCheckedOption; }
            set { SetProperty(ref _userInputCheckedOption, value, () => UserInputCheckedOption); }
        }

        private List<ControlOption> _options;
        public List<ControlOption> Options
        {
            get { return _options; }
            set { SetProperty(ref _options, value, () => Options); }
        }

        private SubSection _parentSubSection;
        [IgnoreDataMember]
        public SubSection ParentSubSection
        {
            get { return _parentSubSection; }
            set { SetProperty(ref _parentSubSection, value, () => ParentSubSection); }
        }

        #endregion
    }
}
