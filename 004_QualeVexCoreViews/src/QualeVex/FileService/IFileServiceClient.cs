using System.Collections.Generic;
using System.Threading.Tasks;

namespace QualeVex.FileService
{
    /// <summary>
    /// A folder tree in some storage (a local folder, a SharePoint document library), rooted at
    /// Info.RootFolder, with paths built by its own Path rules.
    /// </summary>
    public interface IFileServiceClient
    {
        FileServiceInfo Info { get; }

        IFileServicePath Path { get; }

        /// <summary>
        /// The folders and files directly inside a folder.
        /// </summary>
        Task<IReadOnlyList<IItemInfo>> GetItemInfosAsync(string folderPath);
    }

    public class FileServiceInfo
    {
        public FileServiceInfo(string rootFolder)
        {
            RootFolder = rootFolder;
        }

        public string RootFolder { get; }
    }

    /// <summary>
    /// Path rules of one storage.
    /// </summary>
    public interface IFileServicePath
    {
        string Combine(string path1, string path2);

        /// <summary>
        /// The folder that holds path, or null for a root.
        /// </summary>
        string GetFolderName(string path);

        string GetFileName(string path);
    }
}
