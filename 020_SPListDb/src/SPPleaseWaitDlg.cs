/*
 * Wait dialog that disables its parent while open, centers over it, runs a stop callback when
 * Cancel is clicked and a closed callback when it closes.
 */
using System;
using System.Windows.Forms;

namespace SPListDb
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public partial class SPPleaseWaitDlg : Form
	{
		Form m_parent;
		Action m_onStop;
		Action m_onClosed;

		public SPPleaseWaitDlg(Form parent, string caption, Action onStop, Action onClosed)
		{
			InitializeComponent();
			m_parent = parent;
			m_onStop = onStop;
			m_onClosed = onClosed;
			Caption.Text = caption;
		}

		void Cancel_Click(object sender, EventArgs e)
		{
			m_onStop();
			base.Close();
		}

		void SPPleaseWaitDlg_Load(object sender, EventArgs e)
		{
			if (m_parent == null)
				return;
			m_parent.Enabled = false;
			// Example: a parent at (100, 50) sized 400x300 with this dialog sized 200x100 gives
			// (200, 150).
			Location = new System.Drawing.Point(
				m_parent.Location.X + (m_parent.Size.Width - Width) / 2,
				m_parent.Location.Y + (m_parent.Size.Height - Height) / 2);
		}

		void SPPleaseWaitDlg_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (m_parent != null)
				m_parent.Enabled = true;
			m_onClosed();
		}

		/// <summary>
		/// Can be called from any thread; when called off the UI thread it posts itself to this
		/// dialog's thread.
		/// </summary>
		public new void Close()
		{
			if (InvokeRequired)
			{
				Action fn = Close;
				BeginInvoke(fn);
				return;
			}
			base.Close();
		}
	}
}
