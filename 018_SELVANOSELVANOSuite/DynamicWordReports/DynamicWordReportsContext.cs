using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicWordReports
{
	/// <summary>
	/// The context a Word report needs: the template file store, the per-context template cache and
	/// the enabled services.
	/// </summary>
	public class DynamicWordReportsContext : QuaveFenContext
	{
		public const string SOLUTION_SPECIFIC_CUSTOM_FUNCTIONS_NAMESPACE="SELVANO.SELVANOSuite.DynamicWordReports.ExpressionEngineFunctions";
		public const string DWR_TEMPLATES_PHYSICAL_PATH_SETTING="dwrtemplatesphysicalpath";
		/// <summary>
		/// Cache of template bytes keyed by report path or template id, filled on the first load.
		/// </summary>
		public Dictionary<string,byte[]> loadedTemplates=new Dictionary<string, byte[]>();

		public DynamicWordReportsContext(Dictionary<string,string> applicationSettings,FileStore fileStore=null) : base(appendApplicationSettings(applicationSettings), getEnabledContextServices())
		{
			// get a custom file store from constructors only if there is a need to override the file store
			if(fileStore==null)
			{
				List<string> validExtensions=new List<string>();
				validExtensions.Add("docx");
				validExtensions.Add("docm");
				this.fileStore=new FileStore(getMandatoryApplicationSetting(DWR_TEMPLATES_PHYSICAL_PATH_SETTING,""),validExtensions, FileStoreMode.NoCache, true);
			}
			else
			{
				this.fileStore=fileStore;
			}
		}
		static Dictionary<string,string> appendApplicationSettings(Dictionary<string,string> applicationSettings)
		{
			applicationSettings["applicationexpressionfunctionsnamespace"]=SOLUTION_SPECIFIC_CUSTOM_FUNCTIONS_NAMESPACE;
			return applicationSettings;
		}
		static ContextService[] getEnabledContextServices()
		{
			return new List<ContextService>{ContextService.WebServices,ContextService.ExpressionEngine,ContextService.Logger,ContextService.FileStore}.ToArray();
		}
	}
}
