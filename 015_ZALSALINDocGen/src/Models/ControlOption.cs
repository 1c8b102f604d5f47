using ZALSALIN.DocGen.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZALSALIN.DocGen.Models
{
    /// <summary>
    /// One choice of a template's drop-down, radio or check control.
    /// </summary>
    public class ControlOption : ViewModelBase
    {
        #region bindable properties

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
            set { SetProperty(ref _isChecked, value, () => IsChecked); }
        }

        private Control _parentControl;
        [IgnoreDataMember]
        public Control ParentControl
        {
            get { return _parentControl; }
            set { SetProperty(ref _parentControl, value, () => ParentControl); }
        }

        #endregion
    }
}
