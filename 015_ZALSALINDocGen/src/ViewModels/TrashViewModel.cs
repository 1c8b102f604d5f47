/*
 * Drives the trash view. It holds the selected trashed item and turns each restore or delete
 * command into a confirmation dialog opened through the main window's view model. The dialog type
 * tells that view model which action to take. Nothing is restored or deleted in this class itself.
 */
using ZALSALIN.DocGen.Models;
using ZALSALIN.DocGen.Utility;
using ZALSALIN.DocGen.Utility.Enumerators;
using log4net;
using System.Windows.Input;

namespace ZALSALIN.DocGen.ViewModels
{
	public class TrashViewModel : ViewModelBase
	{
		#region Properties

		/// <summary>
		/// Sets the DataBindings to the parent
		/// </summary>
		/// <param name="parentVm">MainWindowViewModel bindings</param>
		public TrashViewModel (MainWindowViewModel parentVm)
		{
			MainVm = parentVm;
		}

		/// <summary>
		/// Bound to the selected entry in the trash list; the single-item commands read it when
		/// they run.
		/// </summary>
		private TrashedItem _selectedTrashItem;
		public TrashedItem SelectedTrashItem {
			get { return _selectedTrashItem; }
			set { SetProperty(ref _selectedTrashItem, value, () => SelectedTrashItem); }
		}



		public MainWindowViewModel MainVm { get; set; }
		ILog log = LogManager.GetLogger (typeof (App));

		#endregion

		#region Restore Single Item

		RelayCommand _restoreSingleItem;
		public ICommand RestoreSingleItem {
			get {
				if (_restoreSingleItem == null) {
					_restoreSingleItem = new RelayCommand (param => RestoreSingleTrashItem (), param => true);
				}
				return _restoreSingleItem;
			}
		}

		private void RestoreSingleTrashItem ()
		{
			// Does nothing without a selected item, whose Name is read for the log before the
			// dialog opens.
			if (SelectedTrashItem == null) return;
			log.Info ("[Trash]: [Restore Single Item]: Restore " + SelectedTrashItem.Name + " from the trash");
			MainVm.OpenDialog (DialogWindowType.RestoreSingleFromTrash, null, null, SelectedTrashItem);
		}

		#endregion

		#region Delete Item

		RelayCommand _deleteSingleItem;
		public ICommand DeleteSingleItem {
			get {
				if (_deleteSingleItem == null) {
					_deleteSingleItem = new RelayCommand (param => DeleteSingleTrashItem (), param => true);
				}
				return _deleteSingleItem;
			}
		}

		private void DeleteSingleTrashItem ()
		{
			// Returns before logging, since the log line reads SelectedTrashItem.Name.
			if (SelectedTrashItem == null) return;
			log.Info ("[Trash]: [Delete Single Item]: Permanently delete " + SelectedTrashItem.Name + " from the trash");
			MainVm.OpenDialog (DialogWindowType.DeleteSingleTrash, null, null, SelectedTrashItem);
		}

		#endregion

		#region Delete All

		RelayCommand _deleteAllItems;
		public ICommand DeleteAllItems {
			get {
				if (_deleteAllItems == null) {
					_deleteAllItems = new RelayCommand (param => DeleteAllTrashItems (), param => true);
				}
				return _deleteAllItems;
			}
		}

		private void DeleteAllTrashItems ()
		{
			log.Info ("[Trash]: [Delete All Items]: Permanently delete all items from the trash");
			// This action has no null guard, so it opens the dialog even when nothing is selected.
			// Whatever SelectedTrashItem holds, possibly null, is passed along.
			MainVm.OpenDialog (DialogWindowType.DeleteAllTrash, null, null, SelectedTrashItem);
		}

		#endregion
	}
}
