using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using QualeVex.Core.Views.ContainerDialog;
using QualeVex.FileService;
using QualeVex.FileService.Local;
using Xunit;

namespace QualeVex.Core.Views.Tests
{
    public class LocalFileServiceClientTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "qv004-" + Guid.NewGuid().ToString("N"), "Alpha");

        public LocalFileServiceClientTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, ".git"));
            Directory.CreateDirectory(Path.Combine(_root, "Annexes"));
            File.WriteAllText(Path.Combine(_root, "Report.pdf"), "r");
            File.WriteAllText(Path.Combine(_root, "_draft.docx"), "d");
            File.WriteAllText(Path.Combine(_root, "Annexes", "A.docx"), "a");
        }

        public void Dispose() => Directory.Delete(Path.GetDirectoryName(_root), true);

        [Fact]
        public void ListsFoldersThenFilesAndTheDefaultPredicateDropsHiddenOnes()
        {
            var client = new LocalFileServiceClient(new FileSystem(), _root);

            var items = client.GetItemInfosAsync(client.Info.RootFolder).Result;

            Assert.Equal(new[] { ".git", "Annexes", "Report.pdf", "_draft.docx" }, items.Select(i => i.Name));
            Assert.Equal(new[] { true, true, false, false }, items.Select(i => i.IsFolder));
            Assert.Equal(Path.Combine(_root, "Annexes"), items[1].Path);
            var settings = new ContainerDialogSettings();
            Assert.Equal(new[] { "Annexes", "Report.pdf" }, items.Where(settings.FilePredicate).Select(i => i.Name));
            Assert.Equal(new[] { "A.docx" }, client.GetItemInfosAsync(items[1].Path).Result.Select(i => i.Name));
        }

        [Fact]
        public void PathsFollowTheLocalRules()
        {
            var client = new LocalFileServiceClient(new FileSystem(), _root);

            var parent = client.Path.GetFolderName(client.Info.RootFolder);
            Assert.Equal(Path.GetDirectoryName(_root), parent);
            Assert.Equal("Alpha", client.Path.GetFileName(_root));
            Assert.Equal(Path.Combine(_root, "META-INF"), client.Path.Combine(_root, "META-INF"));
        }

        [Fact]
        public void ExcludedFirstCharactersAndEmptyNamesAreDropped()
        {
            Assert.True(ContainerDialogSettings.DoesNotStartWithExcludedFirstChar(new ItemInfo("Report.pdf", "/x", false)));
            Assert.False(ContainerDialogSettings.DoesNotStartWithExcludedFirstChar(new ItemInfo("~temp.doc", "/x", false)));
            Assert.False(ContainerDialogSettings.DoesNotStartWithExcludedFirstChar(new ItemInfo("", "/x", false)));
        }
    }
}
