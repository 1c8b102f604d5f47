/*
 * Backs one grid of CustomXmlElement rows. The mode given to the constructor fixes the grid's
 * behaviour: Select mode shows read-only rows and commands that never run, while Edit mode enables
 * delete and move and watches the row collection. SelectedItems is filled by the control's
 * code-behind, and SelectedCustomXmlElements and the commands read it. IsDirty combines per-row
 * dirtiness with changes to the collection, and GetXElements serializes the rows in their current
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace QualeVex.Core.Views.DocPropertiesDialog
{
    internal class CustomXmlElementsViewModel : ViewModelBase, ICustomXmlElementsSelector
    {
        /// <summary>
        /// Typed as object because the grid's selection is copied in unfiltered; readers filter it
        /// with OfType.
        /// </summary>
        ObservableCollection<object> _selectedItems;
        bool _isCustomXmlElementsCollectionDirty;
        Visibility _isTrackedColumnVisibility;
        Visibility _dataColumnNameColumnVisibility;
        Visibility _isGroupedColumnVisibility;

        /// <summary>
        /// Gives an empty, read-only Select-mode grid.
        /// </summary>
        public CustomXmlElementsViewModel()
            : this(DocPropertiesDialogMode.Select, Enumerable.Empty<CustomXmlElement>())
        {
        }

        public CustomXmlElementsViewModel(DocPropertiesDialogMode mode,
                                          IEnumerable<CustomXmlElement> customXmlElements)
        {
            if (customXmlElements == null)
            {
                throw new ArgumentNullException(nameof(customXmlElements));
            }

            // The input sequence is copied; rows added or removed later touch only this
            // collection.
            this.CustomXmlElements = new ObservableCollection<CustomXmlElement>(customXmlElements);

            this.SelectedItems = new ObservableCollection<object>();

            this.IsTrackedColumnVisibility = Visibility.Visible;
            this.DataColumnNameColumnVisibility = Visibility.Visible;
            this.IsGroupedColumnVisibility = Visibility.Visible;

            // Cleared before the Edit handler is attached, so the initial rows do not count as a
            // change.
            this.IsCustomXmlElementsCollectionDirty = false;

            switch (mode)
            {
                case DocPropertiesDialogMode.Select:
                    this.ButtonVisibility = Visibility.Collapsed;
                    this.CanUserAddRows = false;
                    this.IsReadOnly = true;

                    // The buttons are collapsed in this mode, and these commands stay disabled.
                    this.DeleteCommand = new RelayCommand(execute: () => { },
                                                          canExecute: () => { return false; });
                    this.MoveUpCommand = new RelayCommand(execute: () => { },
                                                          canExecute: () => { return false; });
                    this.MoveDownCommand = new RelayCommand(execute: () => { },
                                                            canExecute: () => { return false; });

                    break;
                case DocPropertiesDialogMode.Edit:
                    this.ButtonVisibility = Visibility.Visible;
                    this.CanUserAddRows = true;
                    this.IsReadOnly = false;

                    this.DeleteCommand = new RelayCommand(this.OnDeleteExecute, this.DeleteCanExecute);
                    this.MoveUpCommand = new RelayCommand(this.OnMoveUpExecute, this.MoveUpCanExecute);
                    this.MoveDownCommand = new RelayCommand(this.OnMoveDownExecute, this.MoveDownCanExecute);

                    // Only Edit mode subscribes, so Select mode never becomes collection-dirty;
                    // any add, delete or move sets the flag, and nothing clears it.
                    this.CustomXmlElements.CollectionChanged += this.CustomXmlElementsCollectionChanged;
                    break;
                default:
                    // Any other mode value throws.
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }

        public ObservableCollection<CustomXmlElement> CustomXmlElements { get; }

        /// <summary>
        /// Yields rows in grid order, not selection order, and is evaluated anew on each
        /// enumeration.
        /// </summary>
        public IEnumerable<CustomXmlElement> SelectedCustomXmlElements =>
            this.CustomXmlElements.Where(item => this.SelectedItems.Contains(item));

        public ObservableCollection<object> SelectedItems
        {
            get => this._selectedItems;

            set
            {
                // Replacing the collection raises notifications for both properties,
                // SelectedCustomXmlElements being derived from it; adding or removing items in it,
                // as the code-behind does, raises neither.
                if (Equals(this.SelectedItems, value))
                {
                    return;
                }

                this._selectedItems = value;
                this.RaisePropertyChanged(nameof(this.SelectedCustomXmlElements));
                this.RaisePropertyChanged(nameof(this.SelectedItems));
            }
        }

        /// <summary>
        /// Rows raise no notification for IsDirty, so this is computed each time it is read, for
        /// example by the dialog's OkCanExecute.
        /// </summary>
        public bool IsAnyCustomXmlElementDirty => this.CustomXmlElements.Any(e => e.IsDirty);

        public bool IsCustomXmlElementsCollectionDirty
        {
            get => this._isCustomXmlElementsCollectionDirty;

            private set
            {
                if (this._isCustomXmlElementsCollectionDirty == value)
                {
                    return;
                }

                this._isCustomXmlElementsCollectionDirty = value;
                // IsDirty is derived from this flag, so it is notified as well.
                this.RaisePropertyChanged(nameof(this.IsDirty));
                this.RaisePropertyChanged(nameof(this.IsCustomXmlElementsCollectionDirty));
            }
        }

        public bool IsDirty => this.IsAnyCustomXmlElementDirty || this.IsCustomXmlElementsCollectionDirty;

        void CustomXmlElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.IsCustomXmlElementsCollectionDirty = true;
        }

        public Visibility IsTrackedColumnVisibility
        {
            get => this._isTrackedColumnVisibility;
            internal set
            {
                if (this._isTrackedColumnVisibility == value)
                {
                    return;
                }

                this._isTrackedColumnVisibility = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility DataColumnNameColumnVisibility
        {
            get => this._dataColumnNameColumnVisibility;
            internal set
            {
                if (this._dataColumnNameColumnVisibility == value)
                {
                    return;
                }

                this._dataColumnNameColumnVisibility = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility IsGroupedColumnVisibility
        {
            get => this._isGroupedColumnVisibility;
            internal set
            {
                if (this._isGroupedColumnVisibility == value)
                {
                    return;
                }

                this._isGroupedColumnVisibility = value;
                this.RaisePropertyChanged();
            }
        }

        public Visibility ButtonVisibility { get; }

        public bool CanUserAddRows { get; }

        public bool IsReadOnly { get; }

        public System.Windows.Input.ICommand DeleteCommand { get; }

        public System.Windows.Input.ICommand MoveUpCommand { get; }

        public System.Windows.Input.ICommand MoveDownCommand { get; }

        void OnDeleteExecute()
        {
            // A snapshot is taken and the selection cleared first, so the removal loop does not
            // run over a selection that changes as rows leave the grid.
            var items = this.SelectedItems.OfType<CustomXmlElement>().ToList();
            this.SelectedItems.Clear();

            foreach (var item in items)
            {
                this.CustomXmlElements.Remove(item);
            }
        }

        bool DeleteCanExecute()
        {
            // Needs at least one selected row, and all selected rows must be deletable.
            return this.SelectedItems.OfType<CustomXmlElement>().Any()
                && this.SelectedItems.OfType<CustomXmlElement>().All(item => item.CanBeDeleted);
        }

        /// <summary>
        /// Takes the row just above the first selected row and reinserts it at the last selected
        /// index. Example: rows A B C D with B and C selected (indices 1 and 2) remove A, leaving B
        /// C D, then insert it at 2, giving B C A D.
        /// </summary>
        void OnMoveUpExecute()
        {
            var firstSelectedItem = this.CustomXmlElements.FirstOrDefault(item => this.SelectedItems.Contains(item));
            var firstSelectedItemIndex = this.CustomXmlElements.IndexOf(firstSelectedItem);

            var lastSelectedItem = this.CustomXmlElements.LastOrDefault(item => this.SelectedItems.Contains(item));
            var lastSelectedItemIndex = this.CustomXmlElements.IndexOf(lastSelectedItem);

            var itemAbove = this.CustomXmlElements[firstSelectedItemIndex - 1];
            this.CustomXmlElements.RemoveAt(firstSelectedItemIndex - 1);
            this.CustomXmlElements.Insert(lastSelectedItemIndex, itemAbove);
        }

        bool MoveUpCanExecute()
        {
            // Disabled when nothing is selected or the first row is selected, so index minus 1 in
            // the move is never negative.
            return this.SelectedItems.OfType<CustomXmlElement>().Any()
                && !this.SelectedItems.Contains(this.CustomXmlElements.First());
        }

        /// <summary>
        /// The mirror of move up. Example: rows A B C D with B and C selected take D from index 3
        /// and insert it at 1, giving A D B C.
        /// </summary>
        void OnMoveDownExecute()
        {
            var firstSelectedItem = this.CustomXmlElements.FirstOrDefault(item => this.SelectedItems.Contains(item));
            var firstSelectedItemIndex = this.CustomXmlElements.IndexOf(firstSelectedItem);

            var lastSelectedItem = this.CustomXmlElements.LastOrDefault(item => this.SelectedItems.Contains(item));
            var lastSelectedItemIndex = this.CustomXmlElements.IndexOf(lastSelectedItem);

            var itemBelow = this.CustomXmlElements[lastSelectedItemIndex + 1];
            this.CustomXmlElements.RemoveAt(lastSelectedItemIndex + 1);
            this.CustomXmlElements.Insert(firstSelectedItemIndex, itemBelow);
        }

        bool MoveDownCanExecute()
        {
            // Disabled when the last row is selected, so index plus 1 in the move stays in range.
            return this.SelectedItems.OfType<CustomXmlElement>().Any()
                && !this.SelectedItems.Contains(this.CustomXmlElements.Last());
        }

        /// <summary>
        /// Deferred: each enumeration serializes the rows again in their current order.
        /// </summary>
        public IEnumerable<XElement> GetXElements()
        {
            return this.CustomXmlElements.Select(e => e.ToXElement());
        }
    }
}
