/*
 * Backs the format-settings page of the wizard. Its commands edit or clear the message body
 * template, pick a save-to path, toggle the name-from-field box and choose how passwords for the
 * attached document are supplied, while boolean properties each map one bit of the PDF permission
 * flags. All state lives on the shared WizardVM in Results; the page reads it, hands it to dialogs
 * and writes the results back. Commands are created lazily and cached in their fields on first
 * read. The password commands copy two values out, let a shared helper edit them by ref, then
 * store them back and notify.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;
using CheckBox = System.Windows.Controls.CheckBox;
using Trace = System.Diagnostics.Trace;
using OBDAVIAWizard.View;

namespace OBDAVIAWizard.ViewModel
{
    public class FormatPage : PageBase
    {
        public FormatPage(WizardVM wiz) : base(wiz)
        {
        }

        public override string DisplayName => "FormatSettings"; // NOI18N

        /// <summary>
        /// Always reports the page as valid; no setting on this page is checked.
        /// </summary>
        internal override bool IsValid()
        {
            return true;
        }

        private RelayCommand<object> _addBody;
        public ICommand AddBody
        {
            get
            {
                return _addBody ?? (_addBody = new RelayCommand<object>(isCheckedObj =>
                {
                    try
                    {
                        // keepEmpty, hasRtf and useText are computed for the trace line below; of
                        // the three, only hasRtf affects the flow.
                        var keepEmpty = Params2KeepEmptyConverter.Check(Results);
                        var hasRtf = Array2NotEmptyConverter.Check(Results.RtfBodyTpl);
                        var useText = Results.UseAttachedDocAsMsgText;

                        Trace.WriteLine($"FormatPage.AddBody, KeepEmpty='{keepEmpty}', UseRtf='{hasRtf}', UseText='{useText}'");

                        // A non-null parameter with an existing RTF body skips the editor, and
                        // this return still passes through finally, so Results is re-announced
                        // either way. A null parameter always opens the editor.
                        if (isCheckedObj != null && hasRtf)
                            return;

                        // Properties cannot be passed by ref, so the body goes through a local
                        // that OnEditBody may replace, and the old tip is saved before the edit.
                        var prevRtfBody = Results.RtfBodyTpl;
                        var prevRtfTip = Results.EditMsgBodyTip;
                        var errBody = Results.OnEditBody(Results.FieldNames, Results.WordDocs, ref prevRtfBody);
                        Results.RtfBodyTpl = prevRtfBody;
                        // The previous tip is kept only when the edit left a non-empty body and no
                        // error; otherwise the tip becomes the error text, which is null when the
                        // body came back empty or null without an error. Example: a 120-byte body
                        // with errBody null keeps the old tip; a null body makes null > 0 false,
                        // so the tip is errBody.
                        Results.EditMsgBodyTip = prevRtfBody?.Length > 0 && errBody == null ? prevRtfTip : errBody;
                    }
                    catch (Exception ex)
                    {
                        Results.OnError(ex);
                    }
                    finally
                    {
                        // Raised in finally so bindings to Results refresh after success, after
                        // the early return, or after a caught exception.
                        OnPropertyChanged(nameof(Results));
                    }
                }));
            }
        }

        private RelayCommand _clearBody;
        public ICommand ClearBody
            => _clearBody ?? (_clearBody = new RelayCommand(() =>
                {
                    try
                    {
                        // Stores a zero-length array rather than null, with the fixed tip key for
                        // an empty body.
                        Results.RtfBodyTpl = new byte[0];
                        Results.EditMsgBodyTip = "EmptyBody";
                    }
                    catch (Exception ex)
                    {
                        Results.OnError(ex);
                    }
                }
            ));

        private RelayCommand _browse4SaveTo;
        public ICommand Browse4SaveTo
            => _browse4SaveTo ?? (_browse4SaveTo = new RelayCommand(() =>
                    {
                        try
                        {
                            // Browsing is ignored while the save-to option is off.
                            if (!Results.SaveToPathEnabled)
                                return;

                            // The current path is passed in both of the first two positions,
                            // together with the selected format.
                            var filePath = Results.OnBrowse4SaveToPath(Results.SaveToPath, Results.SaveToPath,
                                Results.Format);
                            // An empty result leaves the stored path untouched; if no path was
                            // stored either, the save-to option is switched off so it is not left
                            // on with nothing to save to.
                            if (string.IsNullOrEmpty(filePath))
                            {
                                if (string.IsNullOrEmpty(Results.SaveToPath))
                                    Results.SaveToPathEnabled = false;
                            }
                            else
                                Results.SaveToPath = filePath;
                        }
                        catch (Exception ex)
                        {
                            Results.OnError(ex);
                        }
                    }
                ));

        private RelayCommand<View.FormatPage> _checkNameFromField;
        public ICommand CheckNameFromField
            => _checkNameFromField
               ?? (_checkNameFromField = new RelayCommand<View.FormatPage>(self =>
                       {
                           try
                           {
                               // A null IsChecked counts as unchecked. When checked, the hint
                               // overlay is hidden, the text box is shown and focused, and the
                               // document short name replaces the current selection; when
                               // unchecked, the text is cleared.
                               if (self.btnGetFromField.IsChecked ?? false)
                               {
                                   self.txtGetFromField.hint.Visibility = Visibility.Hidden;
                                   self.txtGetFromField.txt.Visibility = Visibility.Visible;
                                   self.txtGetFromField.txt.Focus();
                                   self.txtGetFromField.txt.SelectedText = Results.DocShortName;
                               }
                               else
                               {
                                   self.txtGetFromField.Text = string.Empty;
                               }
                           }
                           catch (Exception ex)
                           {
                               Results.OnError(ex);
                           }
                       }
                   ));


        public bool AllowPrint
        {
            // These two print setters keep FullQualityPrint from being set without Print: each one
            // adjusts the other when needed.
            get { return Results.PdfPermissions.HasFlag(OBDAVIAPdfPermissionFlags.Print); }
            set
            {
                // The equality guard stops both the notification and the cross-update when the
                // value is unchanged, which keeps the two print setters from calling each other
                // endlessly.
                if (AllowPrint != value)
                {
                    if (value)
                        Results.PdfPermissions |= OBDAVIAPdfPermissionFlags.Print;
                    else
                    {
                        // Turning printing off also clears full-quality printing. Example: with
                        // Print and FullQualityPrint set, AllowPrint = false clears Print, then
                        // the nested setter clears FullQualityPrint and raises its change before
                        // AllowPrint raises its own.
                        Results.PdfPermissions &= ~OBDAVIAPdfPermissionFlags.Print;
                        AllowFullQualityPrint = false;
                    }
                    RaisePropertyChanged(nameof(AllowPrint));
                }
            }
        }

        public bool AllowFullQualityPrint
        {
            get { return Results.PdfPermissions.HasFlag(OBDAVIAPdfPermissionFlags.FullQualityPrint); }
            set
            {
                if (AllowFullQualityPrint != value)
                {
                    if (value)
                    {
                        Results.PdfPermissions |= OBDAVIAPdfPermissionFlags.FullQualityPrint;
                        // Full-quality printing implies printing. The AllowPrint setter then sees
                        // a new value and sets Print, and in that direction it does not call back
                        // into this setter.
                        AllowPrint = true;
                    }
                    else
                        Results.PdfPermissions &= ~OBDAVIAPdfPermissionFlags.FullQualityPrint;
                    RaisePropertyChanged(nameof(AllowFullQualityPrint));
                }
            }
        }

        /// <summary>
        /// This and each following permission property toggle one bit with OR or AND-NOT and raise
        /// a change only when the bit actually flips; none of them touches another flag.
        /// </summary>
        public bool AllowModifyDocument
        {
            get { return Results.PdfPermissions.HasFlag(OBDAVIAPdfPermissionFlags.ModifyDocument); }
            set
            {
                if (AllowModifyDocument != value)
                {
                    Results.PdfPermissions = value
                        ? Results.PdfPermissions | OBDAVIAPdfPermissionFlags.ModifyDocument
                        : Results.PdfPermissions & ~OBDAVIAPdfPermissionFlags.ModifyDocument;
                    RaisePropertyChanged(nameof(AllowModifyDocument));
                }
            }
        }

        public bool AllowExtractContent
        {
            get { return Results.PdfPermissions.HasFlag(OBDAVIAPdfPermissionFlags.ExtractContent); }
            set
            {
                if (AllowExtractContent != value)
                {
                    Results.PdfPermissions = value
                        ? Results.PdfPermissions | OBDAVIAPdfPermissionFlags.ExtractContent
                        : Results.PdfPermissions & ~OBDAVIAPdfPermissionFlags.ExtractContent;
                    RaisePropertyChanged(nameof(AllowExtractContent));
                }
            }
        }

        public bool AllowAnnotations
        {
            get { return Results.PdfPermissions.HasFlag(OBDAVIAPdfPermissionFlags.Annotations); }
            set
            {
                if (AllowAnnotations != value)
                {
                    Results.PdfPermissions = value
                        ? Results.PdfPermissions | OBDAVIAPdfPermissionFlags.Annotations
                        : Results.PdfPermissions & ~OBDAVIAPdfPermissionFlags.Annotations;
                    RaisePropertyChanged(nameof(AllowAnnotations));
                }
            }
        }

        public bool AllowFormsFill
        {
            get { return Results.PdfPermissions.HasFlag(OBDAVIAPdfPermissionFlags.FormsFill); }
            set
            {
                if (AllowFormsFill != value)
                {
                    Results.PdfPermissions = value
                        ? Results.PdfPermissions | OBDAVIAPdfPermissionFlags.FormsFill
                        : Results.PdfPermissions & ~OBDAVIAPdfPermissionFlags.FormsFill;
                    RaisePropertyChanged(nameof(AllowFormsFill));
                }
            }
        }

        public bool AllowAccessibilityExtractContent
        {
            get { return Results.PdfPermissions.HasFlag(OBDAVIAPdfPermissionFlags.AccessibilityExtractContent); }
            set
            {
                if (AllowAccessibilityExtractContent != value)
                {
                    Results.PdfPermissions = value
                        ? Results.PdfPermissions | OBDAVIAPdfPermissionFlags.AccessibilityExtractContent
                        : Results.PdfPermissions & ~OBDAVIAPdfPermissionFlags.AccessibilityExtractContent;
                    RaisePropertyChanged(nameof(AllowAccessibilityExtractContent));
                }
            }
        }

        public bool AllowAssembleDocument
        {
            get { return Results.PdfPermissions.HasFlag(OBDAVIAPdfPermissionFlags.AssembleDocument); }
            set
            {
                if (AllowAssembleDocument != value)
                {
                    Results.PdfPermissions = value
                        ? Results.PdfPermissions | OBDAVIAPdfPermissionFlags.AssembleDocument
                        : Results.PdfPermissions & ~OBDAVIAPdfPermissionFlags.AssembleDocument;
                    RaisePropertyChanged(nameof(AllowAssembleDocument));
                }
            }
        }

        /// <summary>
        /// Handles the take-from-field checkbox for a password. Choosing a field and typing a
        /// password exclude each other, so checking selects the first field, unchecks the password
        /// box and clears the password; unchecking deselects the combo box and clears the field
        /// name. Results come back through pwd and field.
        /// </summary>
        private void CheckPwdFromFieldImpl(CheckBox checkPwd, CheckBox checkField, ComboBox cmb,
            ref string pwd, ref string field)
        {
            try
            {
                if (checkField.IsChecked ?? false)
                {
                    cmb.SelectedIndex = 0;
                    checkPwd.IsChecked = false;

                    // Items[0] needs the combo box to hold at least one entry; with none, the
                    // exception goes to Results.OnError and field and pwd keep their old values.
                    field = (string) cmb.Items[0];
                    pwd = string.Empty;
                }
                else
                {
                    cmb.SelectedIndex = -1;
                    field = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Results.OnError(ex);
            }
        }

        /// <summary>
        /// Handles the password checkbox. When checked, it opens the password dialog seeded with
        /// the current password. An empty answer unchecks the box and clears the password; a
        /// non-empty one also clears the field option, because the two sources exclude each other.
        /// Unchecking just clears the password.
        /// </summary>
        private void EnterPasswordImpl(CheckBox checkPwd, CheckBox checkField, ComboBox cmb,
            ref string pwd, ref string field)
        {
            try
            {
                if (checkPwd.IsChecked ?? false)
                {
                    // The dialog takes a Win32 handle, so the WPF window hosting the checkbox is
                    // converted through WindowInteropHelper to act as its owner.
                    var helper = new WindowInteropHelper(Window.GetWindow(checkPwd));
                    var strPwd = InputPwdDlg.Do(helper.Handle, pwd);
                    if (string.IsNullOrEmpty(strPwd))
                    {
                        checkPwd.IsChecked = false;
                        pwd = string.Empty;
                    }
                    else
                    {
                        checkField.IsChecked = false;
                        cmb.SelectedIndex = -1;
                        field = string.Empty;
                        pwd = strPwd;
                    }
                }
                else
                {
                    pwd = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Results.OnError(ex);
            }
        }

        private RelayCommand<View.FormatPage> _checkPwdFromField;
        public ICommand CheckPwdFromField => _checkPwdFromField ?? 
            (_checkPwdFromField = new RelayCommand<View.FormatPage>(self =>
            {
                // Properties cannot be passed by ref, so the values go through locals and are
                // always written back afterwards, even when the helper caught an error partway,
                // before OnPasswordChanged is signalled.
                var pwd = Results.AttachedDocPassword;
                var field = Results.AttachedDocPwdField;
                CheckPwdFromFieldImpl(self.btnEnterPassword, self.btnGetPwdFromField, self.cmbPwdFromField, ref pwd, ref field);
                Results.AttachedDocPassword = pwd;
                Results.AttachedDocPwdField = field;
                Results.OnPasswordChanged();
            }
        ));

        private RelayCommand<View.FormatPage> _enterPassword;
        public ICommand EnterPassword => _enterPassword ??
            (_enterPassword = new RelayCommand<View.FormatPage>(self =>
            {
                var pwd = Results.AttachedDocPassword;
                var field = Results.AttachedDocPwdField;
                EnterPasswordImpl(self.btnEnterPassword, self.btnGetPwdFromField, self.cmbPwdFromField, ref pwd, ref field);
                Results.AttachedDocPassword = pwd;
                Results.AttachedDocPwdField = field;
                Results.OnPasswordChanged();
            }
        ));

        /// <summary>
        /// Same flow as the user-password pair above, but bound to the owner-password controls and
        /// the owner-password values in Results.
        /// </summary>
        private RelayCommand<View.FormatPage> _checkOwnerPwdFromField;
        public ICommand CheckOwnerPwdFromField => _checkOwnerPwdFromField ??
            (_checkOwnerPwdFromField = new RelayCommand<View.FormatPage>(self =>
                {
                    var pwd = Results.AttachedDocOwnerPassword;
                    var field = Results.AttachedDocOwnerPwdField;
                    CheckPwdFromFieldImpl(self.btnEnterOwnerPassword, self.btnGetOwnerPwdFromField, self.cmbOwnerPwdFromField, ref pwd, ref field);
                    Results.AttachedDocOwnerPassword = pwd;
                    Results.AttachedDocOwnerPwdField = field;
                    Results.OnPasswordChanged();
                }
            ));
        
        private RelayCommand<View.FormatPage> _enterOwnerPassword;
        public ICommand EnterOwnerPassword => _enterOwnerPassword ??
            (_enterOwnerPassword = new RelayCommand<View.FormatPage>(self =>
                {
                    var pwd = Results.AttachedDocOwnerPassword;
                    var field = Results.AttachedDocOwnerPwdField;
                    EnterPasswordImpl(self.btnEnterOwnerPassword, self.btnGetOwnerPwdFromField, self.cmbOwnerPwdFromField, ref pwd, ref field);
                    Results.AttachedDocOwnerPassword = pwd;
                    Results.AttachedDocOwnerPwdField = field;
                    Results.OnPasswordChanged();
                }
            ));
    }
}
