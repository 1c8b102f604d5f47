/*
 * Backs the sending-settings page of the wizard with commands that edit the shared Results object.
 * Each command is built once on first access and reused. Errors inside a command go to
 * Results.OnError instead of propagating. The exclusion commands act on the view passed in as the
 * command parameter: they read and set its exclusion checkbox and fill a hyperlink tooltip with
 * the excluded recipients.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;
using OBDAVIAWizard.Properties;

namespace OBDAVIAWizard.ViewModel
{
    
    public class SendingPage : PageBase
    {
        /// <summary>
        /// Command instances are cached here so each property getter returns the same object on
        /// every read.
        /// </summary>
        private RelayCommand<OBDAVIARange> _setRangeTo;

        private RelayCommand<View.SendingPage> _checkExclRecips;
        private RelayCommand<View.SendingPage> _exclRecips;

        public SendingPage(WizardVM wiz)
            : base(wiz)
        {
        }

        public ICommand SetRangeTo
        {
            get
            {
                return _setRangeTo ??
                    (_setRangeTo = new RelayCommand<OBDAVIARange>(rngChoice =>
                    {
                        try
                        {
                            // Leaving Custom while the record count is invalid collapses the range
                            // to one record: RecFirst is set to RecLast and the count is marked
                            // valid. For example, with RecFirst 9 and RecLast 5, both become 5.
                            if (rngChoice != OBDAVIARange.Custom && Results.RecCountInvalid)
                            {
                                Results.RecFirst = Results.RecLast;
                                Results.RecCountOK = true;
                            }

                            // The range is assigned after that repair, so anything reacting to
                            // Range sees a valid count.
                            Results.Range = rngChoice;
                        }
                        catch (Exception ex)
                        {
                            Results.OnError(ex);
                        }
                    }));
            }
        }

        public ICommand CheckExcludeRecipients
        {
            get
            {
                return _checkExclRecips ??
                    (_checkExclRecips = new RelayCommand<View.SendingPage>(self =>
                    {
                        try
                        {
                            // Comparing with true treats both unchecked and indeterminate (null)
                            // as "do nothing".
                            if (self.checkExclude.IsChecked == true)
                            {
                                ExcludeRecipients.Execute(self);
                            }
                        }
                        catch(Exception ex)
                        {
                            Results.OnError(ex);
                        }
                    }));
            }
        }

        public ICommand ExcludeRecipients
        {
            get 
            {
                return _exclRecips ??
                    (_exclRecips = new RelayCommand<View.SendingPage>(self => 
                    {
                        try
                        {
                            // Get regional data
                            string excPath = Results.ExclusionsPath;
                            // The three values are passed by ref, so the exclusion dialog can
                            // replace any of them, such as choosing a different sheet.
                            string excSheet = Results.ExclusionsSheet;
                            string excRange = Results.ExclusionsRange;

                            // Pull out exclusion list data
                            string[] exl;
                            if (!Results.OnExclusionList(ref excPath, ref excSheet, ref excRange, out exl))
                            {
                                // A false result leaves the stored exclusion data, the checkbox
                                // and the tooltip unchanged.
                                return;
                            }

                            // Update regional info with (potentially) new exclusions sheet
                            Results.SetExclusionsData(excPath, excSheet, excRange);
                            // The list is stored only after the (possibly new) path, sheet and
                            // range have been saved.
                            Results.ExclusionList = exl;

                            // Check exclusion checkbox
                            if (self.checkExclude.IsChecked.HasValue && !self.checkExclude.IsChecked.Value)
                            {
                                // Only an explicit false is changed; an indeterminate checkbox is
                                // left as is.
                                self.checkExclude.IsChecked = true;
                            }

                            // Create mouseover recipients list
                            StringBuilder sb = new StringBuilder("Sheet: '" + excSheet + "'\r\n-----");
                            // Each recipient goes on its own line under a header. Sheet "S" with
                            // recipients r1 and r2 gives "Sheet: 'S'", then "-----", "r1", "r2".
                            self.hlExclude.ToolTip = exl.Aggregate<string, StringBuilder>(sb, (sbb, recip) => sbb.Append("\r\n" + recip)).ToString();
                        }
                        catch(Exception ex)
                        {
                            Results.OnError(ex);
                        }
                    }));
            }
        }

        public string AllRecipientsText
        {
            // Appends the total count in brackets; a total of 42 yields the resource text followed
            // by " [42]".
            get { return Resources.AllRecipients + string.Format(" [{0}]", Results.RecCountTotal); }
        }

        #region <IPageViewModel Members>

        public override string DisplayName
        {
            get { return "SendingSettings"; }
        }

        internal override bool IsValid()
        {
            // The page places no condition on moving on, whatever the settings.
            return true;
        }

        #endregion // IPageViewModel Members
    }

}
