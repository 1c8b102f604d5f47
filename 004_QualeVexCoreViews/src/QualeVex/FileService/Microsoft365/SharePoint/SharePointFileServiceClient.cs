using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QualeVex.FileService.Microsoft365.SharePoint
{
    /// <summary>
    /// A folder of a SharePoint document library; paths are "/"-separated from the library's root "/".
    /// </summary>
    public class SharePointFileServiceClient : IFileServiceClient
    {
        private readonly SharePointLibrary _library;

        public SharePointFileServiceClient(SharePointLibrary library, string rootFolder)
        {
            _library = library ?? throw new ArgumentNullException(nameof(library));
            Info = new FileServiceInfo(rootFolder);
        }

        public FileServiceInfo Info { get; }

        public IFileServicePath Path { get; } = new SharePointPath();

        public async Task<IReadOnlyList<IItemInfo>> GetItemInfosAsync(string folderPath)
        {
            var driveId = await _library.GetDriveIdAsync();
            var item = folderPath == "/" ? "root" : "root:" + folderPath + ":";
            var children = await _library.Domain.GetAsync("drives/" + Uri.EscapeDataString(driveId) + "/" + item + "/children");
            return children["value"]
                .Select(child => (IItemInfo)new ItemInfo((string)child["name"], Path.Combine(folderPath, (string)child["name"]),
                    child["folder"] != null))
                .ToList();
        }

        private class SharePointPath : IFileServicePath
        {
            public string Combine(string path1, string path2) => path1.TrimEnd('/') + "/" + path2.TrimStart('/');

            public string GetFolderName(string path)
            {
                if (string.IsNullOrEmpty(path) || path == "/")
                    return null;
                var index = path.TrimEnd('/').LastIndexOf('/');
                return index <= 0 ? "/" : path.Substring(0, index);
            }

            public string GetFileName(string path) => path?.TrimEnd('/').Split('/').Last();
        }
    }
}
