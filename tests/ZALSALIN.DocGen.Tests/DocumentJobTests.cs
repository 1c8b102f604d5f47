using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Newtonsoft.Json;
using Xunit;
using ZALSALIN.DocGen.Models;
using ZALSALIN.DocGen.Utility;
using ZALSALIN.DocGen.ViewModels;

/// <summary>
/// The document jobs, from the data folder the program makes at its first start through the view
/// models' own methods: load the templates, make a project from the sample Memo template, fill it,
/// save and load it again, and publish it (merge into the Word template, PDF preview).
/// </summary>
public class DocumentJobTests : IDisposable
{
    private readonly string _data = Harness.NewDataFolder();
    private readonly MainWindowViewModel _main = Harness.Make<MainWindowViewModel>();
    private readonly CreateViewModel _create = Harness.Make<CreateViewModel>();

    public DocumentJobTests()
    {
        FileControl.CopyAllFolders(true, null);
        _main.HelpDocumentList = new ObservableCollection<HelpDocument>();
        _main.LoadTemplates();
        _create.MainVm = _main;
    }

    public void Dispose() => Directory.Delete(_data, true);

    private Project NewMemo(string name)
    {
        var project = (Project)Harness.Call(_create, "newProjectTemplate", _main.ActiveTemplates.Single().TemplateID.ToString());
        project.ProjectName = name;
        project.ID = Guid.NewGuid();
        project.FileName = RemoveWhiteSpace.RemoveWhiteSpaceWithRegex(name) + "_" + project.ID + ".json";
        return project;
    }

    private static ProjectControl Control(Project project, string title) =>
        project.WizardTemplate.Sections.SelectMany(p => p.SubSections).SelectMany(p => p.Controls).Single(p => p.Title == title);

    [Fact]
    public void FilledProjectIsPublishedAsWordAndPdf()
    {
        Project project = NewMemo("Budget memo");
        Control(project, "To").UserInput = "Col. Reed, J8";
        Control(project, "Subject").UserInput = "FY27 budget";
        Control(project, "Date").UserInputDate = new DateTime(2026, 3, 2);
        var priority = Control(project, "Priority");
        priority.UserInputOption = priority.Options.Single(p => p.Value == "Immediate");
        Control(project, "Action").Options.Single(p => p.Value == "For action").IsChecked = true;
        Control(project, "Copies").Options.Where(p => p.Value != "Staff").ToList().ForEach(p => p.IsChecked = true);
        Control(project, "Body").UserInputRichText = "First line of the body.\nSecond line.";
        Harness.Set(_create, "_selectedSavedProject", project);

        Harness.Call(_create, "Preview_Final");

        string published = Path.Combine(_data, "PublishedDocuments", "Memo-Budgetmemo");
        using (var doc = WordprocessingDocument.Open(published + ".docx", false))
        {
            var body = doc.MainDocumentPart.Document.Body;
            var lines = body.Elements<Paragraph>().Select(p => p.InnerText).ToList();
            Assert.Contains("TO: Col. Reed, J8", lines);
            Assert.Contains("DATE: March 02, 2026", lines);
            Assert.Contains("PRIORITY: Immediate", lines);
            Assert.Contains("SUBJECT: FY27 budget", lines);
            Assert.Contains("ACTION: For action", lines);
            Assert.Contains("COPIES: File Archive ", lines);
            // The empty image token is taken out, the rich text goes in as a merged document.
            Assert.DoesNotContain(lines, p => p.Contains("[") || p.Contains("{Remove}"));
            Assert.Single(body.Elements<AltChunk>());
        }
        Assert.Single(_create.PdfDocument.Pages);
        string pdf = File.ReadAllText(published + ".pdf");
        Assert.Contains("(SUBJECT: FY27 budget)", pdf);
        Assert.Contains("(Second line.)", pdf);
    }

    [Fact]
    public void DraftPreviewKeepsTheTokensOfEmptyFields()
    {
        Project project = NewMemo("Draft");
        Control(project, "Subject").UserInput = "Draft subject";
        Harness.Set(_create, "_selectedSavedProject", project);

        Harness.Call(_create, "Refresh_Preview");

        using (var doc = WordprocessingDocument.Open(Path.Combine(_data, "PublishedDocuments", "Memo-Draft.docx"), false))
        {
            var lines = doc.MainDocumentPart.Document.Body.Elements<Paragraph>().Select(p => p.InnerText).ToList();
            Assert.Contains("SUBJECT: Draft subject", lines);
            Assert.Contains("TO: [To]", lines);
            Assert.Contains("[Body]", lines);
        }
    }

    [Fact]
    public void SavedProjectFollowsItsChangedTemplateOnLoad()
    {
        Project project = NewMemo("Sync");
        Control(project, "To").UserInput = "Ops";
        Control(project, "Priority").UserInputOption = Control(project, "Priority").Options[0];
        FileControl.SaveProject(project);

        // The template loses Priority and gains From.
        TemplateModel template = _main.Templates.Single();
        var controls = template.Sections[0].SubSections[0].Controls;
        controls.RemoveAll(p => p.Title == "Priority");
        controls.Add(new ZALSALIN.DocGen.Models.Control { ControlID = Guid.NewGuid(), SortOrder = 9, Title = "From", ReplaceToken = "[From]", ControlType = ZALSALIN.DocGen.Utility.Enumerators.ControlType.TextBox });
        FileControl.SaveTemplate(template);
        _main.LoadTemplates();
        _main.LoadProjects();

        Project loaded = _main.Projects.Single();
        Assert.Equal("Sync", loaded.ProjectName);
        Assert.Equal("Memo", loaded.WizardTemplate.Type);
        Assert.Equal("Ops", Control(loaded, "To").UserInput);
        Assert.Equal("[From]", Control(loaded, "From").ReplaceToken);
        Assert.DoesNotContain(loaded.WizardTemplate.Sections.SelectMany(p => p.SubSections).SelectMany(p => p.Controls), p => p.Title == "Priority");
        Assert.Equal(loaded.ID, JsonConvert.DeserializeObject<Project>(File.ReadAllText(Path.Combine(_data, "Projects", project.FileName))).ID);
    }

    [Fact]
    public void AcronymsDialogListsTheProjectsAcronymsOnce()
    {
        Project project = NewMemo("Acronyms");
        Control(project, "To").UserInput = "The USAF and DoD staff";
        Control(project, "Subject").UserInput = "DoD budget for NATO";
        Control(project, "Body").UserInputRichText = "NATO review";

        _main.OpenDialog(ZALSALIN.DocGen.Utility.Enumerators.DialogWindowType.ViewAcronyms, project);

        Assert.Equal("DoD\nNATO\nUSAF", _main.Acronyms);
    }

    [Fact]
    public void OutlineReportListsEverySubsectionInOneBody()
    {
        // The report is written to My Documents, here the test's data folder.
        string home = Environment.GetEnvironmentVariable("HOME");
        Environment.SetEnvironmentVariable("HOME", _data);
        try
        {
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify);
            Directory.CreateDirectory(docs);
            // The report ends with its message box, which the harness turns into an exception.
            Assert.Equal("Reports Generated", Assert.Throws<InvalidOperationException>(() => Harness.Call(_main, "GenReports")).Message);

            using (var doc = WordprocessingDocument.Open(Path.Combine(docs, "EVNELIA-ApplicationFiles-Memo.docx"), false))
            {
                Body body = Assert.Single(doc.MainDocumentPart.Document.Elements<Body>());
                Assert.Equal(new[] { "1.0 - Heading - Addressing", "2.0 - Body - (Optional) - Content" }, body.Elements<Paragraph>().Select(p => p.InnerText));
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", home);
        }
    }
}
