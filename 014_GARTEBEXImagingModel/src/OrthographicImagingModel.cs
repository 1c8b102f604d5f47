/*
 * Models a set of orthographic images with their stitching layout and a DisconnectedImages array,
 * and deep-copies all of it from another model. The copy runs the base copy of settings and
 * calibration first. It then rebuilds every image by its type and copies its cracks, optionally
 * keeping only user-defined ones. Finally it copies the array and the layout into new objects.
 */
using System;
using System.Collections.Generic;

namespace GARTEBEX.Imaging.Model
{
    public sealed class OrthographicImagingModel : ImagingModelBase
    {
        public List<OrthographicImage> OrthographicImages { get; set; } = new List<OrthographicImage>();

        public OrthographicImagingModel()
        {
        }

        public OrthographicImagingModel(OrthographicImagingModel other, bool cloneOnlyUserDefinedCracks)
        {
            DeepCloneMembers(other, cloneOnlyUserDefinedCracks);
        }

        public int[] DisconnectedImages { get; set; }

        public StitchingLayout StitchingLayout { get; set; }

        protected override void DeepCloneMembers(ImagingModelBase otherBase, bool cloneOnlyUserDefinedCracks)
        {
            if (otherBase == null)
                return;

            base.DeepCloneMembers(otherBase, cloneOnlyUserDefinedCracks);

            var other = otherBase as OrthographicImagingModel;
            if (other == null)
                return;

            if (other.OrthographicImages != null)
            {
                OrthographicImages = new List<OrthographicImage>(other.OrthographicImages.Count);
                foreach (var image in other.OrthographicImages)
                {
                    OrthographicImage newImage;
                    // A NonStitchedOrthographicImage keeps its type and its mask, while any other
                    // non-null entry becomes a plain OrthographicImage. A null entry fails the
                    // type test, reaches the else branch and is skipped, so the copied list can be
                    // shorter than the source.
                    var nonStitched = image as NonStitchedOrthographicImage;
                    if (nonStitched != null)
                    {
                        newImage = new NonStitchedOrthographicImage(nonStitched);
                    }
                    else
                    {
                        if (image == null)
                            continue;

                        newImage = new OrthographicImage(image);
                    }

                    // Cracks are copied here because the image copy constructors leave Cracks
                    // empty.
                    newImage.CopyCracks(image, cloneOnlyUserDefinedCracks);
                    OrthographicImages.Add(newImage);
                }
            }

            if (other.DisconnectedImages != null)
            {
                DisconnectedImages = new int[other.DisconnectedImages.Length];
                Array.Copy(other.DisconnectedImages, DisconnectedImages, DisconnectedImages.Length);
            }

            if (other.StitchingLayout != null)
                StitchingLayout = new StitchingLayout(other.StitchingLayout);
        }
    }
}
