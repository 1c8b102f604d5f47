namespace QualeVex.FileService
{
    public interface IItemInfo
    {
        string Name { get; }

        string Path { get; }

        bool IsFolder { get; }
    }

    public class ItemInfo : IItemInfo
    {
        public ItemInfo(string name, string path, bool isFolder)
        {
            Name = name;
            Path = path;
            IsFolder = isFolder;
        }

        public string Name { get; }

        public string Path { get; }

        public bool IsFolder { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// A folder taken as a whole, with the client of the storage it lives in.
    /// </summary>
    public class RootItemInfo : ItemInfo
    {
        public RootItemInfo(string name, string path, IFileServiceClient fileServiceClient)
            : base(name, path, true)
        {
            FileServiceClient = fileServiceClient;
        }

        public IFileServiceClient FileServiceClient { get; }
    }
}
