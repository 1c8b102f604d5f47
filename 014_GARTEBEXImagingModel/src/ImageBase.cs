/*
 * Holds the size, file name, error code and crack lists shared by the image types, plus a copy
 * step for subclasses.
 */
using System.Collections.Generic;

namespace GARTEBEX.Imaging.Model
{
    public abstract class ImageBase
    {
        public ErrorCodes ErrorCode { get; set; }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public string FileName { get; set; }

        public List<Crack> Cracks { get; set; } = new List<Crack>();

        public List<uint> FalseCracksSerialNumber { get; set; } = new List<uint>();

        /// <summary>
        /// Copies the size, the file name and a new list of false-crack serial numbers. ErrorCode
        /// and Cracks are not copied here, so Cracks stays a fresh empty list unless filled later,
        /// as OrthographicImage.CopyCracks does. A null source list leaves this image's own empty
        /// list in place.
        /// </summary>
        protected virtual void DeepCloneMembers(ImageBase other)
        {
            if (other == null )
                return;

            HeightPixels = other.HeightPixels;
            FileName = other.FileName;
            WidthPixels = other.WidthPixels;
            HeightPixels = other.HeightPixels;

            if (other.FalseCracksSerialNumber != null)
                FalseCracksSerialNumber = new List<uint>(other.FalseCracksSerialNumber);
        }
    }
}
