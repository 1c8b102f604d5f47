using System;
using System.Linq;

namespace SELVANO.SELVANOSuite.DynamicWebViews {
	/// <summary>
	/// TemplateSettings class handles dwv:templateSettings tag.
	/// This tag is used to set date time format and content type 
	/// for this DWV document.
	/// </summary>
	public class TemplateSettings : TagBase {

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="template"></param>
		public TemplateSettings(TemplateFile template)
			: base(template) {
			mandatoryParameters = new string[] { };
			mandatoryNonEmptyParameters = new string[] { };
			optionalParameters = new string[] { "dateformat", "contenttype" };
			// Defaults pair with optionalParameters by position: "yyyy-MM-dd" belongs to
			// "dateformat" and "text/html" to "contenttype", so reordering one array means
			// reordering the other.
			optionalParametersDefaultValues = new string[] { "yyyy-MM-dd", "text/html" };
		}

		/// <summary>
		/// Processes this tag.
		/// </summary>
		public override void processTag() {
			try {
				var dateFormat = getParameterAsString("dateformat");
				var contentType = getParameterAsString("contenttype");
				// Write both of them to template file
				template.dateFormat = dateFormat;
				template.contentType = contentType;
				// Remove this dwv:templateSettings tag from the output
				setContents("");
			} catch (Exception err) {
				// The original exception stays as the inner exception, and the message prefixes
				// the tag's raw text so the failing tag can be found.
				throw new Exception(
					"<b>Tag:</b> " + tagContents
					, err
				);
			}
		}
	}

}
