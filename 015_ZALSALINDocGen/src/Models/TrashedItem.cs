using ZALSALIN.DocGen.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZALSALIN.DocGen.Models
{
    /// <summary>
    /// A row of the trash list: a trashed project or help page.
    /// </summary>
    public class TrashedItem : ViewModelBase
    {
        #region bindable properties

        private Guid _iD;
        public Guid ID
        {
            get { return _iD; }
            set { SetProperty(ref _iD, value, () => ID); }
        }

        private string _fileType;
        public string FileType
        {
            get { return _fileType; }
            set { SetProperty(ref _fileType, value, () => FileType); }
        }

        private DateTime _modifiedDate;
        public DateTime ModifiedDate
        {
            get { return _modifiedDate; }
            set { SetProperty(ref _modifiedDate, value, () => ModifiedDate); }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, () => Name); }
        }

        #endregion
    }
}
