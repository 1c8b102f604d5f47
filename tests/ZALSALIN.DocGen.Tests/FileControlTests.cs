using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZALSALIN.DocGen.Models;
using ZALSALIN.DocGen.Utility;
using ZALSALIN.DocGen.Utility.Enumerators;
using ZALSALIN.DocGen.ViewModels.SettingsViewModels;

/// <summary>
/// The data folder's file work: the package copies at start, package update and export, moving
/// the data folder, and the checks the dialogs and the editor rest on.
/// </summary>
public class FileControlTests : IDisposable
{
    private readonly string _data = Harness.NewDataFolder();

    public void Dispose()
    {
        foreach (string dir in new[] { _data, _data + "-moved" })
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }

    private string Data(params string[] parts) => Path.Combine(new[] { _data }.Concat(parts).ToArray());

    [Fact]
    public void StartCopiesKeepTheUsersFilesAndPackageUpdateReplacesThem()
    {
        FileControl.CopyAllFolders(true, null);
        Assert.True(File.Exists(Data("TemplateDoc", "Memo.docx")));
        Assert.True(File.Exists(Data("HelpPages", "HtmlPages", "Writing a memo.htm")));
        Assert.True(Directory.Exists(Data("Projects")) && Directory.Exists(Data("PublishedDocuments")));

        // A bookmark written to the help page list survives the copies of every start.
        File.WriteAllText(Data("HelpPages", "HelpPages.json"), "edited");
        File.Delete(Data("HelpPages", "HtmlPages", "Writing a memo.htm"));
        FileControl.CopyFolderContentsToDocuments(true, "HelpPages", "HelpPages");
        Assert.Equal("edited", File.ReadAllText(Data("HelpPages", "HelpPages.json")));
        Assert.True(File.Exists(Data("HelpPages", "HtmlPages", "Writing a memo.htm")));

        // Update package: the package folders are replaced; projects stay.
        File.WriteAllText(Data("TemplateJSON", "Old.json"), "{}");
        File.WriteAllText(Data("Projects", "p.json"), "{}");
        FileControl.RemovePackageFiles();
        FileControl.UpdatePackageFiles();
        Assert.False(File.Exists(Data("TemplateJSON", "Old.json")));
        Assert.NotEqual("edited", File.ReadAllText(Data("HelpPages", "HelpPages.json")));
        Assert.True(File.Exists(Data("Projects", "p.json")));
    }

    [Fact]
    public void ExportCopiesTheDataFolderPackageAndMoveTakesEverything()
    {
        FileControl.CopyAllFolders(true, null);
        File.WriteAllText(Data("TemplateJSON", "Mine.json"), "{}");
        File.WriteAllText(Data("Projects", "p.json"), "{}");

        FileControl.CopyFolderContentsToManagementUtility("TemplateJSON", Data("RDW-PackageExport", "TemplateJSON"));
        Assert.True(File.Exists(Data("RDW-PackageExport", "TemplateJSON", "Mine.json")));
        Assert.True(File.Exists(Data("RDW-PackageExport", "TemplateJSON", "Memo.json")));

        string old = _data;
        Harness.SetSaveLocation(_data + "-moved");
        FileControl.CopyAllFolders(false, old);
        Assert.True(File.Exists(Path.Combine(_data + "-moved", "Projects", "p.json")));
        Assert.True(File.Exists(Path.Combine(_data + "-moved", "HelpPages", "HtmlPages", "Writing a memo.htm")));
    }

    [Fact]
    public void SavingTheDataFolderOntoItselfLeavesItAsItIs()
    {
        FileControl.CopyAllFolders(true, null);
        var location = Harness.Make<SavedFilesLocationViewModel>();
        // Browsing to the data folder's parent names the data folder itself again.
        location.NewSaveLocation = _data;

        Harness.Call(location, "SaveFileLocationSettings");

        Assert.True(File.Exists(Data("TemplateDoc", "Memo.docx")));
    }

    [Theory]
    [InlineData("Quarterly report", true)]
    [InlineData("report: draft", false)]
    [InlineData("LPT1.txt", false)]
    [InlineData("trailing.", false)]
    [InlineData(" ", false)]
    public void WindowsFileNames(string name, bool valid)
    {
        Assert.Equal(valid, FileControl.IsValidWindowsFileName(name));
    }

    [Fact]
    public void FileHeldByAnotherWriterIsOpen()
    {
        Directory.CreateDirectory(_data);
        string path = Data("doc.docx");
        Assert.False(FileControl.FileIsOpen(path));
        using (new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            Assert.True(FileControl.FileIsOpen(path));
        Assert.False(FileControl.FileIsOpen(path));
    }

    private static ProjectControl Choice(string chosen, bool global, params string[] levels)
    {
        var control = new ProjectControl { ControlType = ControlType.DropDown, IsGlobal = global, Options = levels.Select(p => new ProjectControlOption { Key = p, Value = p }).ToList() };
        control.UserInputOption = chosen == null ? null : control.Options.Single(p => p.Key == chosen);
        return control;
    }

    private static Project With(params ProjectControl[] controls) => new Project
    {
        WizardTemplate = new ProjectTemplateModel { Sections = new List<ProjectSection> { new ProjectSection { SubSections = new List<ProjectSubSection> { new ProjectSubSection { Controls = controls.ToList() } } } } }
    };

    [Fact]
    public void ClassificationAboveTheOverallOneIsFlagged()
    {
        string[] levels = { "Low", "Medium", "High" };
        Assert.True(FileControl.ClassificationValidation(With(Choice("Medium", true, levels), Choice("High", false, levels))));
        Assert.False(FileControl.ClassificationValidation(With(Choice("Medium", true, levels), Choice("Low", false, levels), Choice("Medium", false, levels))));
        // Other choices and an unset overall classification flag nothing.
        Assert.False(FileControl.ClassificationValidation(With(Choice("Low", true, levels), Choice("B", false, "A", "B"))));
        Assert.False(FileControl.ClassificationValidation(With(Choice(null, true, levels), Choice("High", false, levels))));
    }
}
