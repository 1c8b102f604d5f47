/*
 * Collects a password and its repetition in a modal WPF dialog and passes the accepted password
 * back through a callback. GetLimitErrorInfo runs the checks in a fixed order and returns an error
 * code with its message from the shared s_errors table. ShowLimitations reruns the checks on every
 * change in either box. OK_Click checks once more before calling OnPassword. Do builds the dialog,
 * blocks in ShowDialog and returns what the callback captured.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace OBDAVIAWizard.View
{
    /// <summary>
    /// Interaction logic for InputPwdDlg.xaml
    /// </summary>
    public partial class InputPwdDlg : Window
    {
        private readonly string _pwd;

        /// <summary>
        /// The table maps each error code to its message. Entries are shared, so a message that
        /// needs extra text goes through Append, which builds a new instance and leaves the table
        /// entry as it was.
        /// </summary>
        private static readonly Set<OBDAVIAPwdLimitError, LimitErrorInfo> s_errors =
            new Set<OBDAVIAPwdLimitError, LimitErrorInfo>
            {
                { new LimitErrorInfo(OBDAVIAPwdLimitError.OK,        String.Empty) }, // OK: no message

                { new LimitErrorInfo(OBDAVIAPwdLimitError.Empty,     Properties.Resources.PasswordEmpty) },
                { new LimitErrorInfo(OBDAVIAPwdLimitError.TooShort,  Properties.Resources.PasswordTooShort) },
                { new LimitErrorInfo(OBDAVIAPwdLimitError.TooLong,   Properties.Resources.PasswordTooLong) },
                { new LimitErrorInfo(OBDAVIAPwdLimitError.Unequal,   Properties.Resources.PasswordsDifferent) },
                { new LimitErrorInfo(OBDAVIAPwdLimitError.BadChar,   Properties.Resources.PasswordInvalid) },
            };

        public class LimitErrorInfo : Tuple<OBDAVIAPwdLimitError, string>, IIndexable<OBDAVIAPwdLimitError>
        {
            public LimitErrorInfo(OBDAVIAPwdLimitError code, string msg) : base(code, msg) { }

            public OBDAVIAPwdLimitError Index       { get { return this.Item1; } }

            public static bool                  IsOK(OBDAVIAPwdLimitError value)
            {
                // Success is any code ordered at or below OK, so this test depends on the enum's
                // numeric order.
                return value <= OBDAVIAPwdLimitError.OK;
            }

            public LimitErrorInfo               Append(string sfx)
            {
                return new LimitErrorInfo(this.Item1, this.Item2 + sfx);
            }
        }

        /// <summary>
        /// The checks run in this order and the first failure wins: empty, bad character, differs
        /// from the repetition, shorter than 6, longer than 32. For example, "abc"/"abc" gives
        /// TooShort, and "abcdef"/"abcdeg" gives Unequal. pwd must not be null, because its Length
        /// is read first.
        /// </summary>
        public static
        LimitErrorInfo GetLimitErrorInfo(string pwd, string pwdRepeat)
        {
            Func<char, bool> isCharBad = (c) =>
            {
                // permissible ANSI8 characters only (no international chars, etc...)
                int iChar = Convert.ToInt32(c);
                // Code points 0x20 through 0x7F inclusive are accepted. Control characters and
                // anything above 0x7F are rejected; for example, é (0xE9) fails.
                return iChar < 0x20 || iChar > 0x7F;
            };

            Func<string, string> badChars = (curPwd) =>
            {
                return curPwd
                        .Aggregate(new Set<char>(), (bcs, c) => isCharBad(c) ? bcs.Add(c) : bcs)
                        .Aggregate(new StringBuilder(), (sb, c) => sb.Append(c))
                        .ToString();
            };

            // Empty password:
            if (pwd.Length == 0)
            {
                return s_errors[OBDAVIAPwdLimitError.Empty];
            }

            // Bad character:
            if (pwd.Any(c => isCharBad(c)))
            {
                // The rejected characters are appended in parentheses, so "abé" gives the BadChar
                // message followed by " (é)". This check comes before the equality check, so it
                // fires even when the repetition differs.
                return s_errors[OBDAVIAPwdLimitError.BadChar].Append(" (" + badChars(pwd) + ")");
            }

            // Unequal password pair:
            if (pwd != pwdRepeat)
            {
                return s_errors[OBDAVIAPwdLimitError.Unequal];
            }

            // Too short password:
            if (pwd.Length < 6)
            {
                return s_errors[OBDAVIAPwdLimitError.TooShort];
            }

            // Too long password:
            if (pwd.Length > 32)
            {
                return s_errors[OBDAVIAPwdLimitError.TooLong];
            }

            return s_errors[OBDAVIAPwdLimitError.OK];
        }

        /// <summary>
        /// hWndParent is a native window handle. Setting it as owner through WindowInteropHelper
        /// ties this WPF window to that window. A non-empty pwd prefills both boxes on load.
        /// </summary>
        public InputPwdDlg
        (
            IntPtr      hWndParent,
            Action<string>
                        onPassword,
            string      pwd
        )
        {
            // Interop to OBDAVIA API:
            WindowInteropHelper wih = new WindowInteropHelper(this);
            wih.Owner = hWndParent;

            InitializeComponent();

            this.OnPassword = onPassword;

            _pwd = pwd;
        }

        private
        Action<string>
                    OnPassword
        {   get;
            set;
        }

        private
        LimitErrorInfo
                    GetLimitErrorInfo(string pwd)
        {
            return GetLimitErrorInfo(pwd, this.pwdRepeat.Password);
        }

        private
        void        Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialize dialog:
            this.pwdInput.Focus();

            // If option is specified, initialize the dialog with the owner's password
            if (!String.IsNullOrEmpty(_pwd))
            {
                // Setting Password raises PasswordChanged, so ShowLimitations runs after each
                // assignment. After the first box is set the pair differs, so Unequal is shown
                // unless a character is bad. After the second box, the display reflects the real
                // pair.
                this.pwdInput.Password = _pwd;
                this.pwdRepeat.Password = _pwd;
            }
        }

        private
        void        OK_Click(object sender, RoutedEventArgs e)
        {
            string pwd = this.pwdInput.Password;

            LimitErrorInfo err = GetLimitErrorInfo(pwd);
            // The dialog checks again on OK even though ShowLimitations disables the button; on
            // failure the dialog stays open.
            if (!LimitErrorInfo.IsOK(err.Item1))
            {
                MessageBox.Show(
                    Window.GetWindow(this),
                    err.Item2,
                    Properties.Resources.InputPassword,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation
                    );
                return;
            }

            OnPassword(pwd);
            this.DialogResult = true;
        }

        public static
        string      Do
        (
            IntPtr      owner,
            string      initPwd
        )
        {
            // res stays empty unless a valid OK ran the callback, so a cancelled dialog returns
            // string.Empty.
            string res = string.Empty;

            new InputPwdDlg(owner, (pwd) => res = pwd, initPwd).ShowDialog();

            return res;
        }

        /// <summary>
        /// OK is enabled only for a valid pair. The current message shows in red and semibold while
        /// the pair is invalid; in the OK case the message is empty.
        /// </summary>
        private void    ShowLimitations()
        {
            string pwd              = this.pwdInput.Password;
            LimitErrorInfo err      = GetLimitErrorInfo(pwd);
            bool fok                = LimitErrorInfo.IsOK(err.Item1);
            this.btnOK.IsEnabled    = fok;
            this.txtLimits.Text     = err.Item2;
            this.txtLimits.FontWeight
                                    = fok ? FontWeights.Normal : FontWeights.SemiBold;
            this.txtLimits.Foreground
                                    = fok ? Brushes.Black : Brushes.Red;
        }

        private
        void        PwdInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.pwdInput.ToolTip = new string(this.pwdInput.PasswordChar, this.pwdInput.Password.Length);

            ShowLimitations();
        }

        private
        void        PwdRepeat_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.pwdRepeat.ToolTip = new string(this.pwdRepeat.PasswordChar, this.pwdRepeat.Password.Length);

            ShowLimitations();
        }
    }
}
