/*
 * Represents one choice of a radio button or check box control, stored as a Key and Value pair
 * with a checked state. When IsChecked changes and the option is linked to a control that is
 * itself linked to a subsection, the setter writes the selection back into that control. It then
 * marks the subsection as needing a save. ParentControl is not serialized, so an unlinked option
 * only records its own state.
 */
using ZALSALIN.DocGen.Utility;
using System.Linq;
using System.Runtime.Serialization;

namespace ZALSALIN.DocGen.Models
{
    public class ProjectControlOption : ViewModelBase
    {
        #region bindable properties

        private ProjectControl _parentControl;
        [IgnoreDataMember]
        public ProjectControl ParentControl
        {
            get { return _parentControl; }
            set { SetProperty(ref _parentControl, value, () => ParentControl); }
        }

        private string _key;
        public string Key
        {
            get { return _key; }
            set { SetProperty(ref _key, value, () => Key); }
        }

        private string _value;
        public string Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value, () => Value); }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // The new state is stored first, so the loops below already see this option's
                // updated IsChecked.
                SetProperty(ref _isChecked, value, () => IsChecked);
                if (ParentControl != null && ParentControl.ParentSubSection != null)
                {
                    if (IsChecked)
                    {
                        if (ParentControl.ControlType == Enumerators.ControlType.RadioButton)
                        {
                            // SingleOrDefault matches on Key. No match gives null, and two options
                            // with the same Key throw InvalidOperationException.
                            ParentControl.UserInputOption = ParentControl.Options.SingleOrDefault(p => p.Key == Key);
                        }
                        if (ParentControl.ControlType == Enumerators.ControlType.CheckBox)
                        {
                            // The string is cleared and rebuilt from all options in list order.
                            // For options A checked, B unchecked and C checked, it becomes "A C "
                            // with a trailing space.
                            ParentControl.UserInputCheckedOption = "";
                            foreach (ProjectControlOption option in ParentControl.Options)
                            {
                                if (option.IsChecked)
                                {
                                    ParentControl.UserInputCheckedOption += option.Value + " ";
                                }
                            }
                        }
                    }
                    else
                    {
                        // Unchecking any radio option clears the selection. When one option is
                        // checked and another is unchecked, whichever setter runs last decides
                        // UserInputOption.
                        if (ParentControl.ControlType == Enumerators.ControlType.RadioButton)
                        {
                            ParentControl.UserInputOption = null;
                        }
                        if (ParentControl.ControlType == Enumerators.ControlType.CheckBox)
                        {
                            // After an uncheck, the string is rebuilt from the options still
                            // checked, or emptied when none remains checked.
                            ProjectControlOption checkedOption = ParentControl.Options.FirstOrDefault(p => p.IsChecked == true);
                            if (checkedOption == null)
                            {
                                ParentControl.UserInputCheckedOption = "";
                            }
                            else
                            {
                                ParentControl.UserInputCheckedOption = "";
                                foreach (ProjectControlOption option in ParentControl.Options)
                                {
                                    if (option.IsChecked)
                                    {
                                        ParentControl.UserInputCheckedOption += option.Value + " ";
                                    }
                                }
                            }
                        }
                    }
                    ParentControl.ParentSubSection.SubSectionRequiresSave = true;
                }
            }
        }

        #endregion
    }
}
