/*
 * Builds the context for PowerPoint report generation. Before the base constructor runs, the
 * caller's settings get an expression-functions namespace entry, and a fixed list of services is
 * enabled. The constructor then uses the given file store. Without one, it builds a store over the
 * path in the "dprtemplatesphysicalpath" setting that accepts pptx and pptm files. loadedTemplates
 * holds template bytes keyed by report path, so PowerPointReport reads each path from the store
 * once per context.
 */
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{	
	public class DynamicPowerPointReportsContext : QuaveFenContext
	{
		public const string PRESENTATION_DOCUMENT_MEDIA_TYPE="application/vnd.openxmlformats-officedocument.presentationml.presentation";
		public const string SOLUTION_SPECIFIC_CUSTOM_FUNCTIONS_NAMESPACE="SELVANO.SELVANOSuite.DynamicPowerPointReports.ExpressionEngineFunctions";		
		public const string DEFAULT_FILE_TEMPLATE_PARAMETER="report";
		public const string DPR_TEMPLATES_PHYSICAL_PATH_SETTING="dprtemplatesphysicalpath";
		public Dictionary<string,byte[]> loadedTemplates=new Dictionary<string, byte[]>();
		/// <summary>
		/// Both static helpers run inside the base initializer, so their results exist before the
		/// base constructor body executes.
		/// </summary>
		public DynamicPowerPointReportsContext(Dictionary<string,string> applicationSettings,FileStore fileStore=null) : base(appendApplicationSettings(applicationSettings), getEnabledContextServices())
		{	
			// get a custom file store from constructors only if there is a need to override the file store
			if(fileStore==null)
			{
				List<string> validExtensions=new List<string>();
				validExtensions.Add("pptx");
				validExtensions.Add("pptm");
				this.fileStore=new FileStore(getMandatoryApplicationSetting(DPR_TEMPLATES_PHYSICAL_PATH_SETTING,""),validExtensions, FileStoreMode.NoCache, true);			
			}
			else
			{
				this.fileStore=fileStore;
			}
		}
		static Dictionary<string,string> appendApplicationSettings(Dictionary<string,string> applicationSettings)
		{
			// Changes the caller's dictionary in place and overwrites any value already stored
			// under this key.
			applicationSettings["applicationexpressionfunctionsnamespace"]=SOLUTION_SPECIFIC_CUSTOM_FUNCTIONS_NAMESPACE;
			return applicationSettings;
		}
		static ContextService[] getEnabledContextServices()
		{
			return new List<ContextService>{ContextService.WebServices,ContextService.ExpressionEngine,ContextService.Logger,ContextService.FileStore}.ToArray();
		}
	}
}
