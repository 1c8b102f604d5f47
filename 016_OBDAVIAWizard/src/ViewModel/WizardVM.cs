/*
 * Drives a three-page WPF wizard dialog over a Model, exposing pages, commands and bindable option
 * properties. The constructor sets the UI culture, builds the Message, Format and Sending pages
 * plus a separate Others page, and selects the first page. Navigation commands then move
 * CurrentPage through the read-only Pages list, which also flags each page's IsCurrentPage. Send
 * and Cancel both raise RequestClose. Its handler, wired in the constructor, writes IsReady back
 * to the Model, syncs attachments, validates options through the supplied callback, and then
 * either jumps to the problem page or closes the parent window. Setters for format and tracking
 * options refuse conflicting or unlicensed choices, and they raise change notifications for the
 * derived text and state properties that depend on them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBDAVIAWizard;
using OBDAVIAWizard.Localization;

namespace OBDAVIAWizard.ViewModel {
	/// <summary>
	/// Members used here but not declared, such as Format, LangName, GATrackingEnabled and the
	/// password fields, come from Params, which is constructed over the same Model this class also
	/// keeps for counts, formats and the IsReady flag.
	/// </summary>
	public class WizardVM : Params {

		/// <summary>
		/// Handler signature for RequestClose; the args carry whether the user applied (Send) or
		/// cancelled.
		/// </summary>
		public delegate void DialogCloseEventHandler(
			object sender, DialogCloseEventArgs e);

		/// <summary>
		/// If the dialog is to be closed - result is IsApplied flag
		/// </summary>
		public event DialogCloseEventHandler RequestClose;

		/// <summary>
		/// Command backing fields stay null until the matching property is first read, and then the
		/// same instance is reused.
		/// </summary>
		private RelayCommand _sendCmd;
		private RelayCommand _helpCmd;
		private RelayCommand _moveNextCmd;
		private RelayCommand _movePrevCmd;
		private RelayCommand _showOpts;
		private RelayCommand _cancelCmd;
		private RelayCommand<PageBase> _clickPage;
		private MessagePage _messagePage;
		private FormatPage _formatPage;
		private SendingPage _sendingPage;
		private OthersPage _othersPage;
		/// <summary>
		/// These callbacks are supplied by the constructor's caller; OnError receives exceptions
		/// caught inside command handlers.
		/// </summary>
		private Action<Exception> _onError;
		private Action<string> _onRemAttach;
		/// <summary>
		/// Built on the first read of Pages and cached, so later reassigning a page property would
		/// not change the list.
		/// </summary>
		private ReadOnlyCollection<PageBase> _pages;
		private PageBase _curPage;

		private Window Parent { get; set; }

		private Model Model { get; set; }
		
		/// <summary>
		/// Description of messages
		/// </summary>
		public MessagePage MessagePage {
			get { return _messagePage; }
			private set {
				if (_messagePage != value) {
					_messagePage = value;
					RaisePropertyChanged("MessagePage");
				}
			}
		}

		/// <summary>
		/// Options of message format
		/// </summary>
		public FormatPage FormatPage {
			get { return _formatPage; }
			private set {
				if (_formatPage != value) {
					_formatPage = value;
					RaisePropertyChanged("FormatPage");
				}
			}
		}

		/// <summary>
		/// Options of sending task
		/// </summary>
		public SendingPage SendingPage {
			get { return _sendingPage; }
			private set {
				if (_sendingPage != value) {
					_sendingPage = value;
					RaisePropertyChanged("SendingPage");
				}
			}
		}

		/// <summary>
		/// Other options
		/// </summary>
		public OthersPage OthersPage {
			get { return _othersPage; }
			private set {
				if (_othersPage != value) {
					_othersPage = value;
					RaisePropertyChanged("OthersPage");
				}
			}
		}

		/// <summary>
		/// The pages of wizard
		/// </summary>
		public ReadOnlyCollection<PageBase> Pages {
			// The three page properties must already be set before the first read, because the
			// list captures their references at that moment. OthersPage is not part of the
			// navigation sequence.
			get {
				if ( _pages == null) {
					_pages = new ReadOnlyCollection<PageBase>(
						new PageBase[] { MessagePage
						                 , FormatPage
						                 ,  SendingPage
						               });
				}
				return _pages;
			}
		}

		/// <summary>
		/// Current page of wizard
		/// </summary>
		public PageBase CurrentPage {
			get { return _curPage; }
			// The previous page is unflagged before the new one is flagged. IsOnLastPage and
			// CurrentPageIndex are derived from this value, so they are notified together with
			// CurrentPage.
			set {
				if ( _curPage != value ) {
					if ( value == _curPage ) {
						return;
					}
					if ( _curPage != null ) {
						_curPage.IsCurrentPage = false;
					}
					_curPage = value;
					if ( _curPage != null ) {
						_curPage.IsCurrentPage = true;
					}
					OnPropertyChanged(() => IsOnLastPage);
					OnPropertyChanged(() => CurrentPageIndex);
					RaisePropertyChanged("CurrentPage");
				}
			}
		}

		/// <summary>
		/// Error handler
		/// </summary>
		public Action<Exception> OnError {
			get { return _onError; }
			private set {
				if ( _onError != value ) {
					_onError = value;
					RaisePropertyChanged("OnError");
				}
			}
		}
		
		/// <summary>
		/// Checks options before closing - returns category with problems
		/// </summary>
		private Func<Window, IMMTParams, OBDAVIAOptionsCategory> OnCheckOpts { get; set; }
		
		public Action<string> OnRemoveAttach {
			get { return _onRemAttach; }
			private set {
				if ( _onRemAttach != value ) {
					_onRemAttach = value;
					RaisePropertyChanged("OnRemoveAttach");
				}
			}
		}

		private bool _isRecCountOK = true;

		public WizardVM(Window parent, Model model
		                , Action<Exception> onError
		                , Func<Window, IMMTParams, OBDAVIAOptionsCategory> onCheckOpts
		                , Action<string> onRemoveAttach)
			: base(model) {
			// The culture comes from the language stored in the parameters, because
			// CurrentLangName reads LangName.
			LocalizationManager.Instance.LocalizationProvider = new ResxLocalizationProvider();
			LocalizationManager.Instance.CurrentCulture = Utils.GetCultureFromLang(CurrentLangName);
			Parent = parent;
			Model = model;
			MessagePage = new MessagePage(this);
			FormatPage = new FormatPage(this);
			SendingPage = new SendingPage(this);
			OthersPage = new OthersPage(this);
			// Reading Pages here builds the cached list, which is why the page properties are
			// assigned first. IsOnLastPage and CurrentPageIndex read the cached field directly and
			// rely on this.
			CurrentPage = Pages[0];
			OnError = onError;
			OnCheckOpts = onCheckOpts;
			OnRemoveAttach = onRemoveAttach;
			// Runs for both Send and Cancel. Cancel (IsApplied false) skips validation and closes
			// with IsReady false. Send first adds enabled attachments to the parameters and
			// removes disabled ones, then asks onCheckOpts which category, if any, has a problem.
			RequestClose += (object sender, DialogCloseEventArgs args) => {
				IsReady = args.IsApplied;
				if ( IsReady ) {
					foreach ( AttachInfo info in MessagePage.AttachInfos ) {
						if ( info.IsEnabled ) {
							AddAttach(info.FullName);
						} else {
							RemoveAttach(info.FullName);
						}
					}
					OBDAVIAOptionsCategory page = onCheckOpts(parent, this);
					if ( page != OBDAVIAOptionsCategory.None ) {
						// The category's numeric value is used as an index into Pages, so the
						// OBDAVIAOptionsCategory values must line up with the Message, Format, Sending
						// order.
						CurrentPage = Pages[(int)page];
						// For a Format problem, the page's AddBody command is also run. IsReady is
						// then reset to false and the handler returns, leaving the dialog open for
						// correction.
						if ( page == OBDAVIAOptionsCategory.Format ) {
							FormatPage.AddBody.Execute(null);
						}
						IsReady = false;
						return;
					}
				}
				if (IsReady && !SaveToPathEnabled) {
					SaveToPath = string.Empty; // if SaveTo path is not enabled in options - then no saving output
				}
				// Reached on cancel or after validation passed; the parent window closes either
				// way.
				parent.Close();
			};
		}
		
		public string CurrentLangName {
			get { return LangName; }
			// Changing the language switches the culture immediately and notifies the localized
			// text properties listed below, so bound labels refresh.
			set {
				if (CurrentLangName != value) {
					LangName = value;
					LocalizationManager.Instance.CurrentCulture = Utils.GetCultureFromLang(value);
					OnPropertyChanged("VersionText");
					OnPropertyChanged("CodeText");
					OnPropertyChanged("WebPage");
					OnPropertyChanged("Support");
					OnPropertyChanged("FinishText");
					OnPropertyChanged("CurrentFormatInfo");
					OnPropertyChanged("ProgramCaption");
					RaisePropertyChanged("CurrentLangName");
				}
			}
		}
		
		public OBDAVIALogLevel[] LogLevels { get { return LogLevel2NameConverter.GetLogLevels(); } }
		
		public OBDAVIAFormat[] Formats { get { return Model.Formats; } }
		
		/// <summary>
		/// Shown when plain-text format and tracking would both be on; both setters that call it
		/// then drop the requested change.
		/// </summary>
		private void WarnGoogleTrackingXorPlainText() {
			MessageBox.Show(
				Parent
			  , Properties.Resources.TrackWithGoogleIDExclPlainText
			  , ProgramCaption
			  , MessageBoxButton.OK
			  , MessageBoxImage.Asterisk);
		}
		
		/// <summary>
		/// If GetCodeTypeAdvanced succeeds with a code type other than None, this returns true with
		/// no prompt. Otherwise the limited-version info is shown against the parent window handle.
		/// The result is then true when the code type is None, and false when some code type was
		/// reported, so only that last case blocks the change.
		/// </summary>
		private bool CanViewAdvancedAndWarn() {
			OBDAVIACodeType ct = OBDAVIACodeType.None;
			
			if ( !GetCodeTypeAdvanced(out ct) || ct == OBDAVIACodeType.None ) {
				var h = new System.Windows.Interop.WindowInteropHelper(Parent);
				OnShowProLimitedInfo(h.Handle);
				if ( ct != OBDAVIACodeType.None ) { // registered without advanced features - no changing mode
					return false;
				}
			}
			return true;
		}
		
		public OBDAVIAFormat CurrentFormat {
			get { return Format; }
			set {
				// Rejections return before Format changes and without raising notifications. The
				// plain-text/tracking conflict is checked first; after that, formats whose numeric
				// value is above 7 go through the license check.
				if (CurrentFormat != value) {
					// if Text - we need to warn about conflicting options
					if (value == OBDAVIAFormat.Text && Format != OBDAVIAFormat.Text && GATracking) {
						WarnGoogleTrackingXorPlainText();
						return; // we not going into effect
					}
					// if advanced format and we have not license for this - warn about possibility to buy
					if (7 < (int)value && !CanViewAdvancedAndWarn()) {
						return;
					}
					Format = value;
					OnPropertyChanged("CurrentFormatInfo");
					RaisePropertyChanged("CurrentFormat");
				}
			}
		}
		
		private RelayCommand<OBDAVIAWizard.View.FormatPage> _changeCurFormat;
		public ICommand ChangeCurrentFormat {
			get {
				// Resets the password sources, their toggles and the PDF permissions on the Format
				// page view before switching. The switch itself goes through the CurrentFormat
				// setter and can still be refused there.
				return _changeCurFormat ?? (_changeCurFormat =
			        new RelayCommand<OBDAVIAWizard.View.FormatPage>(
					fmtPage => {
						try {	
							// save old value
							var lastFmt = fmtPage.cmbFormats.SelectedValue;
							// reset possible fields not supported by the current format
							fmtPage.btnEnterPassword.IsChecked = false;
							AttachedDocPwdField = string.Empty;
							fmtPage.btnGetPwdFromField.IsChecked = false;
							AttachedDocPassword = string.Empty;
							fmtPage.btnEnterOwnerPassword.IsChecked = false;
							AttachedDocOwnerPwdField = string.Empty;
							fmtPage.btnGetOwnerPwdFromField.IsChecked = false;
							AttachedDocOwnerPassword = string.Empty;
							// set all permissions
							PdfPermissions = OBDAVIAPdfPermissionFlags.All;
							fmtPage.btnAllowAcessibilityExtractContent.IsChecked = true;
							fmtPage.btnAllowAnnotations.IsChecked = true;
							fmtPage.btnAllowAssembleDocument.IsChecked = true;
							fmtPage.btnAllowExtractContent.IsChecked = true;
							fmtPage.btnAllowFormsFill.IsChecked = true;
							fmtPage.btnAllowModifyContent.IsChecked = true;
							fmtPage.btnAllowPrint.IsChecked = true;
							fmtPage.btnAllowFullQualityPrint.IsChecked = true;
							// call problems processing after all things were resetted
							OnPasswordChanged();
							// do actual change
							if ( lastFmt == null ) {
								// A null selection keeps the reset but leaves the format
								// unchanged.
								return;
							}
							CurrentFormat = (OBDAVIAFormat) lastFmt;
						} catch ( Exception exc ) {
							// Exceptions from the view or the setters go to the OnError callback
							// instead of propagating out of the command.
							OnError(exc);
						}
					}
				));
			}
		}
		
		public FormatInfo CurrentFormatInfo {
			// Builds a new FormatInfo on every read; First throws InvalidOperationException if
			// CurrentFormat is not among Model.Formats.
			get { return new FormatInfo(GetFormatInfo(Formats.First( fmt => fmt == CurrentFormat ))); }
		}

		/// <summary>
		/// Message with GA tracking or unchanged
		/// </summary>
		public bool GATracking {
			get { return GATrackingEnabled; }
			set {
				// Turning tracking off is never blocked. Turning it on is refused in plain-text
				// format, and it also goes through the license check.
				if (GATracking != value) {
					if (value && Format == OBDAVIAFormat.Text) {
						WarnGoogleTrackingXorPlainText();
						return; // we not going into effect
					}
					// if this is advanced option - warn about possibility to buy
					if ( value && !CanViewAdvancedAndWarn() ) {
						return;
					}
					GATrackingEnabled = value;
					RaisePropertyChanged("GATracking");
				}
			}
		}

		/// <summary>
		/// If mime document is encrypted by password (FALSE for not supported formats)
		/// </summary>
		public bool AttachedDocEncrypted {
			get {
				// Example: with a protectable format, a value in any one of the four password
				// sources makes this true; with a non-protectable format it is false whatever is
				// entered.
				return CurrentFormatInfo.IsProtectable && (
				       !string.IsNullOrEmpty(AttachedDocPwdField) || !string.IsNullOrEmpty(AttachedDocPassword)
				    || !string.IsNullOrEmpty(AttachedDocOwnerPwdField) || !string.IsNullOrEmpty(AttachedDocOwnerPassword)
				   );
			}
		}

		/// <summary>
		/// If permission options take effect
		/// </summary>
		public bool AttachedDocPermLimited {
			get {
				// Only the two owner password sources count here, so a user password alone leaves
				// this false.
				return CurrentFormatInfo.HasPdfPermissions && CurrentFormatInfo.IsProtectable && (
				           !string.IsNullOrEmpty(AttachedDocOwnerPwdField) || !string.IsNullOrEmpty(AttachedDocOwnerPassword)
				       );
			}
		}

		/// <summary>
		/// Call after editing any password field so that bindings re-read the two derived flags.
		/// </summary>
		public void OnPasswordChanged() {
			OnPropertyChanged("AttachedDocEncrypted");
			OnPropertyChanged("AttachedDocPermLimited");
		}
	    
		private string _editBodyTip;
		/// <summary>
		/// Default edit body mode
		/// </summary>
        public string EditMsgBodyTip
        {
            // Lazily defaults to "EmptyBody" when nothing has been set.
            get { return _editBodyTip ?? (_editBodyTip = "EmptyBody"); }
            internal set {
				if (_editBodyTip != value) {
					_editBodyTip = value;
					RaisePropertyChanged("EditMsgBodyTip");
				}
            }
        }

		/// <summary>
		/// Names of fields for users messages
		/// </summary>
		public string[] FieldNames { get { return Model.FieldNames; } }
		
		public object WordDocs { get { return Model.WordDocs; } }
		
		/// <summary>
		/// These overrides only forward to the base getters.
		/// </summary>
		public override OBDAVIARange Range {
			get { return base.Range; }
		}
		
		
		public override uint RecFirst {
			get { return base.RecFirst; }
		}
		
		public override uint RecLast {
			get { return base.RecLast; }
		}
		
		/// <summary>
		/// Total number of messages present in the item
		/// </summary>
		public uint RecCountTotal { get { return Model.RecCount; } }
		
		/// <summary>
		/// If the selected range of messages is invalid
		/// </summary>
		public bool RecCountInvalid {
			get {
				// Only a Custom range can be invalid. Example with 10 records: 3–7 is valid, while
				// 0–5, 8–4 and 5–12 are invalid. Reading this getter also updates RecCountOK,
				// which in turn refreshes FinishText.
				bool isInvalid = ( Range == OBDAVIARange.Custom && ( 1 > RecFirst || RecFirst > RecLast
				    || RecLast > Model.RecCount) );
				RecCountOK = !isInvalid;
				return isInvalid;
			}
		}
		
		/// <summary>
		/// If the selected range of messages is valid
		/// </summary>
		public bool RecCountOK {
			get { return _isRecCountOK; }
			// Starts true from its field initializer and is refreshed from RecCountInvalid's
			// getter on each read.
			internal set {
				if ( _isRecCountOK != value ) {
					_isRecCountOK = value;
					OnPropertyChanged("FinishText");
					RaisePropertyChanged("RecCountOK");
				}
			}
		}
		
		/// <summary>
		/// Returns final text on the generation step
		/// </summary>
		public string FinishText {
			get {
				if ( !RecCountOK ) {
					return Properties.Resources.InvalidRange;
				}
				// All uses the Model's record count. Custom counts both ends inclusively, so
				// records 5 to 9 give 5, and it yields 0 rather than wrapping when RecLast is
				// below RecFirst. Any other range counts as 1.
				uint recInfo = Range == OBDAVIARange.All
				                      ? Model.RecCount
				                      : Range == OBDAVIARange.Custom
				                      ? RecLast < RecFirst ? 0 : RecLast - RecFirst + 1
				                      : 1;
				// The Current range uses its own text without a count.
				if (Range != OBDAVIARange.Current) {
					return string.Format(Properties.Resources.SendNMsgs, recInfo);
				}
				return Properties.Resources.SendCurMsg;
			}
		}
		
		private static string RemoveParamsFromUrl(string url) {
			// Cuts at the first '?' or '#', so host/page?a=1#top becomes host/page. A URL with
			// neither character, or one that starts with one of them (index 0), is returned
			// unchanged.
			int qInd = url.IndexOfAny(new char[]{'?', '#'});
			if (0 < qInd) {
				return url.Substring(0, qInd);
			}
			return url;
		}
		
		/// <summary>
		/// Returns URL of application
		/// </summary>
		public string WebPage { get { return RemoveParamsFromUrl(Properties.Resources.WebPageUrl); } }
		
		/// <summary>
		/// Returns URL of support
		/// </summary>
		public string Support { get { return RemoveParamsFromUrl(Properties.Resources.SupportUrl); } }
		
		/// <summary>
		/// Shows code registration window
		/// </summary>
		public void EnterCode() {
			// After the registration window closes, the texts that depend on the registered code
			// are re-read.
			OnEnterCode();
			OnPropertyChanged("CodeText");
			OnPropertyChanged("CodeType");
			OnPropertyChanged("VersionText");
			OnPropertyChanged("ProgramCaption");
		}

		internal bool IsReady {
			// The wizard's result flag lives on the Model, not in this view model.
			get { return Model.IsReady; }
			set { Model.IsReady = value; }
		}

		/// <summary>
		/// Relies on _pages having been built by the constructor.
		/// </summary>
		public bool IsOnLastPage { get { return CurrentPageIndex == _pages.Count - 1; } }

		private int CurrentPageIndex {
			get {
				// Returns -1 when no page is selected, which makes CanMoveToPrevPage false and,
				// with three pages, CanMoveToNextPage true.
				if (_curPage == null) {
					return -1;
				}
				return _pages.IndexOf(_curPage);
			}
		}

		/// <summary>
		/// Send and Cancel share the close path; the flag passed decides whether the handler
		/// validates options.
		/// </summary>
		public System.Windows.Input.ICommand SendCommand {
			get {
				return _sendCmd ?? (_sendCmd
				                    = new RelayCommand(() => { OnRequestClose(true); }));
			}
		}

		public System.Windows.Input.ICommand CancelCommand {
			get {
				return _cancelCmd ?? (_cancelCmd
				                    = new RelayCommand(() => { OnRequestClose(false); }));
			}
		}

		public System.Windows.Input.ICommand HelpCommand {
			get {
				return _helpCmd ?? (_helpCmd
				                    = new RelayCommand(() => { OnHelp(""); }));
			}
		}

		public System.Windows.Input.ICommand MoveNextCommand {
			get {
				// The can-execute delegate disables Next on the last page, and the Previous
				// command likewise on the first.
				return _moveNextCmd ?? (_moveNextCmd
				                        = new RelayCommand(
				                        	() => { MoveToNextPage(); }
				                          , () => { return CanMoveToNextPage; }
				                        ));
			}
		}

		public System.Windows.Input.ICommand MovePrevCommand {
			get {
				return _movePrevCmd ?? (_movePrevCmd
				                        = new RelayCommand(
				                        	() => { MoveToPrevPage(); }
				                          , () => { return CanMoveToPrevPage; }
				                        ));
			}
		}

		/// <summary>
		/// Change current page
		/// </summary>
		public System.Windows.Input.ICommand ActivatePage {
			get {
				return _clickPage ?? (_clickPage =
				                      new RelayCommand<PageBase>(
				                      	page => {
				                      		// Clicking the page that is already current does
				                      		// nothing.
				                      		if ( !page.IsCurrentPage ) {
				                      			CurrentPage = page;
				                      		}
				                      	}
				))
				;
			}
		}

		public System.Windows.Input.ICommand ShowGeneralOptions {
			get {
				return _showOpts ?? (_showOpts
				                     = new RelayCommand(
				                     	() => {
				                     		try {
				                     			// Opens modally with the wizard window as owner;
				                     			// failures go to OnError.
				                     			new OBDAVIAWizard.View.GeneralOptionsDlg(Parent).ShowDialog();
				                     		} catch ( Exception exc ) {
				                     			OnError(exc);
				                     		}
				                     	}));
			}
		}

		private bool CanMoveToPrevPage { get { return 0 < CurrentPageIndex; } }

		private void MoveToPrevPage() {
			if ( CanMoveToPrevPage ) {
				CurrentPage = Pages[CurrentPageIndex - 1];
			}
		}

		private bool CanMoveToNextPage { get { return CurrentPageIndex < Pages.Count - 1; } }
		
		private void MoveToNextPage() {
			if ( CanMoveToNextPage ) {
				if ( CurrentPageIndex < Pages.Count - 1 ) {
					CurrentPage = Pages[CurrentPageIndex + 1];
				} else {
					 OnRequestClose(true);
				}
			}
		}
		
		private void OnRequestClose(bool isApplied) {
			// Raising is skipped when no handler is attached; the constructor attaches the closing
			// logic.
			if ( RequestClose != null ) {
				RequestClose(this, new DialogCloseEventArgs(isApplied));
			}
		}
	}
}
