/*
 * Fills the template tags of one slide in an Open XML presentation. Text in each paragraph's
 * direct runs is joined into text blocks, with a line break starting a new block. A tag that
 * starts with "<#" is found in a block, its name="value" parameters are parsed, the Text elements
 * are split and pruned until one element holds exactly the tag, and that element is handed to a
 * tag object to fill. process runs the notes part alone first, for setup tags and loop detection,
 * then the slide, notes and comments parts for content tags, then bare "<#name>" placeholders,
 * then "<#image" tags in picture titles and descriptions. Three parallel lists describe the
 * current blocks, and every method that changes the XML rebuilds them before offsets are used
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using DocumentFormat.OpenXml.Drawing;
using Text = DocumentFormat.OpenXml.Drawing.Text;
using Run = DocumentFormat.OpenXml.Drawing.Run;
using Paragraph = DocumentFormat.OpenXml.Drawing.Paragraph;
using Break = DocumentFormat.OpenXml.Drawing.Break;
using Picture = DocumentFormat.OpenXml.Presentation.Picture;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Presentation.NonVisualDrawingProperties;
using GraphicFrame = DocumentFormat.OpenXml.Presentation.GraphicFrame;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{
    /// <summary>
    /// Holds one slide's XML and the values its tags work with; a tag object is given this instance
    /// when it is created.
    /// </summary>
    public class PowerPointSlide
    {
        /// <summary>
        /// Root Slide element of the part resolved by id in the constructor; process saves it once
        /// all passes succeed.
        /// </summary>
        public Slide slideElement { get; private set; }

        public PowerPointReport report { get; private set; }

        /// <summary>
        /// The error message in process shows this value plus one, so slide 0 is reported as number
        /// 1.
        /// </summary>
        public int slideNumber { get; private set; }

        /// <summary>
        /// In this class it is read only by getSlideParameters, to describe the slide in error
        /// messages.
        /// </summary>
        public Dictionary<string, object> inputParameters { get; private set; }

        /// <summary>
        /// processDirectTags turns each key into a "&lt;#key&gt;" placeholder and writes the key's
        /// value in its place.
        /// </summary>
        public Dictionary<string, object> parametersAndVariables = new Dictionary<string, object>();

        /// <summary>
        /// Passed to every tag object, and supplies the expression engine for parameter values
        /// written with "==".
        /// </summary>
        DynamicPowerPointReportsContext context;

        #region Constructors

        public PowerPointSlide(string slidePartId, Dictionary<string, object> inputParameters,
            PowerPointReport powerPointReport, DynamicPowerPointReportsContext context, int slideNumber)
        {
            // The cast and GetPartById both throw if the id is unknown or names a part that is not
            // a slide.
            SlidePart slidePart = (SlidePart)powerPointReport.document.PresentationPart.GetPartById(slidePartId);
            this.slideElement = slidePart.Slide;
            this.context = context;
            this.report = powerPointReport;
            this.inputParameters = inputParameters;
            this.slideNumber = slideNumber;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true when a loop tag in the notes raises SlideLoopExistsException, and false
        /// after a full pass. Any other exception is wrapped with the slide's number and
        /// parameters.
        /// </summary>
        public bool process()
        {
            try
            {
                // The list grows between passes. The first pass sees only the notes part. The
                // NotesSlidePart may be null, and getContinuousTextBlocks skips null parts.
                List<OpenXmlPart> partsToProcess = new List<OpenXmlPart>();
                partsToProcess.Add(slideElement.SlidePart.NotesSlidePart);
                try
                {
                    // Each tag type is handled completely, in array order, before the next type is
                    // searched for, so every parameter tag in the notes is done before any
                    // variable tag.
                    this.processTags(partsToProcess, new string[] { "parameter", "par", "variable", "var", "reportsettings", "loop" });
                }
                catch (SlideLoopExistsException)
                {
                    // The slide body and comments are left untouched and the slide is not saved
                    // here.
                    return true;
                }
                // Notes are searched again in the second pass; tags from the first pass have
                // already been replaced, so only content tags are new there.
                partsToProcess.Add(slideElement.SlidePart);
                partsToProcess.Add(slideElement.SlidePart.SlideCommentsPart);
                // The trailing space that processTags adds keeps "par" from matching "<#parameter
                // ..." and "var" from matching "<#variable ...".
                this.processTags(partsToProcess, new string[] { "parameter", "par", "variable", "var", "reportsettings", "attribute", "att", "expression", "exp", "link" });

                // Bare "<#name>" placeholders are replaced only after both named-tag passes have
                // finished.
                this.processDirectTags(partsToProcess);

                // Image tags are read from the slide's picture properties, not from the text
                // blocks.
                this.processImages(partsToProcess);

                if (slideElement.SlidePart.NotesSlidePart != null)
                {
                    // Notes left with no text once their tags are removed are deleted.
                    if (slideElement.SlidePart.NotesSlidePart.RootElement.Descendants<Run>().All(r => r.InnerText.Trim() == ""))
                    {
                        // DeletePart takes the relationship id, so the id of the notes part is
                        // looked up first.
                        string notesPartId = slideElement.SlidePart.GetIdOfPart(slideElement.SlidePart.NotesSlidePart);
                        slideElement.SlidePart.DeletePart(notesPartId);
                    }
                }

                slideElement.Save();
            }
            catch (Exception ex)
            {
                // Parsing errors, which are themselves ContextExceptions, are wrapped too, so
                // every failure names the slide.
                throw new ContextException(null, "Slide", "number " + (this.slideNumber + 1) +
                    " (" + this.getSlideParameters() + ")", ex);
            }
            return false;
        }

        /// <summary>
        /// For each key, every "&lt;#key&gt;" occurrence is replaced with the value converted by
        /// convertObjectToString. For example, with key "Total" and value 42, "Sum: &lt;#Total&gt;"
        /// becomes "Sum: 42". The placeholder has no space, unlike named tags.
        /// </summary>
        private void processDirectTags(List<OpenXmlPart> partsToProcess)
        {
            foreach (string parName in this.parametersAndVariables.Keys)
            {
                string tag = "<#" + parName + ">";
                bool continueProcessing;
                // When a tag has been processed, this block is started again, because processing a tag
                // may cause elements to be cloned or deleted, which can affect the indexing of elements.
                // This keeps on repeating until all tags are processed
                do
                {
                    continueProcessing = true;
                    this.getContinuousTextBlocks(partsToProcess);
                    // Here tags are processed
                    for (int i = 0; i < continuousTextBlocks.Count; i++)
                    {
                        // Only the first occurrence in a block is handled per scan; the outer loop
                        // rescans and finds the next one.
                        int tagPosition = continuousTextBlocks[i].IndexOf(tag);
                        if (tagPosition > -1)
                        {
                            // endIndex is exclusive: the offset just past the closing '>'.
                            int endIndex = tagPosition + tag.Length;
                            Text textElement = this.adjustTextElementForTag(partsToProcess, tagPosition,
                                endIndex, i);
                            // report.dateFormat controls how the value is turned into text.
                            textElement.Text = QPRWSECommonFunctions.convertObjectToString(parametersAndVariables[parName],
                                report.dateFormat);
                            continueProcessing = false;
                            break;
                        }
                    }
                } while (!continueProcessing);
            }
        }

        /// <summary>
        /// Text of each block, indexed alike in all three lists: block i's string, its Text
        /// elements in order, and the end offset of each element.
        /// </summary>
        List<string> continuousTextBlocks;

        /// <summary>
        /// For runs "Hel" and "lo" in one paragraph, this holds [t1, t2] while the block string is
        /// "Hello".
        /// </summary>
        List<List<Text>> continuousTextBlockElements;

        /// <summary>
        /// Cumulative end offsets within the block; for "Hel" and "lo" they are [3, 5]. They
        /// restart at zero after each line break.
        /// </summary>
        List<List<int>> continuousTextBlockSplitPoints;

        /// <summary>
        /// Discards all three lists and rebuilds them from every Paragraph in the non-null parts,
        /// in the list's order, so block indexes run across all parts. The tagType argument is not
        /// read here.
        /// </summary>
        private void getContinuousTextBlocks(List<OpenXmlPart> partsToProcess, string tagType = null)
        {
            this.continuousTextBlocks = new List<string>();
            this.continuousTextBlockElements = new List<List<Text>>();
            this.continuousTextBlockSplitPoints = new List<List<int>>();
            foreach (OpenXmlPart actPart in partsToProcess)
            {
                if (actPart != null && actPart.RootElement != null)
                {
                    foreach (Paragraph paragraph in actPart.RootElement.Descendants<Paragraph>())
                    {
                        this.getContinuousTextBlocksRuns(paragraph);
                    }
                }
            }
        }

        /// <summary>
        /// Adds at least one block per element. A Break closes the current block and starts new
        /// element and offset lists, so the three lists stay aligned.
        /// </summary>
        private void getContinuousTextBlocksRuns(OpenXmlElement element)
        {
            this.continuousTextBlockElements.Add(new List<Text>());
            this.continuousTextBlockSplitPoints.Add(new List<int>());
            string curTextBlock = "";
            // Only direct runs are collected, because otherwise the process of adjusting texts
            // for links, for instance, would be ambiguous (looping through text elements tends to produce
            // duplicate hyperlinks)
            foreach (Run run in element.Elements<Run>())
            {
                // Only Text and Break children count; run properties and any other children are
                // passed over.
                foreach (var textElement in run.Elements())
                {
                    if (textElement is Text)
                    {
                        curTextBlock += ((Text)textElement).Text;
                        this.continuousTextBlockElements.Last().Add((Text)textElement);
                        // The offset stored is the block length after this element, i.e. the
                        // element's end offset.
                        this.continuousTextBlockSplitPoints.Last().Add(curTextBlock.Length);
                    }
                    else if (textElement is Break)
                    {
                        this.continuousTextBlockElements.Add(new List<Text>());
                        this.continuousTextBlockSplitPoints.Add(new List<int>());
                        this.continuousTextBlocks.Add(curTextBlock);
                        curTextBlock = "";
                    }
                }
            }
            // An empty paragraph still adds an empty block, so all three lists stay the same
            // length.
            this.continuousTextBlocks.Add(curTextBlock);
        }

        /// <summary>
        /// Parses and runs each tag of the given types. A tag must sit within one block, so it
        /// cannot span a line break or a paragraph boundary.
        /// </summary>
        private void processTags(List<OpenXmlPart> partsToProcess, string[] tagTypes)
        {
            foreach (string tagType in tagTypes)
            {
                string tag = "<#" + tagType + " ";
                bool continueProcessing;
                // When a tag has been processed, this block is started again, because processing a tag
                // may cause elements to be cloned or deleted, which can affect the indexing of elements.
                // This keeps on repeating until all tags are processed
                do
                {
                    continueProcessing = true;
                    this.getContinuousTextBlocks(partsToProcess, tagType);
                    // Here tags are processed
                    for (int i = 0; i < continuousTextBlocks.Count; i++)
                    {
                        if (continuousTextBlocks[i].Contains(tag))
                        {
                            // A new tag object is made for each occurrence, so parameters never
                            // carry over between tags.
                            TagBase tagInstance = TagBase.instantiate(tagType, this, this.context);

                            int tagPosition = continuousTextBlocks[i].IndexOf(tag);
                            // All parsing positions below are relative to this substring, which
                            // runs from "<#" to the end of the block.
                            string textBlockFromTag = continuousTextBlocks[i].Substring(tagPosition);

                            // First parameter position starts after the begin tag 
                            int parPosition = ("<#" + tagType).Length;
                            // The marker ends in a space, so at least one space is skipped here
                            // before the first parameter name.
                            while (textBlockFromTag[parPosition].Equals(' '))
                            {
                                parPosition++;
                            }

                            // Here is the tag analysis
                            do
                            {
                                // Next is the parameter name
                                int equalSignPos = textBlockFromTag.IndexOf("=", parPosition) - parPosition;
                                // equalSignPos is the length of the name segment: zero when '='
                                // follows at once, and negative when no '=' remains.
                                if (equalSignPos <= 0)
                                {
                                    throw new ContextException("Fatal error in parsing tag (parameter name)",
                                        "Related content", textBlockFromTag);
                                }
                                string innerParamName = textBlockFromTag.Substring(parPosition, equalSignPos).Trim();
                                // The position advances by the trimmed length, so a space between
                                // the name and '=' makes the equals-sign check below throw.
                                parPosition += innerParamName.Length;
                                innerParamName = innerParamName.Replace("\\\"", "\"");

                                // Then we have an equals sign
                                if (textBlockFromTag[parPosition] != '=')
                                {
                                    throw new ContextException("Error in parsing a tag (equals sign is missing)",
                                        "Related content", textBlockFromTag);
                                }
                                parPosition++;

                                // It is also checked if the param value will be subjected to pre-evaluation
                                bool isExpression = false;
                                // A doubled "==" marks the value as an expression, as in
                                // total=="a+b", which is converted below instead of kept as text.
                                if (textBlockFromTag[parPosition] == '=')
                                {
                                    isExpression = true;
                                    parPosition++;
                                }

                                // Then we have a starting quotation mark/single quote for the param value
                                if (!TagBase.QUOTATION_MARKS.Contains(textBlockFromTag[parPosition]))
                                {
                                    throw new ContextException("Error in parsing a tag (quotation mark is missing)",
                                        "Related content:", textBlockFromTag);
                                }

                                parPosition++;

                                // Now we find the end quotation/single quote, which is not preceded
                                // immediately by backslash
                                int posOfEndQuotation = parPosition - 1;
                                do
                                {
                                    posOfEndQuotation++;
                                    posOfEndQuotation = textBlockFromTag.IndexOfAny(TagBase.QUOTATION_MARKS, posOfEndQuotation);
                                    // IndexOfAny returns -1 when no closing quote remains, which
                                    // is caught here.
                                    if (posOfEndQuotation < 1)
                                    {
                                        throw new ContextException("Error in parsing tag (end quotation char position)",
                                            "Related content", textBlockFromTag);
                                    }
                                } while (textBlockFromTag[posOfEndQuotation - 1] == '\\');

                                // Here is the param value
                                if (posOfEndQuotation - parPosition < 0)
                                {
                                    throw new ContextException("Error in parsing tags (parameter value)",
                                        "Related content", textBlockFromTag);
                                }
                                string innerParamValue = textBlockFromTag.Substring(parPosition, posOfEndQuotation - parPosition);

                                parPosition = posOfEndQuotation + 1;

                                // A parameter name may appear only once per tag.
                                if (tagInstance.parameters.ContainsKey(innerParamName))
                                {
                                    throw new ContextException("Error in parsing tag (parameter already exists)",
                                        "Related content", textBlockFromTag);
                                }

                                // The QPRWSECommonFunctions quotation-mark replacement runs first,
                                // and the backslash-quote unescape after it.
                                innerParamValue = QPRWSECommonFunctions.replaceQuotationMarks(innerParamValue);

                                innerParamValue = innerParamValue.Replace("\\\"", "\"");
                                object parObject;
                                if (isExpression)
                                {
                                    parObject = context.getExpressionEngine().convertToExpression(innerParamValue);
                                }
                                else
                                {
                                    parObject = innerParamValue;
                                }
                                tagInstance.parameters.Add(innerParamName, parObject);
                                // After a value, spaces are skipped; a '>' ends the tag, and
                                // anything else is read as the next parameter name.
                                while (textBlockFromTag.Length > parPosition && textBlockFromTag[parPosition].Equals(' '))
                                {
                                    parPosition++;
                                }
                                if (textBlockFromTag.Length <= parPosition)
                                {
                                    throw new ContextException("Tag ended prematurely", "Related content", textBlockFromTag);
                                }
                            } while (textBlockFromTag[parPosition] != '>');

                            // tagContents keeps the full tag text from "<#" through '>'.
                            tagInstance.tagContents = textBlockFromTag.Substring(0, parPosition + 1);

                            // Absolute exclusive end in the block. For the block "Hi <#var
                            // name="x">", tagPosition is 3, the '>' is at relative position 14,
                            // and endIndex is 18, the block length.
                            int endIndex = tagPosition + parPosition + 1;
                            Text textElement = this.adjustTextElementForTag(partsToProcess, tagPosition,
                                endIndex, i);

                            // The tag text is cleared first, so the tag disappears from the slide
                            // even when processTag writes nothing.
                            textElement.Text = "";
                            tagInstance.textElement = textElement;

                            // The tag is also processed
                            if (tagInstance.preEvaluateParameters())
                            {
                                tagInstance.processTag();
                            }

                            // Without xml:space="preserve", leading or trailing spaces in the
                            // output could be lost.
                            if (tagInstance.textElement.Text.StartsWith(" ") || tagInstance.textElement.Text.EndsWith(" "))
                            {
                                tagInstance.textElement.SetAttribute(new OpenXmlAttribute("xml:space",
                                "http://www.w3.org/XML/1998/namespace", "preserve"));
                            }
                            // The XML has changed, so the scan stops and restarts with rebuilt
                            // blocks for the same tag type.
                            continueProcessing = false;
                            break;
                        }
                    }
                } while (!continueProcessing);
            }
        }

        // Meant for processing tags, because they are often located across several text elements.
        // One text element element is never allowed to contain both begin tag and end tag
        private Text adjustTextElementForTag(List<OpenXmlPart> partsToProcess, int tagStartInBlock, int tagEndInBlock, int index)
        {
            // The element holding the tag's first character; after the steps below it is the first
            // Text in its run and contains the start of the tag.
            Text firstTextEl = this.getTextElementByIndex(tagStartInBlock, index);

            // Here elements which begin before the tag begins are split; if the tag begins
            // at the start of element, this is not done obviously
            if (tagStartInBlock != 0 && !this.continuousTextBlockSplitPoints[index].Contains(tagStartInBlock))
            {
                Text nextTextEl = (Text)firstTextEl.CloneNode(true);
                firstTextEl.InsertBeforeSelf(nextTextEl);
                // Offset of the tag start inside this element. For elements "ab<#" and "var ...",
                // a tag start of 2 in an element starting at 0 gives 2, so the clone keeps "ab"
                // and the original keeps "<#".
                int originalInnerPointOfSplit = tagStartInBlock - this.getTextElementtStartIndexInTextBlock(tagStartInBlock, index);
                nextTextEl.Text = nextTextEl.Text.Substring(0, originalInnerPointOfSplit);
                if (nextTextEl.Text.StartsWith(" ") || nextTextEl.Text.EndsWith(" "))
                {
                    nextTextEl.SetAttribute(new OpenXmlAttribute("xml:space",
                    "http://www.w3.org/XML/1998/namespace", "preserve"));
                }
                firstTextEl.Text = firstTextEl.Text.Substring(originalInnerPointOfSplit);
                if (firstTextEl.Text.StartsWith(" ") || firstTextEl.Text.EndsWith(" "))
                {
                    firstTextEl.SetAttribute(new OpenXmlAttribute("xml:space",
                    "http://www.w3.org/XML/1998/namespace", "preserve"));
                }
                // Splitting Text elements adds no block, so block index stays valid; the rebuild
                // makes the tag start a split point.
                this.getContinuousTextBlocks(partsToProcess);
            }

            // Then we delete all text elements, which are before the tag, if the tag does
            // not begin at the beginning of a text element (after the previous split).
            // Because the first text block contains tag now (if the text element was split),
            // we can only remove the prior elements.
            if (firstTextEl.PreviousSibling() != null && firstTextEl.PreviousSibling() is Text)
            {
                // For run [a, b, T, c] with T the tag start, the original becomes [T, c] and the
                // copy keeps only the first two Text elements, [a, b].
                Run phantomParentRun = (Run)firstTextEl.Parent.CloneNode(true);
                ((Run)firstTextEl.Parent).InsertBeforeSelf(phantomParentRun);
                // The elements which are to be removed are deleted from the original element,
                // but are not removed from the real XML, because we need to still split the parent run
                int textSequenceIndex = 0;
                while (firstTextEl.PreviousSibling() != null && firstTextEl.PreviousSibling() is Text)
                {
                    firstTextEl.PreviousSibling().Remove();
                    textSequenceIndex++;
                }

                // Here we remove the nonremovable previous elements
                foreach (OpenXmlElement element in phantomParentRun.Elements<Text>().ToList())
                {
                    // Text elements at positions from the count of removed elements onward are
                    // deleted from the copy, leaving only those that preceded firstTextEl.
                    if (textSequenceIndex <= 0)
                    {
                        element.Remove();
                    }
                    textSequenceIndex--;
                }
                this.getContinuousTextBlocks(partsToProcess);
            }

            // Here elements which ends after the tag ends are split; if the tag ends at the end
            // of element, this is not done obviously
            if (!this.continuousTextBlockSplitPoints[index].Contains(tagEndInBlock))
            {
                // tagEndInBlock is exclusive, so the element holding the tag's last character is
                // looked up at tagEndInBlock - 1.
                Text lastTextEl = this.getTextElementByIndex(tagEndInBlock - 1, index);
                Text nextTextEl = (Text)lastTextEl.CloneNode(true);
                lastTextEl.InsertAfterSelf(nextTextEl);

                // Offset inside that element just past the '>'; the clone placed after it keeps
                // the text that follows the tag.
                int originalInnerPointOfSplit = tagEndInBlock - this.getTextElementtStartIndexInTextBlock(tagEndInBlock - 1, index);
                nextTextEl.Text = nextTextEl.Text.Substring(originalInnerPointOfSplit);
                if (nextTextEl.Text.StartsWith(" ") || nextTextEl.Text.EndsWith(" "))
                {
                    nextTextEl.SetAttribute(new OpenXmlAttribute("xml:space",
                    "http://www.w3.org/XML/1998/namespace", "preserve"));
                }
                lastTextEl.Text = lastTextEl.Text.Substring(0, originalInnerPointOfSplit);
                if (lastTextEl.Text.StartsWith(" ") || lastTextEl.Text.EndsWith(" "))
                {
                    firstTextEl.SetAttribute(new OpenXmlAttribute("xml:space",
                    "http://www.w3.org/XML/1998/namespace", "preserve"));
                }
                this.getContinuousTextBlocks(partsToProcess);
            }

            // Then we delete all text elements, which are after the tag.
            // Because the last text block contains tag now (if the text element was split),
            // we can only remove the subsequent elements
            if (firstTextEl.NextSibling() != null && firstTextEl.NextSibling() is Text)
            {
                Run phantomParentRun = (Run)firstTextEl.Parent.CloneNode(true);
                ((Run)firstTextEl.Parent).InsertAfterSelf(phantomParentRun);
                // The elements which are to be removed are deleted from the original element,
                // but are not removed from the real XML, because we need to still split the parent run
                int textSequenceIndex = 0;
                while (firstTextEl.NextSibling() != null && firstTextEl.NextSibling() is Text)
                {
                    firstTextEl.NextSibling().Remove();
                    textSequenceIndex++;
                }

                // Here we remove the nonremovable previous elements
                textSequenceIndex = phantomParentRun.Elements<Text>().Count() - textSequenceIndex;
                foreach (OpenXmlElement element in phantomParentRun.Elements<Text>().ToList())
                {
                    if (textSequenceIndex > 0)
                    {
                        element.Remove();
                    }
                    textSequenceIndex--;
                }
                this.getContinuousTextBlocks(partsToProcess);
            }

            // Here all remaining text elements are deleted, because once the
            // text sequence was split as required, the remaining text
            // elements are of no value
            int remainingTextElIndex = tagEndInBlock - 1;
            while (true)
            {
                Text textEl = this.getTextElementByIndex(remainingTextElIndex, index);
                if (textEl.Equals(firstTextEl))
                {
                    break;
                }
                Run parentRun = (Run)textEl.Parent;
                // An element already detached from the tree has no parent and is skipped.
                if (parentRun != null)
                {
                    textEl.Remove();
                    if (parentRun.Descendants<Text>().Count() == 0)
                    {
                        parentRun.Remove();
                    }
                }

                // The index moves to one before this element's start offset, which lands on the
                // preceding element.
                remainingTextElIndex = this.getTextElementtStartIndexInTextBlock(remainingTextElIndex, index) - 1;
            }
            // The returned element holds only the first part of the tag; the caller overwrites its
            // text.
            return firstTextEl;
        }

        /// <summary>
        /// Returns the start offset of the element holding character textIndex: the end offset of
        /// the element before it, or 0 for the first. With offsets [3, 5], index 4 gives 3 and
        /// index 2 gives 0.
        /// </summary>
        private int getTextElementtStartIndexInTextBlock(int textIndex, int index)
        {
            for (int i = 0; i < this.continuousTextBlockSplitPoints[index].Count; i++)
            {
                if (this.continuousTextBlockSplitPoints[index][i] > textIndex)
                {
                    if (i <= 0)
                    {
                        return 0;
                    }

                    return this.continuousTextBlockSplitPoints[index][i - 1];
                }
            }
            // When textIndex is past every end offset, the last end offset is returned, or 0 for a
            // block with no elements.
            return continuousTextBlockSplitPoints[index].LastOrDefault();
        }

        /// <summary>
        /// Finds the last end offset not greater than textIndex; the element after it holds that
        /// character. With offsets [3, 5], index 3 gives element 1 and index 2 gives element 0.
        /// </summary>
        private Text getTextElementByIndex(int textIndex, int index)
        {
            int currentCounter;
            for (currentCounter = this.continuousTextBlockSplitPoints[index].Count - 1; currentCounter >= 0; currentCounter--)
            {
                if (this.continuousTextBlockSplitPoints[index][currentCounter] <= textIndex)
                {
                    break;
                }
            }
            return this.continuousTextBlockElements[index][currentCounter + 1];
        }

        /// <summary>
        /// Looks for an image tag first in each picture's title and, only if none was processed
        /// there, in its description (alternative text), then removes the tag text from that
        /// attribute.
        /// </summary>
        private void processImages(List<OpenXmlPart> partsToProcess)
        {
            foreach (Picture picture in this.slideElement.Descendants<Picture>())
            {
                foreach (NonVisualDrawingProperties imageProps in picture.Descendants<NonVisualDrawingProperties>())
                {
                    string innerContent = imageProps.Title;
                    TagBase tagInstance = this.processImageTags(innerContent, picture);
                    if (tagInstance != null)
                    {
                        // Replace removes every copy of the exact tag text from the title.
                        imageProps.Title = innerContent.Replace(tagInstance.tagContents, "");
                        continue;
                    }

                    string alternativeText = imageProps.Description;
                    tagInstance = this.processImageTags(alternativeText, picture);
                    if (tagInstance != null)
                    {
                        imageProps.Description = alternativeText.Replace(tagInstance.tagContents, "");
                    }
                }               
            }

            // Graphic frames are searched too, and their properties are paired with the first
            // Picture inside the frame; frames without a picture are skipped.
            foreach (GraphicFrame image in this.slideElement.Descendants<GraphicFrame>())
            {
                foreach (NonVisualDrawingProperties imageProps in image.Descendants<NonVisualDrawingProperties>())
                {
                    string innerContent = imageProps.Title;
                    Picture picture = image.Descendants<Picture>().FirstOrDefault();
                    if (picture != null)
                    { 
                        TagBase tagInstance = this.processImageTags(innerContent, picture);
                        if (tagInstance != null)
                        {
                            imageProps.Title = innerContent.Replace(tagInstance.tagContents, "");
                            continue;
                        }

                        string alternativeText = imageProps.Description;
                        tagInstance = this.processImageTags(alternativeText, picture);
                        if (tagInstance != null)
                        {
                            imageProps.Description = alternativeText.Replace(tagInstance.tagContents, "");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses and runs the first "&lt;#image" tag in an attribute value. It returns the tag
        /// object, or null when there is no tag; a null value is treated as empty.
        /// </summary>
        private TagBase processImageTags(string contents, Picture picture)
        {
            if (contents == null)
            {
                contents = "";
            }

            string tag = "<#image ";
            if (contents.Contains(tag))
            {
                // The ImageTag receives the picture so it can act on that image; no Text element
                // is involved.
                TagBase tagInstance = new ImageTag(this, context, picture);
                int tagPosition = contents.IndexOf(tag);
                string textBlockFromTag = contents.Substring(tagPosition);

                // First parameter position starts after the begin tag 
                int parPosition = "<#image".Length;
                // Positions here are relative to the substring starting at "<#image"; error
                // messages report them one-based.
                while (textBlockFromTag[parPosition].Equals(' '))
                {
                    parPosition++;
                }

                // Here is the tag analysis
                do
                {
                    // Next is the parameter name
                    int equalSignPos = textBlockFromTag.IndexOf("=", parPosition) - parPosition;
                    if (equalSignPos <= 0)
                    {
                        throw new ContextException("Error in parsing tag (parameter name at position " + (parPosition + 1) + ")",
                            "Related content", textBlockFromTag);
                    }
                    string innerParamName = textBlockFromTag.Substring(parPosition, equalSignPos).Trim();
                    parPosition += innerParamName.Length;
                    innerParamName = innerParamName.Replace("\\\"", "\"");

                        // Then we have an equals sign
                        if (textBlockFromTag[parPosition] != '=')
                    {
                        throw new ContextException("Error in parsing a tag (equals sign is missing at position " + (parPosition + 1) + ")",
                            "Related content", textBlockFromTag);
                    }
                    parPosition++;

                    // It is also checked if the param value will be subjected to pre-evaluation
                    bool isExpression = false;
                    if (textBlockFromTag[parPosition] == '=')
                    {
                        isExpression = true;
                        parPosition++;
                    }

                    // Then we have a starting quotation mark/single quote for the param value
                    if (textBlockFromTag[parPosition] != '\"')
                    {
                        throw new ContextException("Error in parsing a tag (start quotation mark is missing at position " + (parPosition + 1) + ")",
                            "Related content", textBlockFromTag);
                    }
                    parPosition++;

                    // Now we find the end quotation/single quote, which is not preceded
                    // immediately by backslash
                    int posOfEndQuotation = parPosition - 1;
                    do
                    {
                        posOfEndQuotation++;
                        // Escaped double quotes (preceded by a backslash) are passed over when
                        // looking for the closing quote.
                        posOfEndQuotation = textBlockFromTag.IndexOf('\"', posOfEndQuotation);
                        if (posOfEndQuotation < 1)
                        {
                            throw new ContextException("Error in parsing a tag (end quotation mark position at position "
                                + (parPosition + 1) + ")",
                                "Related content", textBlockFromTag);
                        }
                    } while (textBlockFromTag[posOfEndQuotation - 1] == '\\');

                    // Here is the param value
                    if (posOfEndQuotation - parPosition < 0)
                    {
                        throw new ContextException("Error in parsing a tag (parameter value at position " + (parPosition + 1) + ")",
                            "Related content", textBlockFromTag);
                    }
                    string innerParamValue = textBlockFromTag.Substring(parPosition, posOfEndQuotation - parPosition);
                    innerParamValue = innerParamValue.Replace("\\\"", "\"");

                    parPosition = posOfEndQuotation + 1;

                    // A repeated name is rejected, and the error reports the name and its
                    // position.
                    if (tagInstance.parameters.ContainsKey(innerParamName))
                    {
                        throw new ContextException("Error in parsing a tag (parameter \"" + innerParamName + "\" " +
                            "appears at least twice at position " + (parPosition + 1) + ")", "Related content", textBlockFromTag);
                    }

                    object parObject;
                    if (isExpression)
                    {
                        parObject = context.getExpressionEngine().convertToExpression(innerParamValue);
                    }
                    else
                    {
                        parObject = innerParamValue;
                    }
                    tagInstance.parameters.Add(innerParamName, parObject);
                    while (textBlockFromTag.Length > parPosition && textBlockFromTag[parPosition].Equals(' '))
                    {
                        parPosition++;
                    }
                    if (textBlockFromTag.Length <= parPosition)
                    {
                        throw new ContextException("Tag ended prematurely", "Related content", textBlockFromTag);
                    }
                } while (textBlockFromTag[parPosition] != '>');

                tagInstance.tagContents = textBlockFromTag.Substring(0, parPosition + 1);

                // Image tags write no text, so no text element is set.
                tagInstance.textElement = null;

                // The tag is also processed
                if (tagInstance.preEvaluateParameters())
                {
                    tagInstance.processTag();
                }

                return tagInstance;
            }

            return null;
        }

        /// <summary>
        /// Describes the slide as key=value pairs from inputParameters, each value formatted by
        /// presentObjectAsString with the report's date format and joined by ", ", in dictionary
        /// order; process puts this in its error message.
        /// </summary>
        public string getSlideParameters()
        {
            List<string> list = new List<string>();
            foreach (string text in this.inputParameters.Keys)
            {
                list.Add(text + "=" + QPRWSECommonFunctions.presentObjectAsString(this.inputParameters[text], this.report.dateFormat));
            }
            return string.Join(", ", list.ToArray());
        }

        #endregion    
    }
}
