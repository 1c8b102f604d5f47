/*
 * Wraps one format description in an object a view can bind to. The constructor copies all eight
 * values through the public setters. Each setter compares the new value with the stored one and
 * raises a change notification only if they differ. GetHashCode and ToString let the object stand
 * directly as a ComboBox item, showing its Info text.
 */
namespace OBDAVIAWizard.ViewModel
{
    /// <summary>
    /// Bindable copy of an OBDAVIAFormatInfo; each setter raises PropertyChanged only when the value
    /// differs.
    /// </summary>
    public class FormatInfo : PropertyChangedBase
    {
        #region <Memebers>

        OBDAVIAFormat format;
        string name;
        string info;
        bool isAttachable;
        bool isProtectable;
        string extension;
        bool canUseAttachedDocAsMsgText;
        bool hasPdfPermissions;

        #endregion // </Members>

        /// <summary>
        /// Assigning through the setters fires PropertyChanged for each field that differs from its
        /// default, but nothing can be subscribed yet. A null fi throws on the first read.
        /// </summary>
        public FormatInfo(OBDAVIAFormatInfo fi)
        {
            Format = fi.Format;
            Name = fi.Name;
            Info = fi.Info;
            IsAttachable = fi.IsAttachable;
            IsProtectable = fi.IsProtectable;
            Extension = fi.Extension;
            CanUseAttachedDocAsMsgText = fi.CanUseAttachedDocAsMsgText;
            HasPdfPermissions = fi.HasPdfPermissions;
        }

        public OBDAVIAFormat Format
        {
            get { return format; }
            set
            {
                // Enum values compare by underlying value, so setting the same format again raises
                // nothing.
                if (format != value)
                {
                    format = value;
                    RaisePropertyChanged("Format");
                }
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                // String != compares content, not reference, so an equal string from another
                // source causes no notification.
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public string Info
        {
            get { return info; }
            set
            {
                if (info != value)
                {
                    info = value;
                    RaisePropertyChanged("Info");
                }
            }
        }

        public bool IsAttachable
        {
            get { return isAttachable; }
            set
            {
                if (isAttachable != value)
                {
                    isAttachable = value;
                    RaisePropertyChanged("IsAttachable");
                }
            }
        }

        public bool IsProtectable
        {
            get { return isProtectable; }
            set
            {
                if (isProtectable != value)
                {
                    isProtectable = value;
                    RaisePropertyChanged("IsProtectable");
                }
            }
        }

        public string Extension
        {
            get { return extension; }
            set
            {
                if (extension != value)
                {
                    extension = value;
                    RaisePropertyChanged("Extension");
                }
            }
        }

        public bool CanUseAttachedDocAsMsgText
        {
            get { return canUseAttachedDocAsMsgText; }
            set
            {
                if (canUseAttachedDocAsMsgText != value)
                {
                    canUseAttachedDocAsMsgText = value;
                    RaisePropertyChanged("CanUseAttachedDocAsMsgText");
                }
            }
        }

        public bool HasPdfPermissions
        {
            get { return hasPdfPermissions; }
            set
            {
                if (hasPdfPermissions != value)
                {
                    hasPdfPermissions = value;
                    RaisePropertyChanged("HasPdfPermissions");
                }
            }
        }

        // Need for ComboBox default DisplayMemberPath
        public override int GetHashCode()
        {
            // The hash is the enum's underlying integer, so two instances with the same Format
            // hash alike whatever their other fields hold.
            return (int)Format;
        }

        // Need for ComboBox default DisplayMemberPath
        public override string ToString()
        {
            // Returns the Info text, so a ComboBox with no DisplayMemberPath shows Info rather
            // than Name.
            return Info;
        }
    }

}
