using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Services = SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{
    /// <summary>
    /// Implements a processor for the loop tag, placed in a slide's notes: the slide is repeated for
    /// each object from a web service query or each item of a list, and the copies take its place.
    /// </summary>
    public class LoopTag : TagBase
    {
        /// <summary>
        /// Initializes the tag
        /// </summary>
        /// <param name="slide">The slide where the tag is located</param>
        /// <param name="context">The web service context</param>
        public LoopTag(PowerPointSlide slide, DynamicPowerPointReportsContext context) : base(slide, context)
        {
            mandatoryParameters = new string[] { };
            mandatoryNonEmptyParameters = new string[] { "loopparameter" };
            optionalParameters = new string[] { "query", "criteria", "sortby", "attributes", "options", "filter", "list", VISIBLE_PARAMETER };
            optionalParametersDefaultValues = new string[] { null, "", "", "id", "", null, null, "true" };

            // The visibility is evaluated for each item with that item's values, so it filters items
            postProcessingParameters = new string[] { VISIBLE_PARAMETER };
        }

        /// <summary>
        /// Inserts a copy of the slide for each item after the slide, with the item's values as
        /// parameters, removes the slide, and raises SlideLoopExistsException so that processing
        /// continues at the first copy.
        /// </summary>
        public override void processTag()
        {
            try
            {
                string loopparameter = getParameterAsString("loopparameter");
                string query = getParameterAsString("query");
                string criteria = getParameterAsString("criteria");
                string sortby = getParameterAsString("sortby");
                string attributes = getParameterAsString("attributes");
                string options = getParameterAsString("options");
                string filter = getParameterAsString("filter");
                object list = getParameterAsObject("list");

                Services.ResultSet result;
                if (query == null)
                {
                    if (list == null)
                    {
                        throw new Exception("Either parameters \"query\" or \"list\" need to be defined");
                    }
                    if (!(list is DataArray))
                    {
                        throw new Exception("\"list\" parameter must contain array type of data");
                    }
                    string[] ids = new string[((DataArray)list).count()];
                    for (int i = 0; i < ids.Length; i++)
                    {
                        ids[i] = Convert.ToString(((DataArray)list).getItem(i), CultureInfo.InvariantCulture);
                    }
                    // A list holding only one empty item is empty.
                    if (ids.Length == 1 && ids[0] == "")
                    {
                        ids = new string[0];
                    }
                    result = new Services.ResultSet();
                    result.ChildElements = ids.Select(id => (Services.GenericElement)new Services.ResultObject() { Id = id }).ToArray();
                }
                else
                {
                    result = context.getWebServicesClient().queryObjects(query, criteria, sortby, attributes, options);
                    if (result == null || result.ChildElements == null)
                    {
                        result = new Services.ResultSet() { ChildElements = new Services.GenericElement[0] };
                    }
                }
                string[] attributesArray = context.getWebServicesClient().parseQueriedAttributes(attributes);

                PresentationPart presentationPart = slide.report.document.PresentationPart;
                SlideIdList slideIdList = presentationPart.Presentation.SlideIdList;
                SlidePart slidePart = slide.slideElement.SlidePart;
                SlideId slideId = slideIdList.Elements<SlideId>().First(s => s.RelationshipId == presentationPart.GetIdOfPart(slidePart));
                SlideId previousId = slideId;
                int slideIndex = slide.report.slides.IndexOf(slide);
                uint nextId = slideIdList.Elements<SlideId>().Max(s => s.Id.Value) + 1;
                int loopIndex = 0;

                foreach (Services.ResultObject queryObject in result.ChildElements)
                {
                    // Every attribute starts empty, so a value missing from this object is not
                    // carried over from the previous one; the tag's parameters, the object id and
                    // the object's values follow, each overriding the earlier ones.
                    Dictionary<string, object> arguments = new Dictionary<string, object>();
                    foreach (string attribute in attributesArray)
                    {
                        arguments[attribute] = "";
                    }
                    arguments["loopindex"] = loopIndex;
                    foreach (string param in parameters.Keys)
                    {
                        arguments[param] = parameters[param];
                    }
                    arguments[loopparameter] = queryObject.Id;
                    if (queryObject.ChildElements != null)
                    {
                        foreach (Services.ValueElement attribute in queryObject.ChildElements)
                        {
                            arguments[attribute.Name] = attribute.Value;
                        }
                    }
                    foreach (string key in arguments.Keys)
                    {
                        expressionArguments[key] = arguments[key];
                    }

                    if (filter != null)
                    {
                        object filterResult = context.getExpressionEngine().evaluateExpression<object>(filter, expressionArguments);
                        if (!(filterResult is bool))
                        {
                            throw new Exception("Filtering expression \"" + filter + "\" was not evaluated to boolean (either true or false)");
                        }
                        if (!(bool)filterResult)
                        {
                            continue;
                        }
                    }
                    if (!getParameterAsBoolean(VISIBLE_PARAMETER))
                    {
                        continue;
                    }

                    SlidePart copy = copySlidePart(presentationPart, slidePart);
                    previousId = slideIdList.InsertAfter(new SlideId() { Id = nextId++, RelationshipId = presentationPart.GetIdOfPart(copy) }, previousId);

                    // The item's values reach the copy as input parameters, before the report's, for
                    // the parameter tags of its slide; the parameters and variables of the notes,
                    // already taken, are kept.
                    PowerPointSlide copySlide = new PowerPointSlide(previousId.RelationshipId, QPRWSECommonFunctions.mergeDictionaries(arguments, slide.inputParameters), slide.report, context, slide.slideNumber);
                    copySlide.parametersAndVariables = QPRWSECommonFunctions.mergeDictionaries(slide.parametersAndVariables, null);
                    slide.report.slides.Insert(slideIndex + 1 + loopIndex, copySlide);
                    loopIndex++;
                }

                slideId.Remove();
                presentationPart.DeletePart(slidePart);
                slide.report.slides.Remove(slide);
            }
            catch (Exception e)
            {
                throw new ContextException(null, "Tag", tagContents, e);
            }
            throw new SlideLoopExistsException();
        }

        /// <summary>
        /// A new slide part with a copy of the slide, its notes and comments; the layout, images and
        /// other parts are shared, hyperlinks and external relationships are repeated.
        /// </summary>
        private static SlidePart copySlidePart(PresentationPart presentationPart, SlidePart source)
        {
            SlidePart copy = presentationPart.AddNewPart<SlidePart>();
            copy.Slide = (Slide)source.Slide.CloneNode(true);
            foreach (IdPartPair pair in source.Parts)
            {
                if (pair.OpenXmlPart is NotesSlidePart)
                {
                    NotesSlidePart notes = (NotesSlidePart)pair.OpenXmlPart;
                    NotesSlidePart notesCopy = copy.AddNewPart<NotesSlidePart>(pair.RelationshipId);
                    notesCopy.NotesSlide = (NotesSlide)notes.NotesSlide.CloneNode(true);
                    foreach (IdPartPair notesPair in notes.Parts)
                    {
                        notesCopy.AddPart(notesPair.OpenXmlPart == source ? copy : notesPair.OpenXmlPart, notesPair.RelationshipId);
                    }
                }
                else if (pair.OpenXmlPart is SlideCommentsPart)
                {
                    copy.AddNewPart<SlideCommentsPart>(pair.RelationshipId).CommentList = (CommentList)((SlideCommentsPart)pair.OpenXmlPart).CommentList.CloneNode(true);
                }
                else
                {
                    copy.AddPart(pair.OpenXmlPart, pair.RelationshipId);
                }
            }
            foreach (HyperlinkRelationship link in source.HyperlinkRelationships)
            {
                copy.AddHyperlinkRelationship(link.Uri, link.IsExternal, link.Id);
            }
            foreach (ExternalRelationship external in source.ExternalRelationships)
            {
                copy.AddExternalRelationship(external.RelationshipType, external.Uri, external.Id);
            }
            return copy;
        }
    }
}
