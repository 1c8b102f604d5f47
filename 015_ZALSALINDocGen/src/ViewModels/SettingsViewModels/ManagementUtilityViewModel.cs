/*
 * Backs the package-management settings page, where the program's help pages, template documents,
 * template JSON and additional resources can be refreshed, imported from a chosen folder, or
 * exported. Update and import both snapshot which help pages are bookmarked and which templates
 * are active, replace the files on disk, and reload the main view model. They then copy those
 * flags onto the reloaded objects and write them back out. The import name and time are kept in
 * application settings and mirrored into bindable properties. IsBusy is raised around each command
 * for the view.
 */
using ZALSALIN.DocGen.Models;
using ZALSALIN.DocGen.Properties;
using ZALSALIN.DocGen.Utility;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ZALSALIN.DocGen.ViewModels.SettingsViewModels
{
    public class ManagementUtilityViewModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// Sets the DataBindings to the parent
        /// </summary>
        /// <param name="parentVm">Parent's viewmodel</param>
        public ManagementUtilityViewModel (SettingsViewModel parentVm)
        {
            SettingsVm = parentVm;

            // Loads the stored import name and date as soon as the page is created.
            GetManagementUtility ();
        }

        public void GetManagementUtility ()
        {
            ImportedFiledName = Settings.Default.ImportedFileName;
            LastImported = Settings.Default.LastImported;

            // Both property setters above force SaveRequired to true, so it has to be cleared
            // after them; otherwise freshly loaded values would look like unsaved edits.
            SaveRequired = false;
        }

        /// <summary>
        /// Parent View Model
        /// </summary>
        public SettingsViewModel SettingsVm { get; set; }

        ILog log = LogManager.GetLogger (typeof (App));

        private bool _saveRequired;
        public bool SaveRequired {
            get => _saveRequired;
            set => SetProperty (ref _saveRequired, value, () => SaveRequired);
        }

        private string _importedFileName;
        /// <summary>
        /// Any assignment marks the page as needing a save, including values loaded from settings.
        /// </summary>
        public string ImportedFiledName {
            get => _importedFileName;
            set {
                SetProperty (ref _importedFileName, value, () => ImportedFiledName);
                SaveRequired = true;
            }
        }

        private string _lastImported;
        public string LastImported {
            get => _lastImported;
            set {
                SetProperty (ref _lastImported, value, () => LastImported);
                SaveRequired = true;
            }
        }

        private bool _isBusy;
        public bool IsBusy {
            get => _isBusy;
            set => SetProperty (ref _isBusy, value, () => IsBusy);
        }
        #endregion

        #region Close View Command
        RelayCommand _closeView;
        public ICommand CloseView {
            get {
                if (_closeView == null) {
                    _closeView = new RelayCommand(param => Close(), param => true);
                }
                return _closeView;
            }
        }

        /// <summary>
        /// Alias for passing in select index number so it is more readable and if need be easier to change
        /// </summary>
        private void Close ()
        {
            SettingsVm.SetSelection ("0");
        }
        #endregion

        #region Update Package Command
        AsyncCommand _updatePackage;
        public ICommand UpdatePackage {
            get {
                if (_updatePackage == null) {
                    // Update_Package runs on a thread-pool thread through Task.Run, and IsBusy is
                    // cleared once it completes.
                    _updatePackage = new AsyncCommand(async () => { IsBusy = true; await Task.Run(() => Update_Package()); IsBusy = false; });
                }
                return _updatePackage;
            }
        }

        /// <summary>
        /// The snapshots must be taken before RemovePackageFiles and the reloads, since the reloads
        /// rebuild HelpDocumentList and Templates from disk.
        /// </summary>
        private async Task Update_Package ()
        {
            log.Info ("[ManagementUtility]: [Update Package]: Start updating documents with new package.");

            // Only bookmarked pages are captured, so only those pages later get IsBookmarked and
            // IsTrashed carried over; all other pages keep what the reload gives them.
            List<HelpDocument> SavedHelpDocList = SettingsVm.MainVm.HelpDocumentList.Where (p => p.IsBookmarked == true).ToList(); // get what pages are currently bookmarked
            List<TemplateModel> SavedActiveTemplates = SettingsVm.MainVm.ActiveTemplates.ToList(); // get what templates are currently active
            // The steps run in order: remove the old package files, write the updated ones, then
            // reload templates and help documents from the new files.
            FileControl.RemovePackageFiles();
			FileControl.UpdatePackageFiles();
            SettingsVm.MainVm.LoadTemplates();
            SettingsVm.MainVm.LoadHelpDocuments ();

            HelpDocumentList helpDocList = new HelpDocumentList
            {
                HelpDocuments = SettingsVm.MainVm.HelpDocumentList.ToList()
            };
            foreach (HelpDocument HelpPage in helpDocList.HelpDocuments)
            {
                // Pages are matched by DocName. SingleOrDefault throws if two saved pages share a
                // name, and returns null for pages that are new in the package, which then keep
                // their loaded flags.
                HelpDocument oldHP = SavedHelpDocList.SingleOrDefault(p => p.DocName == HelpPage.DocName);// get the saved helpdoc
                if (oldHP != null)
                {
                    HelpPage.IsBookmarked = oldHP.IsBookmarked;
                    HelpPage.IsTrashed = oldHP.IsTrashed;
                }
            }
            // Save helppages list
            string helpDocJson = JsonConvert.SerializeObject(new HelpDocumentList { HelpDocuments = SettingsVm.MainVm.HelpDocumentList.ToList() }, Formatting.Indented);
            // The merged list is written over HelpPages.json under the configured save folder, so
            // the restored flags persist.
            string helpPagesJsonPath = System.IO.Path.Combine(Settings.Default.FileSaveLocation, "HelpPages", "HelpPages.json");
            File.WriteAllText(helpPagesJsonPath, helpDocJson);
            // Save templates

            foreach (TemplateModel template in SettingsVm.MainVm.Templates)
            {
                // Templates are matched by TemplateID against the earlier active list. Each
                // template is saved whether or not it matched, so unmatched ones are written with
                // whatever IsActive the reload gave them.
                TemplateModel activeTemplateModel = SavedActiveTemplates.SingleOrDefault(p => p.TemplateID == template.TemplateID);
                if (activeTemplateModel != null)
                {
                    template.IsActive = activeTemplateModel.IsActive;
                }
                FileControl.SaveTemplate(template);
            }
            // Projects and trash are reloaded last, after the help-page and template files have
            // been rewritten.
            SettingsVm.MainVm.LoadProjects();
            SettingsVm.MainVm.LoadTrash();
            IsBusy = false;
            SettingsVm.MainVm.PopupErrorMessage = "Files updated successfully.";
            log.Info ("[ManagementUtility]: [Update Package]: Finished updating documents with new package.");

        }
        #endregion

        #region Import Package command
        AsyncCommand _importPackage;
        public ICommand ImportPackage {
            get {
                if (_importPackage == null) {
                    // Unlike update and export, this is not wrapped in Task.Run, so the folder
                    // dialog opens from the calling thread.
                    _importPackage = new AsyncCommand(async () => { IsBusy = true; await Import_Package(); IsBusy = false; });
                }
                return _importPackage;
            }
        }

        private async Task Import_Package ()
        {
            IsBusy = true;
            log.Info ("[ManagementUtility]: [Import Package]: Import documents from new package.");
            // The dialog starts at the C: drive root; cancelling skips the whole copy-and-merge
            // block.
            OpenFolderDialog folderDlg = new ()
            {
                InitialDirectory = "C:\\",
                Title = "Choose Package to Import",
            };
            if (folderDlg.ShowDialog() == true )
            {
				// The same snapshot as in Update_Package is taken here, before any files are
				// removed.
				List<HelpDocument> SavedHelpDocList = SettingsVm.MainVm.HelpDocumentList.Where(p => p.IsBookmarked == true).ToList(); // get what pages are currently bookmarked
				List<TemplateModel> SavedActiveTemplates = SettingsVm.MainVm.ActiveTemplates.ToList(); // get what templates are currently active
				HelpDocumentList helpDocList = new HelpDocumentList
				{
					HelpDocuments = SettingsVm.MainVm.HelpDocumentList.ToList() // Save a list of help documents                
				};

				// The current package files are removed first. Then each of the four subfolders is
				// copied from the chosen folder into the matching folder under FileSaveLocation.
				FileControl.RemovePackageFiles();
				FileControl.CopyFolderContentsToManagementUtility(System.IO.Path.Combine(folderDlg.FolderName, "HelpPages"), System.IO.Path.Combine(Settings.Default.FileSaveLocation, "HelpPages"));
				FileControl.CopyFolderContentsToManagementUtility(System.IO.Path.Combine(folderDlg.FolderName, "TemplateDoc"), System.IO.Path.Combine(Settings.Default.FileSaveLocation, "TemplateDoc"));
				FileControl.CopyFolderContentsToManagementUtility(System.IO.Path.Combine(folderDlg.FolderName, "TemplateJSON"), System.IO.Path.Combine(Settings.Default.FileSaveLocation, "TemplateJSON"));
				FileControl.CopyFolderContentsToManagementUtility(System.IO.Path.Combine(folderDlg.FolderName, "AdditionalResources"), System.IO.Path.Combine(Settings.Default.FileSaveLocation, "AdditionalResources"));

				// The import time and folder name are stored and saved to settings before being
				// copied into the bound properties. Those setters set SaveRequired to true again.
				Settings.Default.LastImported = DateTime.Now.ToString();
				Settings.Default.ImportedFileName = folderDlg.SafeFolderName;
				Settings.Default.Save();
				LastImported = Settings.Default.LastImported;
				ImportedFiledName = Settings.Default.ImportedFileName;
				// The reloads must follow the copies so that the merge loops below work on the
				// imported content.
				SettingsVm.MainVm.LoadTemplates();
				SettingsVm.MainVm.LoadHelpDocuments();

				foreach (HelpDocument HelpPage in SettingsVm.MainVm.HelpDocumentList)
				{
					HelpDocument oldHP = SavedHelpDocList.SingleOrDefault(p => p.DocName == HelpPage.DocName);// get the saved helpdoc
					if (oldHP != null)
					{
						HelpPage.IsBookmarked = oldHP.IsBookmarked;
						HelpPage.IsTrashed = oldHP.IsTrashed;
					}
				}
				// Save helppages list
				string helpDocJson = JsonConvert.SerializeObject(new HelpDocumentList { HelpDocuments = SettingsVm.MainVm.HelpDocumentList.ToList() }, Formatting.Indented);
				string helpPagesJsonPath = System.IO.Path.Combine(Settings.Default.FileSaveLocation, "HelpPages", "HelpPages.json");
				File.WriteAllText(helpPagesJsonPath, helpDocJson);

				foreach (TemplateModel template in SettingsVm.MainVm.Templates)
				{
					TemplateModel activeTemplateModel = SavedActiveTemplates.SingleOrDefault(p => p.TemplateID == template.TemplateID);
					if (activeTemplateModel != null)
					{
						template.IsActive = activeTemplateModel.IsActive;
					}
					FileControl.SaveTemplate(template);
				}
         

			}
			// Projects and trash are reloaded, and the message set, whether or not a folder was
			// chosen in the dialog.
			SettingsVm.MainVm.LoadProjects();
			SettingsVm.MainVm.LoadTrash();
			IsBusy = false;
			SettingsVm.MainVm.PopupErrorMessage = "Files imported successfully.";
			log.Info ("[ManagementUtility]: [Import Package]: Finished importing documents from new package.");
        }
        #endregion

        #region Export Package Command
        AsyncCommand _exportPackage;
        public ICommand ExportPackage {
            get {
                if (_exportPackage == null) {
                    // Export_Package runs on a thread-pool thread through Task.Run, and IsBusy is
                    // cleared once it completes.
                    _exportPackage = new AsyncCommand(async () => { IsBusy = true; await Task.Run(() => Export_Package()); IsBusy = false; });
                }
                return _exportPackage;
            }
        }

        private async Task Export_Package ()
        {
            log.Info ("[ManagementUtility]: [Export Package]: Export package from current documents.");

            IsBusy = true;
			// The export is always written to the RDW-PackageExport folder under FileSaveLocation.
			var packagePath = System.IO.Path.Combine(Settings.Default.FileSaveLocation, "RDW-PackageExport");
			// Check if package folder exists
			if (System.IO.Directory.Exists(packagePath))
			{
				// Clean up package, delete all files and folders
				DirectoryInfo di = new DirectoryInfo(packagePath);

				// Any earlier export is removed completely: files, then subfolders recursively,
				// then the folder itself. It is then recreated empty, so the export never mixes
				// with older content.
				foreach (var file in di.GetFiles()) file.Delete();
				foreach (var folder in di.GetDirectories()) folder.Delete(true);
				System.IO.Directory.Delete(packagePath);
			}

			// create package
			System.IO.Directory.CreateDirectory(packagePath);

			// The source folders are given as relative names, so they resolve against the
			// process's current directory and not against FileSaveLocation.
			FileControl.CopyFolderContentsToManagementUtility("HelpPages", System.IO.Path.Combine(Settings.Default.FileSaveLocation, "RDW-PackageExport/HelpPages"));
			FileControl.CopyFolderContentsToManagementUtility("TemplateDoc", System.IO.Path.Combine(Settings.Default.FileSaveLocation, "RDW-PackageExport/TemplateDoc"));
			FileControl.CopyFolderContentsToManagementUtility("TemplateJSON", System.IO.Path.Combine(Settings.Default.FileSaveLocation, "RDW-PackageExport/TemplateJSON"));
			FileControl.CopyFolderContentsToManagementUtility("AdditionalResources", System.IO.Path.Combine(Settings.Default.FileSaveLocation, "RDW-PackageExport/AdditionalResources"));

			IsBusy = false;
			SettingsVm.MainVm.PopupErrorMessage = "Exported files successfully";
			log.Info ("[ManagementUtility]: [Export Package]: Finished exporting package from current documents.");
        }
        #endregion

    }
}
