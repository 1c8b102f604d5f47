using System;
using System.Collections.Generic;
using System.IO;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

namespace SELVANO.SELVANOSuite.Tests
{
    public class FileStoreTests
    {
        [Fact]
        public void FindsFilesInSubfoldersFromDiskAndCache()
        {
            string root = Path.Combine(Path.GetTempPath(), "selvano-store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "views"));
            File.WriteAllText(Path.Combine(root, "views", "main.html"), "<p>main</p>");
            try
            {
                foreach (FileStoreMode mode in new[] { FileStoreMode.NoCache, FileStoreMode.Cache, FileStoreMode.OnlyCache })
                {
                    using (FileStore store = new FileStore(root, new List<string> { "html" }, mode, true))
                    {
                        Assert.True(store.existsFile("views/main"), mode.ToString());
                        Assert.Equal("<p>main</p>", store.getFileAsString("views/main"));
                        Assert.False(store.existsFile("views/other"), mode.ToString());
                    }
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
