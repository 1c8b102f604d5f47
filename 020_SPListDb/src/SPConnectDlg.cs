/*
 * Collects a SharePoint site address, login and password, and passes them to a caller-supplied
 * connect callback that also receives this dialog. Two internal paths can then load data. Each one
 * shows a please-wait dialog and runs a Utils fetch on a pool thread through a delegate's
 * BeginInvoke. It records the web request executor so that cancelling can clear its keep-alive
 * flag, and it finishes in a static callback that hands the result back to the UI thread. The
 * preview path opens a lists dialog where a list and cache file are picked; the update path writes
 * the fetched table straight to the cache file. m_waitDlg, m_requestExecutor and m_clientCtx link
 * each request to its callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net;
using System.Security;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Microsoft.SharePoint.Client;

namespace SPListDb
{
    [ComVisible(false)]
    public partial class SPConnectDlg : Form
    {
        /// <summary>
        /// The wait dialog of the request in progress; each request's callback state holds the
        /// instance current when it began, and a mismatch marks that request as superseded.
        /// </summary>
        private SPPleaseWaitDlg m_waitDlg = null;
        private SPListsDlg m_listsInfoDlg = null;
        private ClientContext m_clientCtx = null;
        /// <summary>
        /// Executor of the first web request raised by the current fetch; the cancel action clears
        /// its RequestKeepAlive, and the completion callback reads that flag to detect
        /// cancellation.
        /// </summary>
        private WebRequestExecutor m_requestExecutor = null;

        private DataSourceFormat m_cacheFormat;
        private string m_cachePath;
        private string m_webUrl;
        private string m_userName;
        private string m_listTitle;
        /// <summary>
        /// Receives this dialog, the address, the login and the password as a SecureString;
        /// anything it throws goes to m_onError.
        /// </summary>
        private Action<SPConnectDlg, string, string, SecureString> m_onConnect;
        /// <summary>
        /// Not set by the second constructor; only the preview path's apply step calls it, passing
        /// cache path, address, login and table name.
        /// </summary>
        private Action<string, string, string, string> m_onApply;
        private Action<Exception> m_onError;
        private Action<LogLevel, string> m_onWriteLog;

        #region PInvoke declarations

        // Retrieves the handle to the active window attached to the calling thread's message queue.
        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        #endregion

        /// <summary>
        /// Delegate types matching the Utils fetch methods, so that they can run through
        /// BeginInvoke/EndInvoke; the out client context is only delivered by EndInvoke.
        /// </summary>
        private delegate IEnumerable<List> GetSPListsCaller(string url, ICredentials creds, EventHandler<WebRequestEventArgs> onWebRequesting, out ClientContext clientCtx);
        private delegate DataTable GetSPListByNameCaller(string url, string list, ICredentials creds, EventHandler<WebRequestEventArgs> onWebRequesting, out ClientContext clientCtx);


        #region Public Methods
        /// <summary>
        /// Preview variant: every field stays editable and an apply callback is kept for the lists
        /// dialog.
        /// </summary>
        public SPConnectDlg(string cachePath, DataSourceFormat cacheFormat, string webUrl, string userName, string listTitle, Action<SPConnectDlg, string, string, SecureString> onConnect, 
            Action<string, string, string, string> onApply, Action<Exception> onError, Action<LogLevel, string> onWriteLog)
        {
            this.InitializeComponent();

            this.Text = SPListDb.Properties.Resources.ConnectCaption;

            m_cachePath = cachePath;
            m_cacheFormat = cacheFormat;
            m_webUrl = webUrl;
            m_userName = userName;
            m_listTitle = listTitle;

            m_onConnect = onConnect;
            m_onApply = onApply;
            m_onError = onError;
            m_onWriteLog = onWriteLog;

            m_onWriteLog(LogLevel.Full, string.Format("SPListDb: Initializing preview of list '{0}' from site '{1}' as user '{2}' ...", listTitle, webUrl, userName));
        }
        /// <summary>
        /// Update variant: no apply callback, and address, login and list title are locked so only
        /// the password is entered.
        /// </summary>
        public SPConnectDlg(string cachePath, DataSourceFormat cacheFormat, string webUrl, string userName, string listTitle, Action<SPConnectDlg, string, string, SecureString> onConnect, 
            Action<Exception> onError, Action<LogLevel, string> onWriteLog)
        {
            this.InitializeComponent();

            this.Text = SPListDb.Properties.Resources.ConnectCaption;

            m_cachePath = cachePath;
            m_cacheFormat = cacheFormat;
            m_webUrl = webUrl;
            m_userName = userName;
            m_listTitle = listTitle;

            m_onConnect = onConnect;
            m_onError = onError;
            m_onWriteLog = onWriteLog;

            // We are going to write a table to a file, this means that the user is allowed to specify 
            // only the file itself and cannot modify other things
            this.Address.ReadOnly = true;
            this.Login.ReadOnly = true;
            this.ListTitle.ReadOnly = true;

            m_onWriteLog(LogLevel.Full, string.Format("SPListDb: Initializing update '{0}' list data from site '{1}' as user '{2}'...", listTitle, webUrl, userName));
        }
        // This method causes displaying of modal window in a free-threaded mode which in turn causes
        // the following Excel runtime error: "You cannot show a dialog box from within a function
        // that was called from a buth within the Function Wizard or within a macro. The error occurs while 
        // COM is trying to access the window containing the focus, which for some reason (as announced by
        // the Excel team) is not visible to COM. The solutoin would be to specify an explicit parent window.
        new public DialogResult ShowDialog()
        {
            // Get the handle to the active window at this moment; this is the only way to 
            // provide for modal mode while called from within the Function Wizard.
            IntPtr activeWnd = GetActiveWindow();
            // With no active window (IntPtr.Zero), null is passed and WinForms falls back to its
            // default owner choice.
            return base.ShowDialog(activeWnd == IntPtr.Zero ? null : new ActiveWindowOwner(activeWnd));
        }
        /// <summary>
        /// Wraps a raw window handle as the IWin32Window that ShowDialog requires for its owner.
        /// </summary>
        private sealed class ActiveWindowOwner : IWin32Window
        {
            private readonly IntPtr m_handle;
            public ActiveWindowOwner(IntPtr handle) { m_handle = handle; }
            public IntPtr Handle { get { return m_handle; } }
        }
        #endregion

        #region Private Event Handlers
        private void SPConnectDlg_Load(object sender, EventArgs e)
        {
            this.CenterToParent();

            // Prefills only when a URL or user is known. Focus goes to the first empty field: URL
            // and user known → Password, URL only → Login. Without a URL the default focus stays.
            if (!string.IsNullOrWhiteSpace(m_webUrl) || !string.IsNullOrWhiteSpace(m_userName))
            {
                this.Address.Text = m_webUrl;
                this.Login.Text = m_userName;

                if (!string.IsNullOrWhiteSpace(m_webUrl))
                {
                    if (!string.IsNullOrWhiteSpace(m_userName))
                        this.Password.Select();
                    else
                        this.Login.Select();
                }

                if (!string.IsNullOrWhiteSpace(m_listTitle))
                {
                    this.ListCaption.Visible = true;
                    this.ListTitle.Visible = true;
                    this.ListTitle.Text = m_listTitle;
                }

                // The password box always starts empty here, so Connect waits for
                // ConnectInfo_Changed to enable it.
                this.Connect.Enabled = false;
            }
        }
        private void ConnectInfo_Changed(object sender, EventArgs e)
        {
            // The password uses IsNullOrEmpty rather than IsNullOrWhiteSpace, so a password made
            // only of spaces still enables Connect.
            this.Connect.Enabled =
                !string.IsNullOrWhiteSpace(this.Address.Text) &&
                !string.IsNullOrWhiteSpace(this.Login.Text) &&
                !string.IsNullOrEmpty(this.Password.Text);
        }
        private void Connect_Click(object sender, EventArgs args)
        {
            this.DoConnect();
        }
        private void Address_KeyDown(object sender, KeyEventArgs ea)
        {
            if (ea.KeyCode == Keys.Return && !string.IsNullOrWhiteSpace(this.Address.Text))
            {
                // Suppressing the key stops Return from reaching the text box or the form once
                // focus has moved.
                ea.SuppressKeyPress = true;

                this.Login.Select();
            }
        }
        private void Login_KeyDown(object sender, KeyEventArgs ea)
        {
            if (ea.KeyCode == Keys.Return && !string.IsNullOrWhiteSpace(this.Login.Text))
            {
                ea.SuppressKeyPress = true;

                this.Password.Select();
            }
        }
        private void Password_KeyDown(object sender, KeyEventArgs ea)
        {
            // Connect.Enabled stands for "all three fields filled", so Return connects only then.
            if (ea.KeyCode == Keys.Return && this.Connect.Enabled)
            {
                ea.SuppressKeyPress = true;

                this.DoConnect();
            }
        }
        #endregion

        #region Private Methods
        private void DoConnect()
        {
            try
            {
                // The password is converted at call time. A failure, including one thrown while a
                // fetch is being started synchronously, is reported and the dialog stays open for
                // another try.
                m_onConnect(this, this.Address.Text, this.Login.Text, Utils.ToSecureString(this.Password.Text));
            }
            catch (Exception e)
            {
                m_onError(e);
            }
        }
        #endregion

        #region show SharePoint lists infos
        private void ShowPleaseWait()
        {
            // The cancel action only clears keep-alive on the captured executor; the completion
            // callback treats a false flag as "cancelled" and drops the result.
            m_waitDlg = new SPPleaseWaitDlg(this, SPListDb.Properties.Resources.PleaseWaitConnect, () =>
            {
                // close HTTP connection that may be there after
                if (m_requestExecutor != null)
                    m_requestExecutor.RequestKeepAlive = false;
            },
            () => { });

            m_waitDlg.Show();
        }
        private void ClosePleaseWait()
        {
            if (m_waitDlg != null)
            {
                m_waitDlg.Close();
                // Clearing the field means a callback still holding this instance in its state
                // sees a mismatch and returns.
                m_waitDlg = null;
            }
        }
        internal void ShowListsPreview(ICredentials creds)
        {
            this.ShowPleaseWait();
            // A stopped request may still hold the executor: let it go so that this one's is captured.
            m_requestExecutor = null;

            // The handler keeps only the first executor (null check), so later requests of the
            // same fetch do not replace it. The state tuple pairs this dialog with the wait dialog
            // of this request.
            GetSPListsCaller getListsCaller = Utils.GetSPLists;
            // The client context passed here is replaced by the one read back through EndInvoke in
            // the callback.
            getListsCaller.BeginInvoke(this.Address.Text, creds, 
                (sender, ea) =>
                {
                    if (m_requestExecutor == null)
                        m_requestExecutor = ea.WebRequestExecutor;

                }, out m_clientCtx, SPConnectDlg.ShowListsPreviewCallback, Tuple.Create(this, m_waitDlg));
        }
        private static void ShowListsPreviewCallback(IAsyncResult ar)
        {
            // The cast to AsyncResult exposes AsyncDelegate, which is needed to call EndInvoke
            // with the out context.
            System.Runtime.Remoting.Messaging.AsyncResult asyncResult = (System.Runtime.Remoting.Messaging.AsyncResult)ar;
            Tuple<SPConnectDlg, SPPleaseWaitDlg> state = (Tuple<SPConnectDlg, SPPleaseWaitDlg>)asyncResult.AsyncState;
            SPConnectDlg dlg = state.Item1;

            // A request stopped before another began finds another wait dialog here, and ends
            // without touching the new request's executor.
            if (state.Item2 != dlg.m_waitDlg)
                return;

            try
            {
                // If no web request was raised, the executor is null; the resulting exception
                // takes the catch path below.
                bool keepAlive = dlg.m_requestExecutor.RequestKeepAlive;

                // Released before the cancel check so that the next request can capture its own
                // executor.
                dlg.m_requestExecutor = null;

                // This flag will be false if the user cancelled showing the please wait dialog box
                if (!keepAlive)
                    return;

                ClientContext clientCtx = null;

                // EndInvoke rethrows any exception raised by the fetch, which lands in the catch
                // below.
                IEnumerable<List> lists = ((GetSPListsCaller)asyncResult.AsyncDelegate).EndInvoke(out clientCtx, ar);

                dlg.m_clientCtx = clientCtx;

                dlg.ShowListsPreviewImpl(lists);
            }
            catch (Exception e)
            {
                // Close current modal dialog box
                dlg.BeginInvoke((MethodInvoker)dlg.ClosePleaseWait);

                // This runs on the pool thread, so the error callback is not marshalled to the UI
                // thread.
                dlg.m_onError(e);
            }
        }
        private void ShowListsPreviewImpl(IEnumerable<List> lists)
        {
            // Called from the pool thread, this posts itself to the UI thread and returns; the
            // second pass takes the else branch.
            if (this.InvokeRequired)
            {
                Action<IEnumerable<List>> treeDelegate = ShowListsPreviewImpl;
                this.BeginInvoke(treeDelegate, new object[] { lists });
            }
            else
            {
                // Close current modal dialog box
                this.ClosePleaseWait();

                // The connect dialog stays hidden while the lists dialog is open; the finish
                // step's finally makes it visible again.
                this.Visible = false;

                // Arguments, in order: a feeder that passes only non-hidden lists, an init step
                // that prefills path and list, a browse step, a finish step and the error
                // callback.
                m_listsInfoDlg = new SPListsDlg(this, m_clientCtx, (onItem) =>
                {
                    foreach (var l in lists)
                        if (!l.Hidden)
                            onItem(l);
                },
                () =>
                {
                    this.m_listsInfoDlg.CachePath.Text = m_cachePath;

                    if (!string.IsNullOrWhiteSpace(m_listTitle))
                    {
                        // Items.Find matches on item Name (the key), not the text; only the first
                        // match is checked.
                        var listItems = this.m_listsInfoDlg.Lists.Items.Find(m_listTitle, false);
                        if (listItems.Length > 0)
                            listItems[0].Checked = true;
                    }
                },
                () =>
                {
                    // Extension and filter follow the cache format: Xlsx → xlsx, Csv → csv, any
                    // other value → mdb.
                    var saveSettings = m_cacheFormat == DataSourceFormat.Xlsx ?
                        Tuple.Create("xlsx", "Excel files (*.xlsx)|*.xlsx") :
                        (DataSourceFormat.Csv == m_cacheFormat ? Tuple.Create("csv", "Excel CSV files (*.csv)|*.csv") :
                            Tuple.Create("mdb", "Access database (*.mdb)|*.mdb"));

                    this.m_listsInfoDlg.SaveCacheToDialog.FileName = this.m_listsInfoDlg.CachePath.Text;
                    this.m_listsInfoDlg.SaveCacheToDialog.DefaultExt = saveSettings.Item1;
                    this.m_listsInfoDlg.SaveCacheToDialog.Filter = saveSettings.Item2;

                    if (this.m_listsInfoDlg.SaveCacheToDialog.ShowDialog(this.m_listsInfoDlg) == DialogResult.OK)
                    {
                        // Only OK changes the path; cancelling the save dialog keeps the previous
                        // one.
                        m_cachePath = this.m_listsInfoDlg.SaveCacheToDialog.FileName;
                        this.m_listsInfoDlg.CachePath.Text = m_cachePath;
                    }
                },
                (listData, apply, cachePath) =>
                {
                    // With apply set, the table is written to the chosen path before m_onApply
                    // runs, and true is returned. A write or callback failure is reported and
                    // gives false. In every case finally restores this dialog and closes the lists
                    // dialog.
                    try
                    {
                        if (apply)
                        {
                            m_cachePath = cachePath;

                            this.WriteCacheData(listData);
                            m_onApply(m_cachePath, this.Address.Text, this.Login.Text, listData.TableName);
                        }

                        return apply;
                    }
                    catch (Exception e)
                    {
                        m_onError(e);
                        return false;
                    }
                    finally
                    {
                        this.Visible = true;
                        this.m_listsInfoDlg.Close();
                        this.m_listsInfoDlg = null;
                    }
                },
                m_onError);

                // OK from the lists dialog also closes this dialog with OK, so the caller's
                // ShowDialog returns OK.
                if (this.m_listsInfoDlg.ShowDialog() == DialogResult.OK)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// Same flow as ShowListsPreviewCallback, except that EndInvoke yields a single table that
        /// goes to UpdateListDataImpl.
        /// </summary>
        private static void UpdateListDataCallback(IAsyncResult ar)
        {
            System.Runtime.Remoting.Messaging.AsyncResult asyncResult = (System.Runtime.Remoting.Messaging.AsyncResult)ar;
            Tuple<SPConnectDlg, SPPleaseWaitDlg> state = (Tuple<SPConnectDlg, SPPleaseWaitDlg>)asyncResult.AsyncState;
            SPConnectDlg dlg = state.Item1;

            // A request stopped before another began finds another wait dialog here, and ends
            // without touching the new request's executor.
            if (state.Item2 != dlg.m_waitDlg)
                return;

            try
            {
                bool keepAlive = dlg.m_requestExecutor.RequestKeepAlive;

                dlg.m_requestExecutor = null;

                // This flag will be false if the user cancelled showing the please wait dialog box
                if (!keepAlive)
                    return;

                ClientContext clientCtx = null;

                DataTable listData = ((GetSPListByNameCaller)asyncResult.AsyncDelegate).EndInvoke(out clientCtx, ar);

                dlg.m_clientCtx = clientCtx;

                dlg.UpdateListDataImpl(listData);
            }
            catch (Exception e)
            {
                // Close current modal dialog box
                dlg.BeginInvoke((MethodInvoker)dlg.ClosePleaseWait);

                dlg.m_onError(e);
            }
        }
        #region Read Info From SharePoint List
        /// <summary>
        /// Fetches the list named by the constructor's listTitle rather than one the user picks.
        /// </summary>
        internal void UpdateListData(ICredentials creds)
        {
            this.ShowPleaseWait();
            // A stopped request may still hold the executor: let it go so that this one's is captured.
            m_requestExecutor = null;

            try
            {
                GetSPListByNameCaller getSPListCaller = Utils.GetSPListByName;
                // Same first-executor capture as the preview path; the state tuple ties the
                // callback to this request's wait dialog.
                getSPListCaller.BeginInvoke(this.Address.Text, this.m_listTitle, creds, (sender, ea) =>
                {
                    if (m_requestExecutor == null)
                        m_requestExecutor = ea.WebRequestExecutor;

                }, out m_clientCtx, SPConnectDlg.UpdateListDataCallback, Tuple.Create(this, m_waitDlg));
            }
            catch (Exception e)
            {
                // Close current modal dialog box
                this.ClosePleaseWait();

                // A failure to start the fetch is handled here on the UI thread, where the wait
                // dialog can be closed directly.
                m_onError(e);
            }
        }
        /// <summary>
        /// Runs the same UI-thread marshalling as ShowListsPreviewImpl, then writes the table and
        /// closes this dialog with OK. If the write fails, the error is reported and the dialog
        /// stays open.
        /// </summary>
        private void UpdateListDataImpl(DataTable listData)
        {
            if (this.InvokeRequired)
            {
                Action<DataTable> treeDelegate = UpdateListDataImpl;
                this.BeginInvoke(treeDelegate, new object[] { listData });
            }
            else
            {
                // Close current modal dialog box
                this.ClosePleaseWait();

                try
                {
                    this.WriteCacheData(listData);

                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                catch (Exception e)
                {
                    // Close current modal dialog box
                    this.ClosePleaseWait();

                    m_onError(e);
                }
            }
        }

        private void WriteCacheData(DataTable listData)
        {
            // Writes to m_cachePath in the format fixed by the constructor.
            switch (m_cacheFormat)
            {
                case DataSourceFormat.Xlsx:
                    Utils.SaveDataToExcelFile(listData, m_cachePath);
                    break;
                case DataSourceFormat.Csv:
                    Utils.SaveDataToCsvFile(listData, m_cachePath);
                    break;
                case DataSourceFormat.Mdb:
                    throw new NotImplementedException("MDB format is not supported yet.");
            }
        }
        #endregion
    }
}
