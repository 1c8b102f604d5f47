using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicWordReports
{
	/// <summary>
	/// Builds one Word report from a .docx/.docm template in memory: the tags in the body, headers
	/// and footers are replaced by their values. The processed package is kept in memoryStream, so
	/// dispose of it only after the content has been read.
	/// </summary>
	public class WordReport : IDisposable
	{
		public WordprocessingDocument document;
		public MemoryStream memoryStream=new MemoryStream();
		private DynamicWordReportsContext context;
		public string reportName;
		public string reportPath;
		public string templateId;
		public Dictionary<string,object> inputParameters;
		/// <summary>
		/// Values defined by the parameter and variable tags, seen by later tags and by direct &lt;#name&gt; tags
		/// </summary>
		public Dictionary<string,object> parametersAndVariables=new Dictionary<string,object>();
		public string contentDispositionType="attachment";
		public string wordFileExtension;
		public string dateFormat="yyyy-MM-dd";

		/// <summary>
		/// The tags that define values run first, over the whole document, so every later tag sees them.
		/// </summary>
		static readonly string[] VALUE_TAG_TYPES=new string[] {"parameter","variable","reportsettings"};

		/// <summary>
		/// The template is templateData when given; otherwise it is read from the context's file store
		/// under the report path, or under the template id when no report path is given, and cached in
		/// the context.
		/// </summary>
		public WordReport(string reportPath, string templateId, byte[] templateData, Dictionary<string,object> inputParameters, DynamicWordReportsContext context)
		{
			this.reportPath=reportPath;
			this.templateId=templateId;
			this.inputParameters=inputParameters ?? new Dictionary<string,object>();
			this.context=context;

			string templateName=!string.IsNullOrEmpty(reportPath) ? reportPath : templateId;
			if(templateData!=null)
			{
				memoryStream.Write(templateData,0,templateData.Length);
			}
			else if(string.IsNullOrEmpty(templateName))
			{
				throw new Exception("Tried to process a report where both report name and report template id are missing.");
			}
			else
			{
				if(!context.loadedTemplates.ContainsKey(templateName))
				{
					context.loadedTemplates.Add(templateName,context.getFileStore().getFileAsByteArray(templateName));
				}
				// the cached bytes stay separate from the copy being edited
				byte[] template=context.loadedTemplates[templateName];
				memoryStream.Write(template,0,template.Length);
			}
			memoryStream.Position=0;

			try
			{
				try
				{
					document=WordprocessingDocument.Open(memoryStream,true);
				}
				catch(Exception e)
				{
					throw new Exception("Error in opening Office Open XML document. Probably the document is not valid Office Open XML document.",e);
				}

				List<OpenXmlPart> parts=new List<OpenXmlPart>();
				parts.Add(document.MainDocumentPart);
				parts.AddRange(document.MainDocumentPart.HeaderParts);
				parts.AddRange(document.MainDocumentPart.FooterParts);

				processTags(parts,false);
				processTags(parts,true);

				if(document.DocumentType==WordprocessingDocumentType.MacroEnabledDocument
					|| document.DocumentType==WordprocessingDocumentType.MacroEnabledTemplate)
				{
					wordFileExtension="docm";
				}
				else
				{
					wordFileExtension="docx";
				}

				foreach(OpenXmlPart part in parts)
				{
					part.RootElement.Save();
				}
				// close the document so that all changes are written to the memory stream
				document.Close();

				// without a name from the reportsettings tag the report is named after its template file (or id)
				if(string.IsNullOrEmpty(reportName))
				{
					reportName=templateName!=null ? templateName.Substring(templateName.Replace("/","\\").LastIndexOf("\\")+1) : "report";
				}
			}
			catch(Exception e)
			{
				throw new ContextException(null,"Report",(reportName ?? templateName)+" ("+getReportParameters()+")",e);
			}
		}

		/// <summary>
		/// Replaces the tags of each paragraph from left to right. The first pass takes only the tags
		/// that define values; the final pass takes the rest and the direct &lt;#name&gt; tags of known
		/// names. Text put in place of a tag is not searched again.
		/// </summary>
		private void processTags(List<OpenXmlPart> parts,bool finalPass)
		{
			foreach(OpenXmlPart part in parts)
			{
				foreach(Paragraph paragraph in part.RootElement.Descendants<Paragraph>().ToList())
				{
					bool tagRemoved=false;
					int from=0;
					while(true)
					{
						List<Text> texts=getParagraphTexts(paragraph);
						string text=string.Concat(texts.Select(t => t.Text));
						int start=text.IndexOf("<#",from);
						if(start<0)
						{
							break;
						}
						bool isDirectTag;
						string tagType=WordTag.getTagTypeAt(text,start,out isDirectTag);
						bool take=tagType!=null && (isDirectTag
							? finalPass && parametersAndVariables.ContainsKey(tagType)
							: finalPass!=VALUE_TAG_TYPES.Contains(tagType));
						if(!take)
						{
							from=start+2;
							continue;
						}
						WordTag tag=new WordTag(this,context,text,start);
						string replacement=tag.process();
						from=start+replaceText(texts,start,tag.endIndex,replacement);
						tagRemoved|=replacement=="";
					}
					// a paragraph that held only tags which left no text is dropped from the body
					if(tagRemoved && paragraph.Parent is Body && paragraph.InnerText==""
						&& paragraph.Elements<Run>().All(r => r.ChildElements.All(c => c is RunProperties || c is Text)))
					{
						paragraph.Remove();
					}
				}
			}
		}

		/// <summary>
		/// The text elements of a paragraph, in order, without those of paragraphs nested in it (text boxes).
		/// </summary>
		private static List<Text> getParagraphTexts(Paragraph paragraph)
		{
			return paragraph.Descendants<Text>().Where(t => t.Ancestors<Paragraph>().First()==paragraph).ToList();
		}

		/// <summary>
		/// Puts the replacement in place of the characters start..end of the joined text, which may
		/// span several runs: the first text element gets the replacement and the others lose their part.
		/// Line breaks in the replacement become breaks in the run. Returns the length the replacement
		/// takes in the joined text.
		/// </summary>
		private static int replaceText(List<Text> texts,int start,int end,string replacement)
		{
			string[] lines=replacement.Split(new string[] {"\r\n","\n"},StringSplitOptions.None);
			int position=0;
			bool placed=false;
			foreach(Text text in texts)
			{
				string value=text.Text;
				int textStart=position;
				position+=value.Length;
				if(position<=start || textStart>=end)
				{
					continue;
				}
				string after=end<position ? value.Substring(end-textStart) : "";
				text.Space=SpaceProcessingModeValues.Preserve;
				if(placed)
				{
					text.Text=after;
					continue;
				}
				placed=true;
				text.Text=value.Substring(0,Math.Max(0,start-textStart))+lines[0];
				Text last=text;
				for(int i=1;i<lines.Length;i++)
				{
					Break lineBreak=new Break();
					last.InsertAfterSelf(lineBreak);
					last=new Text(lines[i]) {Space=SpaceProcessingModeValues.Preserve};
					lineBreak.InsertAfterSelf(last);
				}
				last.Text+=after;
			}
			return lines.Sum(l => l.Length);
		}

		public void Dispose()
		{
			if(document!=null)
			{
				document.Dispose();
			}
			memoryStream.Dispose();
		}

		public byte[] getContentAsByteArray()
		{
			return memoryStream.ToArray();
		}

		public string getReportParameters()
		{
			List<string> ret=new List<string>();
			foreach(string key in inputParameters.Keys)
			{
				ret.Add(key+"="+QPRWSECommonFunctions.presentObjectAsString(inputParameters[key],dateFormat));
			}
			return string.Join(", ",ret.ToArray());
		}
	}
}
