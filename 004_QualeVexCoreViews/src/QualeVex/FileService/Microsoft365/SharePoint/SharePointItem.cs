using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;

namespace QualeVex.FileService.Microsoft365.SharePoint
{
    /// <summary>
    /// One level of the SharePoint tree (domain, site, library, folder), known by its name.
    /// </summary>
    public abstract class SharePointItem : ObservableObject
    {
        protected SharePointItem(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public abstract Uri Uri { get; }

        public abstract bool IsUserAuthenticated { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// A level with children, one of them selected. Children the user typed are kept beside those
    /// the service lists.
    /// </summary>
    public abstract class SharePointItem<TChild> : SharePointItem where TChild : SharePointItem
    {
        private TChild _selectedChild;

        protected SharePointItem(string name) : base(name)
        {
        }

        public ObservableCollection<TChild> Children { get; } = new ObservableCollection<TChild>();

        public TChild SelectedChild
        {
            get => _selectedChild;
            set => Set(ref _selectedChild, value);
        }

        public TChild AddChild(string name)
        {
            var child = CreateChild(name);
            Children.Add(child);
            return child;
        }

        /// <summary>
        /// Adds the children the service lists that are not known yet.
        /// </summary>
        public async Task RefreshChildrenAsync()
        {
            foreach (var name in await GetChildNamesAsync())
            {
                if (Children.All(child => child.Name != name))
                    AddChild(name);
            }
        }

        protected abstract TChild CreateChild(string name);

        protected abstract Task<IEnumerable<string>> GetChildNamesAsync();
    }
}
