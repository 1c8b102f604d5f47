/*
 * Keeps the message page's attachment list in step with the shared WizardVM. AttachInfo holds a
 * path or field name plus an enabled flag and calls a page callback whenever that flag flips.
 * AttachmentInfos is the observable list shown in the view and mirrors adds and removes into
 * Results. The page derives all, some and non-empty states from the list on demand, and
 * OnAttachInfosChanged re-announces them after a change. Commands add files or fields, remove the
 * selected entry and set every entry's flag at once, sending exceptions to Results.OnError.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Microsoft.Win32;
using CheckBox = System.Windows.Controls.CheckBox;
using ListView = System.Windows.Controls.ListView;
using OBDAVIAWizard.View;

namespace OBDAVIAWizard.ViewModel
{
    using Func = Func<string, AttachInfo>;
    
    public class AttachInfo : PropertyChangedBase
    {
        /// <summary>
        /// IsEnabled is set before _onChanged is assigned. This works only because the flag is
        /// already false, so the setter sees no change and never invokes the still-null callback.
        /// </summary>
        public AttachInfo(string attPath, Action onChanged)
        {
            FullName = attPath;
            IsEnabled = false;
            _onChanged = onChanged;
        }

        private readonly Action _onChanged;
        private string _fullName;
        public string FullName
        {
            get { return _fullName; }
            set
            {
                if (_fullName == value)
                    return;
                _fullName = value;
                RaisePropertyChanged(nameof(FullName));
            }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    // The owner callback runs before this item's own change is raised, so the
                    // page's derived states refresh on every flip.
                    _onChanged();
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }
    }

    [ComVisible(false)]
    public class AttachmentInfos : ObservableCollection<AttachInfo>
    {
        private MessagePage _parent;

        /// <summary>
        /// Items built from existing paths are wired to the page callback but not added to Results,
        /// since these paths already come from there.
        /// </summary>
        public AttachmentInfos(MessagePage msgPage, IEnumerable<string> attPaths)
            : base(attPaths.Select(new Func(attPath => new AttachInfo(attPath, msgPage.OnAttachInfosChanged))))
        {
            _parent = msgPage;
        }

        /// <summary>
        /// Adds to the view list and to Results first, then sets the flag. A true value fires the
        /// callback with the new item already counted; with false the setter sees no change and no
        /// callback runs.
        /// </summary>
        public AttachInfo Add(string attPath, bool isEnabled)
        {
            var att = new AttachInfo(attPath, _parent.OnAttachInfosChanged);
            base.Add(att);
            _parent.Results.AddAttach(attPath);

            att.IsEnabled = isEnabled;
            return att;
        }

        /// <summary>
        /// Declared with new, so the Results sync and page refresh run only when called through an
        /// AttachmentInfos reference, not through Collection&lt;T&gt; or IList.
        /// </summary>
        public new bool Remove(AttachInfo attInfo)
        {
            var res = base.Remove(attInfo);
            _parent.Results.RemoveAttach(attInfo.FullName);
            _parent.OnAttachInfosChanged();
            return res;
        }
    }

    public class MessagePage : PageBase
    {
        private AttachmentInfos _attachInfos;
        private bool _hasAttachInfos;

        public MessagePage(WizardVM wiz) : base(wiz)
        {
            // A null attachment list in Results starts the page with no entries.
            AttachInfos = new AttachmentInfos(this, Results.Attachments ?? new string[0]);
        }

        public override bool IsCurrentPage => base.IsCurrentPage;

        /// <summary>
        /// Returns a fresh delegate each time it is read; raising the derived properties together
        /// keeps bindings to them in step with the list.
        /// </summary>
        public Action OnAttachInfosChanged => () =>
        {
            OnPropertyChanged(nameof(AttachInfosSomeEnabled));
            OnPropertyChanged(nameof(AttachInfosAllEnabled));
            OnPropertyChanged(nameof(AttachInfosNonEmpty));
            OnPropertyChanged(nameof(AttachInfos));
        };

        public AttachmentInfos AttachInfos
        {
            get { return _attachInfos; }
            set
            {
                if (_attachInfos == value)
                    return;
                _attachInfos = value;
                RaisePropertyChanged(nameof(AttachInfos));
            }
        }

        /// <summary>
        /// Tri-state summary: true when the list is non-empty and every item is enabled, false when
        /// none is enabled or the list is empty, null when only some are. Example: 3 items with 1
        /// enabled gives some 1 and all 3, so null; 0 items gives some == all == 0, so false.
        /// </summary>
        public bool? AttachInfosAllEnabled
        {
            get
            {
                var some = AttachInfos.Where(att => att.IsEnabled).Count();
                var all = AttachInfos.Count();
                return (some == all)
                    ? (0 < all) ? (bool?) true : false
                    : (0 < some) ? default(bool?) : (bool?) false;
            }
        }

        public bool AttachInfosSomeEnabled
        {
            get
            {
                var some = AttachInfos.Where(att => att.IsEnabled).Count();
                return 0 < some;
            }
        }

        public bool AttachInfosNonEmpty
        {
            get
            {
                // The getter recounts and stores into the field on every read, so the stored value
                // follows the list regardless of the setter.
                _hasAttachInfos = 0 < AttachInfos.Count();
                return _hasAttachInfos;
            }
            set
            {
                if (_hasAttachInfos == value)
                    return;
                _hasAttachInfos = value;
                RaisePropertyChanged(nameof(AttachInfosNonEmpty));
            }
        }

        public override string DisplayName => "MessageSettings"; // NOI18N

        internal override bool IsValid()
        {
            return true;
        }

        private RelayCommand<CheckBox> _checkAllAtts;
        public ICommand CheckAllAttachments
        {
            get
            {
                return _checkAllAtts ?? (_checkAllAtts = new RelayCommand<CheckBox>(checkEnableAtts =>
                        {
                            try
                            {
                                // An indeterminate (null) checkbox counts as unchecked; each item
                                // whose flag actually changes fires the page callback.
                                var ischecked = checkEnableAtts.IsChecked ?? false;
                                foreach (var att in AttachInfos)
                                {
                                    att.IsEnabled = ischecked;
                                }
                            }
                            catch (Exception ex)
                            {
                                Results.OnError(ex);
                            }
                        }
                    ));
            }
        }

        private RelayCommand<ListView> _addFile;
        public ICommand AddFileAttach
        {
            get
            {
                return _addFile ?? (_addFile = new RelayCommand<ListView>(lvAtts =>
                        {
                            try
                            {
                                var dlg = new OpenFileDialog
                                {
                                    Filter = "All files (*.*)|*.*",
                                    CheckFileExists = true,
                                    Multiselect = true
                                };
                                // ShowDialog returns bool?; only an explicit true adds the files,
                                // each enabled, and then the last entry is selected.
                                var result = dlg.ShowDialog();
                                if (result != null && (bool)result)
                                {
                                    foreach (var strFile in dlg.FileNames)
                                    {
                                        AttachInfos.Add(strFile, true);
                                    }
                                    lvAtts.SelectedIndex = AttachInfos.Count - 1;
                                }
                            }
                            catch (Exception ex)
                            {
                                Results.OnError(ex);
                            }
                        }
                    ));
            }
        }

        private RelayCommand<ListView> _addField;
        public ICommand AddFieldAttach
        {
            get
            {
                return _addField ?? (_addField = new RelayCommand<ListView>(lvAtts =>
                        {
                            try
                            {
                                // The chosen field name is stored as an attachment entry, enabled,
                                // just like a file path.
                                var strField = InsertFieldDlg.Do(System.Windows.Window.GetWindow(lvAtts), Results.FieldNames);
                                if (!string.IsNullOrEmpty(strField))
                                {
                                    AttachInfos.Add(strField, true);
                                    lvAtts.SelectedIndex = AttachInfos.Count - 1;
                                }
                            }
                            catch (Exception ex)
                            {
                                Results.OnError(ex);
                            }
                        }
                    ));
            }
        }

        private RelayCommand<ListView> _removeAtt;
        public ICommand RemoveAttach
        {
            get
            {
                return _removeAtt ?? (_removeAtt = new RelayCommand<ListView>(lvAtts =>
                        {
                            try
                            {
                                // AttachmentInfos.Remove already removes the entry from Results;
                                // Results.OnRemoveAttach is then called with the same name.
                                var selItem = (AttachInfo) lvAtts.SelectedItem;
                                AttachInfos.Remove(selItem);
                                Results.OnRemoveAttach(selItem.FullName);

                                var sel = lvAtts.SelectedIndex;
                                if (AttachInfosNonEmpty)
                                {
                                    // Selection moves to the item before the previous index, or to
                                    // the first. Example: index 2 becomes 1; 0 or -1 becomes 0.
                                    lvAtts.SelectedIndex = (0 < sel) ? sel - 1 : 0;
                                }
                            }
                            catch (Exception ex)
                            {
                                Results.OnError(ex);
                            }
                        }
                    ));
            }
        }
    }
}
