using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;

namespace QualeVex.FileService.Local
{
    /// <summary>
    /// A folder on a local or network drive.
    /// </summary>
    public class LocalFileServiceClient : IFileServiceClient
    {
        private readonly IFileSystem _fileSystem;

        public LocalFileServiceClient(IFileSystem fileSystem, string rootFolder)
        {
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            Info = new FileServiceInfo(rootFolder);
            Path = new LocalPath(fileSystem.Path);
        }

        public FileServiceInfo Info { get; }

        public IFileServicePath Path { get; }

        /// <summary>
        /// Folders first, then files, each in ordinal name order.
        /// </summary>
        public Task<IReadOnlyList<IItemInfo>> GetItemInfosAsync(string folderPath)
        {
            var folders = _fileSystem.Directory.GetDirectories(folderPath)
                .OrderBy(p => p, StringComparer.Ordinal)
                .Select(p => new ItemInfo(_fileSystem.Path.GetFileName(p), p, true));
            var files = _fileSystem.Directory.GetFiles(folderPath)
                .OrderBy(p => p, StringComparer.Ordinal)
                .Select(p => new ItemInfo(_fileSystem.Path.GetFileName(p), p, false));
            return Task.FromResult<IReadOnlyList<IItemInfo>>(folders.Concat(files).ToList<IItemInfo>());
        }

        private class LocalPath : IFileServicePath
        {
            private readonly IPath _path;

            public LocalPath(IPath path)
            {
                _path = path;
            }

            public string Combine(string path1, string path2) => _path.Combine(path1, path2);

            public string GetFolderName(string path) => _path.GetDirectoryName(path);

            public string GetFileName(string path) => _path.GetFileName(path);
        }
    }
}
