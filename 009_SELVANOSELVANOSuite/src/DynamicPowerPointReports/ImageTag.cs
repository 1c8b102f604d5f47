/*
 * Replaces a slide picture's image with the image data from the "imagedata" parameter, then crops
 * it, sizes it and optionally centers it in the picture's old frame. The constructor records the
 * picture and the parameter lists that TagBase's getters use. processTag decodes the data,
 * re-encodes it as PNG and crops it. It then stores the image's metrics in expressionArguments
 * before reading dpi, scaling, maxwidth and maxheight, which are evaluated late and so can use
 * those metrics. Only after the size and the picture's parts are worked out are the offset,
 * extents and image bytes written.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using Ap = DocumentFormat.OpenXml.ExtendedProperties;
using A = DocumentFormat.OpenXml.Drawing;
using DrawingImage = System.Drawing.Image;
using System.Globalization;

namespace SELVANO.SELVANOSuite.DynamicPowerPointReports
{
    /// <summary>
    /// Implements a processor for the image tag
    /// </summary>
    public class ImageTag : TagBase
    {
        /// <summary>
        /// The picture shape whose blip, offset and extents are edited, and which is removed when
        /// the tag is not visible.
        /// </summary>
        private DocumentFormat.OpenXml.Presentation.Picture picture;


        /// <summary>
        /// Initializes the tag
        /// </summary>
        /// <param name="slide">The slide where the tag is located</param>
        /// <param name="context">The web service context</param>
        /// <param name="picture">The picture context</param>
        public ImageTag(PowerPointSlide slide, DynamicPowerPointReportsContext context, DocumentFormat.OpenXml.Presentation.Picture picture) : base (slide, context)
        {
            this.picture = picture;

            //Required attributes
            mandatoryParameters = new string[] { };
            // Because imagedata is mandatory and non-empty, getParameterAsObject throws if it is
            // missing or if its expression evaluates to null or an empty string.
            mandatoryNonEmptyParameters = new string[] { "imagedata" };

            //Optional attributes and their default values
            optionalParameters = new string[] { "dpi", "scaling", "maxwidth", "maxheight", "crop", "backgroundcolor", "croptop", "cropright", "cropbottom", "cropleft", "centerhorizontally", "centervertically", TagBase.VISIBLE_PARAMETER };
            // Defaults match optionalParameters by index, with 13 entries each. The null defaults
            // for the four sizing parameters turn into NaN below, which means "no limit" or "use
            // the image's own resolution".
            optionalParametersDefaultValues = new string[] { null, null, null, null, "false", "FFFFFF", "0", "0", "0", "0", "false", "false", "true" };

            //Parameters that are evaluated after the tag have been contents added - usually because they generate subtags
            postProcessingParameters = new string[] { "dpi", "scaling", "maxwidth", "maxheight" };
        }

        /// <summary>
        /// Handle the actual image tag implementation
        /// </summary>
        public override void processTag()
        {
            try
            {
                //Getting the image
                DataFile imageBytes = getParameterAsDataFile("imagedata");

                //Cropping the image
                bool crop = getParameterAsBoolean("crop");
                string backgroundColorString = getParameterAsString("backgroundcolor");
                // Each margin goes through getParameterAsInteger, which throws on an empty or
                // non-integer value. These reads come before the visibility check, so a bad margin
                // fails even for a hidden tag.
                int cropt = getParameterAsInteger("croptop");
                int cropr = getParameterAsInteger("cropright");
                int cropb = getParameterAsInteger("cropbottom");
                int cropl = getParameterAsInteger("cropleft");

                //Horizontal and/or vertical centering
                bool centerh = getParameterAsBoolean("centerhorizontally");
                bool centerv = getParameterAsBoolean("centervertically");

                //Setting the visibility (needed if this element is not being processed because of iteration)
                if (!this.getParameterAsBoolean(TagBase.VISIBLE_PARAMETER))
                {
                    //Remove the image
                    picture.Remove();
                    // Returns before the image data is checked, so a hidden tag never needs valid
                    // image data.
                    return;
                }

                System.Drawing.Bitmap image = null;
                System.IO.MemoryStream stream = null;

                //If an image cannon be read at all we place an error message
                if (imageBytes == null || imageBytes.size() == 0)
                {
                    // The placeholder keeps its original image; the message is only logged and
                    // appended to the picture's description.
                    string message = "No image was fetched from attribute \"imagedata\"";
                    context.getLogger().writeLog(message, LogLevel.Error);
                    placeErrorMessage(message);
                    return;
                }

                // The data is decoded into a Bitmap and saved again as PNG into a new stream, so
                // the bytes fed to the image part at the end are always PNG.
                stream = new System.IO.MemoryStream(imageBytes.getData());
                image = (System.Drawing.Bitmap)DrawingImage.FromStream(stream);
                stream = new System.IO.MemoryStream();
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // The stream is rewound after every save so that the next save and FeedData start
                // at byte 0.
                stream.Position = 0;

                if (crop)
                {
                    // Only six hex digits with no '#' are accepted. "FFFFFF" becomes red, green
                    // and blue 255, 255, 255.
                    if (!Regex.IsMatch(backgroundColorString, @"^[0-9a-fA-F]{6}$"))
                        throw new Exception("Attribute backgroundcolor is not defined properly");

                    string backgroundColorStringRed = backgroundColorString.Substring(0, 2);
                    string backgroundColorStringGreen = backgroundColorString.Substring(2, 2);
                    string backgroundColorStringBlue = backgroundColorString.Substring(4, 2);
                    var backgroundColor = System.Drawing.Color.FromArgb(
                              int.Parse(backgroundColorStringRed,
                                    System.Globalization.NumberStyles.HexNumber),
                            int.Parse(backgroundColorStringGreen,
                                    System.Globalization.NumberStyles.HexNumber),
                            int.Parse(backgroundColorStringBlue,
                                    System.Globalization.NumberStyles.HexNumber));
                    image = QPRWSECommonFunctions.cropSingleColorMarginsFromImage(image, backgroundColor);
                    // A null result returns before any extents or image data change, so the
                    // placeholder is left as it was.
                    if (image == null)
                        return; //Image height zero, placeholder is not changed
                    image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    stream.Position = 0;
                }
                // Fixed cropping runs only when at least one margin is positive; with the defaults
                // of "0" it is skipped.
                if (cropt > 0 || cropr > 0 || cropb > 0 || cropl > 0)
                {
                    image = QPRWSECommonFunctions.cropImage(image, cropt, cropr, cropb, cropl);
                    if (image == null)
                        return; //Image height zero, placeholder is not changed
                    image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    stream.Position = 0;
                }

                // These values are stored before the post-processing parameters are read below, so
                // an expression such as a maxwidth formula can refer to width, height or dpi.
                expressionArguments["width"] = image.Width;
                expressionArguments["height"] = image.Height;
                expressionArguments["horizontaldpi"] = Convert.ToDouble(image.HorizontalResolution, CultureInfo.InvariantCulture);
                expressionArguments["verticaldpi"] = Convert.ToDouble(image.VerticalResolution, CultureInfo.InvariantCulture);
                expressionArguments["format"] = new System.Drawing.ImageFormatConverter().ConvertToString(image.RawFormat).ToLower();

                //Fetch the parameters
                var dpiObj = getParameterAsObject("dpi");
                // A missing or null dpi becomes NaN, and the image's own resolution is then used
                // in the size calculation.
                double dpi = (dpiObj == null ? double.NaN : Convert.ToDouble(dpiObj, CultureInfo.InvariantCulture));
                expressionArguments["dpi"] = dpi;

                var maxwidthObj = getParameterAsObject("maxwidth");
                double maxwidth = (maxwidthObj == null ? double.NaN : Convert.ToDouble(maxwidthObj, CultureInfo.InvariantCulture));
                expressionArguments["maxwidth"] = maxwidth;

                var maxheightObj = getParameterAsObject("maxheight");
                double maxheight = (maxheightObj == null ? double.NaN : Convert.ToDouble(maxheightObj, CultureInfo.InvariantCulture));
                expressionArguments["maxheight"] = maxheight;

                var scalingObj = getParameterAsObject("scaling");
                double scaling = (scalingObj == null ? double.NaN : Convert.ToDouble(scalingObj, CultureInfo.InvariantCulture));
                expressionArguments["scaling"] = scaling;

                //Calculate the actual desired width and height of the images in centimeters
                double width = image.Width / ((double.IsNaN(dpi) ? image.HorizontalResolution : dpi) / 2.54);
                // Pixels divided by dots per centimeter gives centimeters. For example, 300 px at
                // 96 dpi is 300 / (96 / 2.54) = 7.9375 cm.
                double height = image.Height / ((double.IsNaN(dpi) ? image.VerticalResolution : dpi) / 2.54);

                //Handling scaling
                if (!double.IsNaN(scaling))
                {
                    // Scaling is a percentage that shrinks the limits, not the image. With
                    // maxwidth 10 and scaling 50 the limit becomes 5 cm. A NaN limit stays NaN, so
                    // scaling alone has no effect.
                    maxwidth *= scaling / 100.0;
                    maxheight *= scaling / 100.0;
                }
                //Resizing the image so that it will fit the maxwidth or maxheight
                if (!double.IsNaN(maxwidth) && maxwidth < width)
                {
                    // Keeps the aspect ratio. A 20 × 10 cm image with maxwidth 5 becomes 5 × 2.5
                    // cm. The height limit is then checked against the reduced height, so both
                    // limits hold, and smaller images are never enlarged.
                    height = (height * maxwidth) / width;
                    width = maxwidth;
                }
                if (!double.IsNaN(maxheight) && maxheight < height)
                {
                    width = (width * maxheight) / height;
                    height = maxheight;
                }

                //Insert the image to the slide
                if (picture.Elements<DocumentFormat.OpenXml.Presentation.BlipFill>().Count() == 0)
                    throw new Exception("Picture BlipFill element was not found. There is something wrong with the picture");

                DocumentFormat.OpenXml.Presentation.BlipFill blipFill = picture.Elements<DocumentFormat.OpenXml.Presentation.BlipFill>().First();
                if (blipFill.Elements<A.Blip>().Count() == 0)
                    throw new Exception("Picture Blip element was not found. There is something wrong with the picture");

                A.Blip blip = blipFill.Elements<A.Blip>().First();
                // The Embed relationship id links the blip to the slide part's image part, and
                // that part's data is replaced at the end.
                string relationshipId = (string)blip.Embed;

                var imagePart = (ImagePart)slide.slideElement.SlidePart.GetPartById(relationshipId);

                if (imagePart == null)
                    throw new Exception("Image part with id \"" + relationshipId + "\" was not found");

                // When the report uses the same image part more than once, a new PNG part is added
                // and the blip is pointed at it, so other pictures sharing the original part keep
                // their image.
                if (slide.report.imageReuseCount(imagePart.Uri) > 1)
                {
                    imagePart = slide.slideElement.SlidePart.AddImagePart(ImagePartType.Png);
                    blip.Embed = slide.slideElement.SlidePart.GetIdOfPart(imagePart);
                }


                if (picture.Elements<DocumentFormat.OpenXml.Presentation.ShapeProperties>().Count() == 0)
                    throw new Exception("Picture ShapeProperties element was not found. There is something wrong with the picture");

                DocumentFormat.OpenXml.Presentation.ShapeProperties properties = picture.Elements<DocumentFormat.OpenXml.Presentation.ShapeProperties>().First();
                if (properties.Elements<Transform2D>().Count() == 0)
                    throw new Exception("Picture Transform2D element was not found. There is something wrong with the picture");
                if (properties.Elements<Transform2D>().First().Elements<Extents>().Count() == 0)
                    throw new Exception("Picture Extents element was not found. There is something wrong with the picture");

                //Length value in Open XML is in EMUs where 1 inch = 914 400 EMU      --> 1 cm = 360 000 EMU
                //http://stackoverflow.com/questions/1341930/pixel-to-centimeter
                double cmWidthEMU = Math.Round(width * 360000);
                double cmHeightEMU = Math.Round(height * 360000);

                // Moves the offset by half of (old extent − new extent), so the picture's center
                // stays where it was. For example, an old Cx of 3 600 000 and a new one of 2 857
                // 500 shifts X by 371 250. This must run before the extents are overwritten,
                // because it reads the old Cx and Cy.
                if (centerh)
                    picture.Descendants<Offset>().First().X = picture.Descendants<Offset>().First().X + (int)((((long)picture.Descendants<Extents>().First().Cx) - cmWidthEMU) / 2.0);
                if (centerv)
                    picture.Descendants<Offset>().First().Y = picture.Descendants<Offset>().First().Y + (int)((((long)picture.Descendants<Extents>().First().Cy) - cmHeightEMU) / 2.0);


                // The first Extents and Offset descendants are taken to be the picture's own
                // frame.
                picture.Descendants<Extents>().First().Cx = (int)cmWidthEMU;
                picture.Descendants<Extents>().First().Cy = (int)cmHeightEMU;



                // The image bytes are written last, after every structure check that can throw, so
                // a failed tag does not replace the image bytes.
                imagePart.FeedData(stream);


            }
            catch(Exception e)
            {
                // Any failure, including those from the parameter getters, is rethrown with the
                // tag's text so the faulty tag can be identified.
                throw new ContextException(null, "Tag", this.tagContents, e);
            }
        }

        private void placeErrorMessage(string message)
        {
            // The message is appended to the description of every NonVisualDrawingProperties under
            // the picture. If a description was null, the text starts with " Error message: ".
            foreach (DocumentFormat.OpenXml.Presentation.NonVisualDrawingProperties nonVisualDrawingProperties in picture.Descendants<DocumentFormat.OpenXml.Presentation.NonVisualDrawingProperties>())
            {
                nonVisualDrawingProperties.Description = (StringValue) (((string)nonVisualDrawingProperties.Description) + " Error message: " + message);
            }
        }
        
    }
}
