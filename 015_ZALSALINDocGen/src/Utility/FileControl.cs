using log4net;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using ZALSALIN.DocGen.Models;
using Settings = ZALSALIN.DocGen.Properties.Settings;

namespace ZALSALIN.DocGen.Utility
{
    /// <summary>
    /// File work of the data folder (Settings.FileSaveLocation): copying the package folders that
    /// ship beside the program, saving templates, projects and help page lists, and file checks.
    /// </summary>
    public static class FileControl
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(FileControl));

        /// <summary>The folders a package holds, shipped beside the program.</summary>
        private static readonly string[] PackageFolders = { "HelpPages", "TemplateDoc", "TemplateJSON", "AdditionalResources" };

        /// <summary>The folders the program writes to.</summary>
        private static readonly string[] WorkFolders = { "Projects", "PublishedDocuments", "Temp" };

        private static string AppFolder => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// The repository copy of the data files, three folders above the working directory, that
        /// debug mode also writes (the same place ToolsViewModel uses).
        /// </summary>
        private static string RepoFolder =>
            Path.GetFullPath(Path.Combine(Directory.GetParent(Directory.GetCurrentDirectory()).Parent.ToString(), ".."));

        #region Copying

        /// <summary>
        /// For a new data folder (newLocation true), makes its folders and copies the package into
        /// it. Otherwise copies everything under existingLocation to the data folder the setting
        /// now names.
        /// </summary>
        public static void CopyAllFolders(bool newLocation, string existingLocation)
        {
            string target = Settings.Default.FileSaveLocation;
            Directory.CreateDirectory(target);
            if (newLocation)
            {
                foreach (string folder in PackageFolders)
                    CopyFolder(Path.Combine(AppFolder, folder), Path.Combine(target, folder), false);
            }
            else
            {
                CopyFolder(existingLocation, target, true);
            }
            foreach (string folder in PackageFolders.Concat(WorkFolders))
                Directory.CreateDirectory(Path.Combine(target, folder));
            log.Info("[FileControl]: [Copy All Folders]: Data folder ready at " + target);
        }

        /// <summary>
        /// Copies the package folder source beside the program to destination in the data folder,
        /// adding only files the data folder lacks, so the user's edits stay. Subfolders are
        /// copied when copySubFolders is set.
        /// </summary>
        public static void CopyFolderContentsToDocuments(bool copySubFolders, string source, string destination)
        {
            string from = Path.Combine(AppFolder, source);
            string to = Path.Combine(Settings.Default.FileSaveLocation, destination);
            if (!Directory.Exists(from))
                return;
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                string target = Path.Combine(to, Path.GetFileName(file));
                if (!File.Exists(target))
                    File.Copy(file, target);
            }
            if (copySubFolders)
            {
                foreach (string dir in Directory.GetDirectories(from))
                    CopyFolderContentsToDocuments(true, Path.Combine(source, Path.GetFileName(dir)), Path.Combine(destination, Path.GetFileName(dir)));
            }
        }

        /// <summary>
        /// Copies a package folder with its subfolders, replacing files of the same name. A
        /// relative source is taken from the data folder.
        /// </summary>
        public static void CopyFolderContentsToManagementUtility(string source, string destination)
        {
            string from = Path.Combine(Settings.Default.FileSaveLocation, source);
            if (Directory.Exists(from))
                CopyFolder(from, destination, true);
        }

        /// <summary>
        /// Deletes the package folders of the data folder; projects and published documents stay.
        /// </summary>
        public static void RemovePackageFiles()
        {
            foreach (string folder in PackageFolders)
            {
                string path = Path.Combine(Settings.Default.FileSaveLocation, folder);
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Copies the package beside the program into the data folder, replacing what is there.
        /// </summary>
        public static void UpdatePackageFiles()
        {
            foreach (string folder in PackageFolders)
                CopyFolder(Path.Combine(AppFolder, folder), Path.Combine(Settings.Default.FileSaveLocation, folder), true);
        }

        private static void CopyFolder(string from, string to, bool overwrite)
        {
            if (!Directory.Exists(from))
                return;
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                string target = Path.Combine(to, Path.GetFileName(file));
                if (overwrite || !File.Exists(target))
                    File.Copy(file, target, true);
            }
            foreach (string dir in Directory.GetDirectories(from))
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)), overwrite);
        }

        #endregion

        #region Saving

        /// <summary>Writes the template to TemplateJSON/&lt;Type&gt;.json in the data folder.</summary>
        public static void SaveTemplate(TemplateModel template)
        {
            WriteJson(Path.Combine(Settings.Default.FileSaveLocation, "TemplateJSON", template.Type + ".json"), template);
        }

        /// <summary>Writes the template to TemplateJSON/&lt;Type&gt;.json in the repository copy.</summary>
        public static void SaveTemplateRepo(TemplateModel template)
        {
            WriteJson(Path.Combine(RepoFolder, "TemplateJSON", template.Type + ".json"), template);
        }

        /// <summary>Writes the project to Projects/&lt;FileName&gt; and stamps its modified date.</summary>
        public static void SaveProject(Project project)
        {
            project.ModifiedDate = DateTime.Now;
            WriteJson(Path.Combine(Settings.Default.FileSaveLocation, "Projects", project.FileName), project);
        }

        /// <summary>
        /// Saves the project after an edit of the named subsection, whose changes are then saved.
        /// </summary>
        public static void SaveProject(Project project, string subSectionTitle)
        {
            foreach (var subSection in project.WizardTemplate.Sections.SelectMany(p => p.SubSections).Where(p => p.Title == subSectionTitle))
                subSection.SubSectionRequiresSave = false;
            SaveProject(project);
        }

        public static void SaveHelpPageList(HelpDocumentList helpDocumentList)
        {
            WriteJson(Path.Combine(Settings.Default.FileSaveLocation, "HelpPages", "HelpPages.json"), helpDocumentList);
        }

        public static void SaveHelpPageRepoList(HelpDocumentList helpDocumentList)
        {
            WriteJson(Path.Combine(RepoFolder, "HelpPages", "HelpPages.json"), helpDocumentList);
        }

        private static void WriteJson(string path, object value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        #endregion

        #region Checks

        private static readonly char[] InvalidWindowsChars = "<>:\"/\\|?*".ToCharArray();

        private static readonly string[] ReservedWindowsNames =
            { "CON", "PRN", "AUX", "NUL", "COM1", "COM2", "COM3", "COM4", "COM5", "COM6", "COM7", "COM8", "COM9",
              "LPT1", "LPT2", "LPT3", "LPT4", "LPT5", "LPT6", "LPT7", "LPT8", "LPT9" };

        /// <summary>
        /// True when name can be a file name on Windows: not empty, no reserved device name, no
        /// character Windows forbids, and no trailing dot or space.
        /// </summary>
        public static bool IsValidWindowsFileName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return false;
            if (name.IndexOfAny(InvalidWindowsChars) >= 0 || name.Any(c => c < 32))
                return false;
            if (name.EndsWith(".") || name.EndsWith(" "))
                return false;
            string stem = name.Split('.')[0].Trim();
            return !ReservedWindowsNames.Contains(stem.ToUpperInvariant());
        }

        /// <summary>
        /// True when the file exists and another program holds it, so it can't be opened alone.
        /// </summary>
        public static bool FileIsOpen(string path)
        {
            if (!File.Exists(path))
                return false;
            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        /// <summary>
        /// True when a classification selected in the project is higher than the document's overall
        /// classification. The overall classification is the option chosen in the first global
        /// control; a classification selected elsewhere is an option chosen in another control
        /// with the same options; higher means later in the global control's option list. No other
        /// rule is known.
        /// </summary>
        public static bool ClassificationValidation(Project project)
        {
            var controls = project.WizardTemplate.Sections.SelectMany(p => p.SubSections).SelectMany(p => p.Controls ?? new System.Collections.Generic.List<ProjectControl>()).ToList();
            var overall = controls.FirstOrDefault(p => p.IsGlobal);
            if (overall?.Options == null || overall.UserInputOption == null)
                return false;
            var keys = overall.Options.Select(p => p.Key).ToList();
            int overallRank = keys.IndexOf(overall.UserInputOption.Key);
            return controls.Where(p => p != overall && p.UserInputOption != null && p.Options != null
                                       && p.Options.Select(o => o.Key).SequenceEqual(keys))
                           .Any(p => keys.IndexOf(p.UserInputOption.Key) > overallRank);
        }

        #endregion
    }
}
