using ZALSALIN.DocGen.Models;
using ZALSALIN.DocGen.Properties;
using ZALSALIN.DocGen.Utility;
using log4net;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace ZALSALIN.DocGen.ViewModels.SettingsViewModels
{
	/// <summary>
	/// Settings page for switching templates on or off. Both the JSON file on disk and the
	/// in-memory lists are updated.
	/// </summary>
	public class ActivateProjectTemplatesViewModel : ViewModelBase
	{
		#region Properties
		/// <summary>
		/// Sets the DataBindings to the parent
		/// </summary>
		/// <param name="parentVm">Parent's viewmodel</param>
		public ActivateProjectTemplatesViewModel (SettingsViewModel parentVm)
		{
			SettingsVm = parentVm;
		}

		/// <summary>
		/// Parent View Model
		/// </summary>
		public SettingsViewModel SettingsVm { get; set; }
		ILog log = LogManager.GetLogger(typeof(App));

		private TemplateModel _selectedTemplateSummary;
		public TemplateModel SelectedTemplateSummary {
			get => _selectedTemplateSummary;
			set => SetProperty(ref _selectedTemplateSummary, value, () => SelectedTemplateSummary);
		}

		private bool _showSelectedTemplateSample;
		public bool ShowSelectedTemplateSample {
			get => _showSelectedTemplateSample;
			set => SetProperty(ref _showSelectedTemplateSample, value, () => ShowSelectedTemplateSample);
		}

		#endregion

		#region Close Command

		RelayCommand _closeView;
		public ICommand CloseView {
			get {
				if (_closeView == null) {
					_closeView = new RelayCommand(param => Close(), param => true);
				}
				return _closeView;
			}
		}

		#endregion

		#region Custom Toggle CheckBox

		RelayCommand _toggleActive;
		public ICommand ToggleActive {
			get {
				if (_toggleActive == null) {
					_toggleActive = new RelayCommand (param => ActiveToggle (param), param => true);
				}
				return _toggleActive;
			}
		}
		/// <summary>
		/// Takes in the object of the document's name and passes into ActiveToggle to get the name then find the corresponding .json and saves it
		/// </summary>
		/// <param name="param">object of the listed document's name from the listview</param>
		private void ActiveToggle (object param)
		{
			log.Info ("[Activate Project Templates]: [Active Toggle]: Toggled a template from active to inactive or inactive to active");
			// Get the template name
			var templateName = (string) param;

			// Build json file path
            var saveLocation = Settings.Default.FileSaveLocation;
            // For name "Report" this gives "<save location>\TemplateJSON\Report.json". If no such
            // file exists, the toggle does nothing.
            string filePath = Path.Combine (saveLocation, "TemplateJSON\\", templateName + ".json");

			// Check the file for the document exists
			if (File.Exists(filePath)) {
				// Convert .json to template templateObj
				string templateJson = File.ReadAllText(filePath);
				var templateObj = JsonConvert.DeserializeObject<TemplateModel>(templateJson);

				if (templateObj != null) {
					// Check if the template is currently active, if not then set in to active and save
					if (!templateObj.IsActive) {
						templateObj.IsActive = true;
					}
					// Set template to inactive and save
					else {
						templateObj.IsActive = false;
					}

					// Matched by Type against the name. When no loaded template matches, only the
					// file changes.
					SelectedTemplateSummary = SettingsVm.MainVm.Templates.FirstOrDefault (p => p.Type == templateName);
					if (SelectedTemplateSummary != null) {
						SelectedTemplateSummary.IsActive = templateObj.IsActive;
						if (SelectedTemplateSummary.IsActive) {
							// ActiveTemplates follows the flag so screens listing active templates
							// update at once.
							SettingsVm.MainVm.ActiveTemplates.Add (SelectedTemplateSummary);
						}
						else {
							SettingsVm.MainVm.ActiveTemplates.Remove (SelectedTemplateSummary);
						}
					}

					log.Info ("[Activate Project Templates]: [Active Toggle]: " + templateName + " is active: " + templateObj.IsActive);
				}

				// Save changes
				string updatedJson = JsonConvert.SerializeObject(templateObj, Formatting.Indented);
				File.WriteAllText (filePath, updatedJson);
			}
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Alias for passing in select index number so it is more readable
		/// </summary>
		private void Close ()
        {
			SettingsVm.SetSelection ("0");
        }
        #endregion

    }
}
