/*
 * Lets the user pick one SharePoint list and preview its rows before the dialog closes. The caller
 * supplies the list source and the load, browse, close and error callbacks. Each item's Tag pairs
 * a list with its downloaded DataTable, which stays null until the item is first selected.
 * Selecting an item downloads its table on a pool thread behind a wait dialog and fills Preview on
 * the UI thread; later selections reuse the cached table. On close, the checked item's table,
 * whether OK was pressed and CachePath's text go to the close callback, which can turn the result
 * into Cancel.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace SPListDb
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public partial class SPListsDlg : Form
	{
		Form m_parent;
		Action m_onLoad;
		Action m_onCacheBrowse;
		Action<Action<Microsoft.SharePoint.Client.List>> m_enumerateLists;
		Func<DataTable, bool, string, bool> m_onClosed;
		Action<Exception> m_onError;
		/// <summary>
		/// Wait dialog of the current download; the async callback compares its state against this
		/// to tell a stale download from the current one.
		/// </summary>
		SPPleaseWaitDlg m_waitDlg;
		/// <summary>
		/// Executor of the current download's first web request, set by the ExecutingWebRequest
		/// handler; the wait dialog's stop action clears its keep-alive flag, which the callback
		/// reads as a stop.
		/// </summary>
		Microsoft.SharePoint.Client.WebRequestExecutor m_requestExecutor;

		Microsoft.SharePoint.Client.ClientContext m_clientCtx;
		DataTable m_listData;
		/// <summary>
		/// Guards SPListsDlg_Closed so the close callback runs once.
		/// </summary>
		bool m_closed;

		public SPListsDlg(
			Form parent,
			Microsoft.SharePoint.Client.ClientContext clientCtx,
			Action<Action<Microsoft.SharePoint.Client.List>> enumerateLists,
			Action onLoad,
			Action onCacheBrowse,
			Func<DataTable, bool, string, bool> onClosed,
			Action<Exception> onError)
		{
			InitializeComponent();
			m_parent = parent;
			m_clientCtx = clientCtx;
			m_enumerateLists = enumerateLists;
			m_onLoad = onLoad;
			m_onCacheBrowse = onCacheBrowse;
			m_onClosed = onClosed;
			m_onError = onError;
			m_clientCtx.ExecutingWebRequest +=
				new System.EventHandler<Microsoft.SharePoint.Client.WebRequestEventArgs>((object sender, Microsoft.SharePoint.Client.WebRequestEventArgs ea) =>
				{
					if (m_requestExecutor == null) // Ignore n+1 calls
						m_requestExecutor = ea.WebRequestExecutor;
				});
		}

		/// <summary>
		/// Both hide the Form methods so the dialog is always owned by the parent given to the
		/// constructor.
		/// </summary>
		public new void Show()
		{
			base.Show(m_parent);
		}

		public new DialogResult ShowDialog()
		{
			return base.ShowDialog(m_parent);
		}

		void SPListsDlg_Load(object sender, EventArgs e)
		{
			// OK stays off until SPListsDlg_ItemCheck sees a list checked.
			OK.Enabled = false;
			Lists.AutoSize = true;	// without this, Location regresses in designer
			Preview.AutoSize = true;	// without this, Location regresses in designer
			// Each list gets an item keyed by its title, with a null table marking it as not yet
			// downloaded.
			m_enumerateLists(
				list =>
				{
					var lvi = new ListViewItem(list.Title);
					lvi.Name = lvi.Text;
					lvi.Tag = Tuple.Create(list, (DataTable)null);
					Lists.Items.Add(lvi);
				});
			m_onLoad();
			CenterToParent();
		}

		void SPListsDlg_Closed(object sender, FormClosedEventArgs e)
		{
			// Mono raises FormClosed each time DialogResult is set on a modal dialog, the first time from the
			// OK button before OK_Click has run: the checked list's data is taken here, and only the first call counts.
			if (m_closed)
				return;
			m_closed = true;
			if (DialogResult == DialogResult.OK && Lists.CheckedItems.Count > 0)
				m_listData = ((Tuple<Microsoft.SharePoint.Client.List, DataTable>)Lists.CheckedItems[0].Tag).Item2;
			// A false return from the close callback turns the result into Cancel, even after OK.
			if (!m_onClosed(m_listData, DialogResult == DialogResult.OK, CachePath.Text))
			{
				DialogResult = DialogResult.Cancel;
			}
		}

		void CacheBrowse_Click(object sender, EventArgs ea)
		{
			m_onCacheBrowse();
		}

		void OK_Click(object sender, EventArgs ea)
		{
			DialogResult = DialogResult.OK;
			try
			{
				// SPListsDlg_ItemCheck keeps at most one item checked, so index 0 is the chosen
				// list.
				var li = Lists.CheckedItems[0];
				m_listData = ((Tuple<Microsoft.SharePoint.Client.List, DataTable>)li.Tag).Item2;
				Close();
			}
			catch (Exception ex)
			{
				m_onError(ex);
				throw;
			}
		}

		void Cancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// ItemCheck fires before the state changes, so CheckedItems still holds the old state.
		/// Unchecking leaves OK on only if another item stays checked; checking first unchecks the
		/// rest. Example: with A checked, checking B unchecks A (a nested call turns OK off),
		/// selects B, which starts its preview, and turns OK on.
		/// </summary>
		void SPListsDlg_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (e.NewValue != System.Windows.Forms.CheckState.Checked)
			{
				OK.Enabled = Lists.CheckedItems.Count > 1;
				return;
			}
			var checkedItems = Lists.CheckedItems;
			for (int ii = 0; ii < checkedItems.Count; ii++)
				checkedItems[ii].Checked = false;
			Lists.Items[e.Index].Selected = true;
			OK.Enabled = true;
		}

		void SPListsDlg_SelectedIndexChanged(object sender, EventArgs ea)
		{
			OnSelectedIndexChanged();
		}

		void ShowPleaseWait()
		{
			m_waitDlg =
				new SPPleaseWaitDlg(
					this, Properties.Resources.PleaseWaitConnect,
					() =>
					{
						if (m_requestExecutor != null)
						{
							m_requestExecutor.RequestKeepAlive = false;
						}
					},
					() => { });
			m_waitDlg.Show();
		}

		void ClosePleaseWait()
		{
			if (m_waitDlg != null)
			{
				m_waitDlg.Close();
				m_waitDlg = null;
			}
		}

		void OnSelectedIndexChanged()
		{
			var sel = Lists.SelectedItems;
			if (sel.Count == 0)
				return;

			UseWaitCursor = true;
			Lists.Enabled = false;
			Preview.Enabled = false;
			try
			{
				var lvi = sel[0];
				var tup = (Tuple<Microsoft.SharePoint.Client.List, DataTable>)lvi.Tag;
				Preview.Items.Clear();
				Preview.Columns.Clear();
				if (tup.Item2 == null)	// First time that the item's been selected
				{
					// The wait dialog disables this form until it closes; its stop action clears
					// the executor's keep-alive so the callback drops the result.
					ShowPleaseWait();
					// A stopped download may still hold the executor: let it go so that this
					// request's is captured.
					m_requestExecutor = null;
					Func<ListViewItem, DataTable> getDataTable = item => Utils.GetDataTableFromSPList(((Tuple<Microsoft.SharePoint.Client.List, DataTable>)item.Tag).Item1);
					// Runs the download on a pool thread, with its wait dialog as the state. The
					// finally below re-enables the controls right away.
					getDataTable.BeginInvoke(lvi, OnSelectedIndexChangedCallback, m_waitDlg);
				}
				else
				{
					// A table already downloaded is shown without a new request.
					OnSelectedIndexChangedImpl(tup.Item2);
				}
			}
			catch (Exception ex)	// Forwarded
			{
				m_onError(ex);
				throw;
			}
			finally
			{
				UseWaitCursor = false;
				Lists.Enabled = true;
				Preview.Enabled = true;
			}
		}

		void OnSelectedIndexChangedCallback(IAsyncResult ar)
		{
			var asyncResult = (System.Runtime.Remoting.Messaging.AsyncResult)ar;
			var dlg = this;
			// A download stopped before another began finds another wait dialog here, and ends
			// without touching the new download's executor.
			if (asyncResult.AsyncState != dlg.m_waitDlg)
				return;
			// A stopped download has keep-alive cleared by the wait dialog, so its result is
			// dropped; clearing the executor lets the next download capture its own.
			var keepAlive = dlg.m_requestExecutor.RequestKeepAlive;
			dlg.m_requestExecutor = null;
			if (!keepAlive)		// Ignore n+1 callbacks
				return;
			var asyncDelegate = (Func<ListViewItem, DataTable>)asyncResult.AsyncDelegate;
			DataTable listData;
			try
			{
				// EndInvoke rethrows any exception from the download; the failure is reported on
				// the UI thread after the wait dialog closes.
				listData = asyncDelegate.EndInvoke(ar);
			}
			catch (Exception ex)
			{
				Action fail = () => { dlg.ClosePleaseWait(); dlg.m_onError(ex); };
				dlg.BeginInvoke(fail);
				return;
			}
			OnSelectedIndexChangedImpl(listData);
		}

		/// <summary>
		/// Runs on the UI thread, posting itself there when called from the pool thread. It caches
		/// the table in the selected item's Tag so later selections skip the download, then builds
		/// one Preview column per DataColumn caption and one row per DataRow, with each value as a
		/// string.
		/// </summary>
		void OnSelectedIndexChangedImpl(DataTable listData)
		{
			if (InvokeRequired)
			{
				Action<DataTable> fn = OnSelectedIndexChangedImpl;
				BeginInvoke(fn, listData);
				return;
			}

			ClosePleaseWait();
			Lists.Select();
			var lvi = Lists.SelectedItems[0];
			Microsoft.SharePoint.Client.List list = ((Tuple<Microsoft.SharePoint.Client.List, DataTable>)lvi.Tag).Item1;
			lvi.Tag = Tuple.Create(list, listData);
			foreach (DataColumn dc in listData.Columns)
			{
				var colHeader = new ColumnHeader();
				colHeader.Text = dc.Caption;
				Preview.Columns.Add(colHeader);
			}
			foreach (DataRow dr in listData.Rows)
			{
				var values = new System.Collections.Generic.List<string>(dr.ItemArray.Count());
				foreach (var value in dr.ItemArray)
					values.Add(value.ToString());
				var newItem = new ListViewItem(values.ToArray());
				Preview.Items.Add(newItem);
			}
			// Widths fit the headers, not the cell text.
			Preview.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
			UseWaitCursor = false;
			Lists.Enabled = true;
			Preview.Enabled = true;
		}
	}
}
