using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using QualeVex.FileService;

namespace QualeVex.Core.Views.ContainerDialog
{
    /// <summary>
    /// The items of the chosen folder: first the folder as a whole, then every file in it and its
    /// subfolders that the predicate keeps. The whole folder is preselected.
    /// </summary>
    internal class ItemInfoUserControlViewModel : ViewModelBase
    {
        private IItemInfo _selectedItemInfo;
        private int _updateCount;

        public ItemInfoUserControlViewModel(Visibility visibility, string labelContent, string rootItemName)
        {
            Visibility = visibility;
            LabelContent = labelContent;
            RootItemName = rootItemName;
        }

        public Visibility Visibility { get; }

        public string LabelContent { get; }

        public string RootItemName { get; }

        public ObservableCollection<IItemInfo> ItemInfos { get; } = new ObservableCollection<IItemInfo>();

        public IItemInfo SelectedItemInfo
        {
            get => _selectedItemInfo;
            set => Set(ref _selectedItemInfo, value);
        }

        /// <summary>
        /// A null client (no folder chosen yet) leaves the list empty. When updates overlap, only the
        /// last one fills the list.
        /// </summary>
        public async Task UpdateItemInfosAsync(IFileServiceClient fileServiceClient, Func<IItemInfo, bool> predicate)
        {
            var update = ++_updateCount;
            ItemInfos.Clear();
            SelectedItemInfo = null;
            if (fileServiceClient == null)
                return;

            var root = new RootItemInfo(RootItemName, fileServiceClient.Info.RootFolder, fileServiceClient);
            var files = new List<IItemInfo>();
            try
            {
                await AddFilesAsync(fileServiceClient, root.Path, predicate, files);
            }
            catch (Exception)
            {
                // A folder that cannot be read offers nothing to choose.
                if (update == _updateCount)
                    ItemInfos.Clear();
                return;
            }
            if (update != _updateCount)
                return;

            ItemInfos.Add(root);
            foreach (var file in files)
                ItemInfos.Add(file);
            SelectedItemInfo = root;
        }

        private static async Task AddFilesAsync(IFileServiceClient client, string folderPath,
            Func<IItemInfo, bool> predicate, List<IItemInfo> files)
        {
            foreach (var itemInfo in await client.GetItemInfosAsync(folderPath))
            {
                if (predicate != null && !predicate(itemInfo))
                    continue;
                if (itemInfo.IsFolder)
                    await AddFilesAsync(client, itemInfo.Path, predicate, files);
                else
                    files.Add(itemInfo);
            }
        }
    }
}
