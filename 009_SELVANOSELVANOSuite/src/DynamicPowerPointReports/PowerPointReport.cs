using System;
using System.Collections.Generic;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{
	/// <summary>
	/// Builds one report from a template in memory. The processed package is kept in memoryStream,
	/// so dispose of it only after the content has been read.
	/// </summary>
	public class PowerPointReport : IDisposable
	{
		public PresentationDocument document;
		public MemoryStream memoryStream=new MemoryStream();
		private DynamicPowerPointReportsContext context;
		public string reportName="[Unnamed report]";
		public string reportPath;
		public Dictionary<string,object> inputParameters;
		public string contentDispositionType="attachment";
		public List<PowerPointSlide> slides=new List<PowerPointSlide>();
		public string fileExtension;
		public string dateFormat;
		
		public PowerPointReport(string reportPath, DataFile templateData, Dictionary<string,object> inputParameters, DynamicPowerPointReportsContext context)
		{
			this.reportPath=reportPath;
			this.inputParameters=inputParameters;
			if(this.inputParameters==null)
			{	
				this.inputParameters=new Dictionary<string, object>();
			}
			this.context=context;
			this.dateFormat="yyyy-MM-dd"; // default format for dates and datetimes
			
			string reportKey=null;
			
			// if templateData is given then use it directly and reportKey is not needed
			if(templateData!=null)
			{
				reportKey=null;
			}
			// normal mode where templateData is not given
			// then use context.loadedTemplates cache if the presentation is already loaded before
			else if(!string.IsNullOrEmpty(reportPath))
			{
				reportKey=reportPath;
			}
			else
			{
				throw new Exception("Tried to process a report where both report name is missing.");
			}
			
			// if template data is added as a parameter 
			// then use it and no need to read data from the harddisk
			if(templateData!=null)
			{
				// read all template data to the memory stream
				new MemoryStream(templateData.getData()).CopyTo(memoryStream);			
			}
			// otherwise normal situation without template data that has been downloaded
			else
			{
				// if presentation is already loaded then take it from the cache
				if(this.context.loadedTemplates.ContainsKey(reportKey))
				{
					// load presentation from context and read all content to the memory stream
					new MemoryStream(this.context.loadedTemplates[reportKey]).CopyTo(memoryStream);
				}
				else
				{
					// load presentation from the file store and read all content to the memory stream
					byte[] tmp=this.context.getFileStore().getFileAsByteArray(reportPath);
					// The stream is positioned at its end after the write, but the package opens
					// it anyway and the cached bytes stay separate from the copy being edited.
					memoryStream.Write(tmp,0,tmp.Length);

					// add presentation to cache
					this.context.loadedTemplates.Add(reportPath,tmp);
				}
			}
			
			try
			{			
				// report name is the file name (without path) is used as the content disposition when returned to user
				if(this.reportPath!=null)
				{
					// The part after the last slash or backslash is used as the name, so
					// "a/b\\c.pptx" gives "c.pptx". A path with no separator is kept whole.
					reportName=this.reportPath.Substring(this.reportPath.Replace("/","\\").LastIndexOf("\\")+1);
				}

				// open Office open XML document from memory stream
				try
				{
					// Opened editable because the slides are rewritten in place in the memory
					// stream.
					document=PresentationDocument.Open(memoryStream, true);
				}
				catch(Exception e)
				{
					throw new Exception("Error in opening Office Open XML document. Probably the document is not valid Office Open XML document.",e);
				}

				// get all slides
				
				int i =0;
				foreach (SlideId slideId in document.PresentationPart.Presentation.Descendants<SlideId>())
				{
					// Get the relationship ID of the slide
					string relationshipId = slideId.RelationshipId;
					
					// The index passed in is the slide's position in the template.
					PowerPointSlide slide=new PowerPointSlide(relationshipId, this.inputParameters,this,context,i);
					
					slides.Add(slide);
					
					i++;
				}
				
				
				// process all slides until there are no elements to process 
				//(loops are set to the beginning of the loop everytime)
				i=0;
				while(i<slides.Count)
				{
					// i only advances when process() reports no work. A slide that made changes is
					// processed again, because repeating slides can insert slides and shift the
					// list.
					if(slides[i].process())
					{
						// if there was some process then do not go to the next slide
						// because this could move slides further in the list
					}
					else
					{		
						i++;
					}
				}
				
				// set file extension based on the type of the document
				if(document.DocumentType==PresentationDocumentType.MacroEnabledPresentation
				  || document.DocumentType==PresentationDocumentType.MacroEnabledTemplate
				  || document.DocumentType==PresentationDocumentType.MacroEnabledSlideshow
				  )
				{
					fileExtension="pptm";
				}
				else
				{
					fileExtension="pptx";
				}
				
				// save everything to the memory stream (which the constructor of this class initialized)
				document.PresentationPart.Presentation.Save();
				
				// close the document so that all changes are written to the memory stream
				document.Close();

			}
			// if anything goes wrong bu at least provide meaningful message for debugging
			catch(Exception e)
			{
				// The error names the report and its parameters. If the template name could not be
				// set, it shows "[Unnamed report]".
				throw new ContextException(null,"Report",this.reportName+" ("+getReportParameters()+")",e);
			}
		}
		
		/// <summary>
		/// Counts the image references across all slides that point at the given image part,
		/// including repeated uses on the same slide.
		/// </summary>
		public int imageReuseCount(Uri imageUri)
		{
			int c=0;
			foreach(var slidePart in document.PresentationPart.SlideParts)
			{
				foreach(var blip in slidePart.Slide.Descendants<DocumentFormat.OpenXml.Drawing.Blip>())
				{
					ImagePart imagePart = (ImagePart)slidePart.GetPartById(blip.Embed);
					if(imageUri.Equals(imagePart.Uri))
					{
						c++;
					}
				}
			}
			return c;
		}
		
		public void Dispose()
		{
			document.Dispose();
			memoryStream.Close();
			memoryStream.Dispose();
		}
		
		public byte[] getContentAsByteArray()
		{
			return memoryStream.ToArray();
		}
		
		public string getReportParameters()
		{
			List<string> ret=new List<string>();
			
			foreach(var q in inputParameters.Keys)
			{
				// Dates are formatted with dateFormat, which defaults to yyyy-MM-dd.
				ret.Add(q+"="+QPRWSECommonFunctions.presentObjectAsString(inputParameters[q],dateFormat));
			}
			
			return string.Join(", ",ret.ToArray());
		}
	}
}
