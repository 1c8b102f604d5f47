/*
 * Holds total-station data: measurement angles and distance, camera sensor parameters, station
 * images and their results, and the orthographic image type that carries a mask. Both image types
 * extend the ImageBase copy chain. Each DeepCloneMembers override calls its base first and then
 * copies its own members only when the source has the matching type. Neither copies Cracks, which
 * stay empty in a copy.
 */
using System.Collections.Generic;
using GARTEBEX.Imaging.Model.Geometry;

namespace GARTEBEX.Imaging.Model
{
    public class MeasurementArea
    {
        public double HorizontalAngle { get; set; }

        public double VerticalAngle { get; set; }

        public double SlopeDistance { get; set; }
    }

    public class NonStitchedOrthographicImage : OrthographicImage
    {
        public NonStitchedOrthographicImage()
        {
        }

        public NonStitchedOrthographicImage(NonStitchedOrthographicImage other)
        {
            // The parameterless OrthographicImage constructor runs first, so the copy is made
            // once, through this type's override. That override then calls the OrthographicImage
            // and ImageBase steps.
            DeepCloneMembers(other);
        }

        public bool[][] Mask { get; set; }

        /// <summary>
        /// Returns the stored array itself, so changes made through it alter this image's mask.
        /// </summary>
        public override bool[][] GetMask()
        {
            return Mask;
        }

        protected override void DeepCloneMembers(ImageBase otherBase)
        {
            if (otherBase == null) return;

            base.DeepCloneMembers(otherBase);

            var other = otherBase as NonStitchedOrthographicImage;
            if (other == null) return;

            // Every row is copied into a new array of the same length. A null row stays null, and
            // a null Mask leaves this one null. For example, source rows of length 3, null and 2
            // give a copy with the same shapes.
            if (other.Mask != null)
            {
                Mask = new bool[other.Mask.Length][];
                for (int i = 0; i < other.Mask.Length; i++)
                {
                    if (other.Mask[i] != null)
                    {
                        Mask[i] = new bool[other.Mask[i].Length];
                        System.Array.Copy(other.Mask[i], Mask[i], Mask[i].Length);
                    }
                }
            }
        }
    }

    public class TotalStationCameraParameters
    {
        public double FocalLengthActualMeters { get; set; }

        public double FocalLengthBaseMeters { get; set; }

        public double MagnificationRatio { get; set; }

        public double SensorHeightMeters { get; set; }

        public double SensorOffsetXPixels { get; set; }

        public double SensorOffsetYPixels { get; set; }

        public double SensorRollDegrees { get; set; }

        public double SensorWidthMeters { get; set; }

        public int SensorWidthPixels { get; set; }

        public int SensorHeightPixels { get; set; }
    }

    public class TotalStationImage : ImageBase
    {
        public Point3D StationPosition { get; set; }

        public int ImageIndex { get; set; }

        public int StationID { get; set; }

        public double HorizontalAngle { get; set; }

        public double VerticalAngle { get; set; }

        public double XTiltDegrees { get; set; }

        public double YTiltDegrees { get; set; }

        public double Distance { get; set; }

        /// <summary>
        /// Defaults to true, and the copy constructor carries the source's value over.
        /// </summary>
        public bool CreateOrthoImage { get; set; } = true;

        public Point3D UpperLeftSurvey { get; set; }

        public Point3D LowerLeftSurvey { get; set; }

        public string OrthoImageName { get; set; }

        public System.Guid ID { get; set; }

        public TotalStationImage()
        {
        }

        /// <summary>
        /// Takes any ImageBase. A source that is not a TotalStationImage fills only the base
        /// fields, leaving CreateOrthoImage true and the rest at their defaults.
        /// </summary>
        public TotalStationImage(ImageBase other)
        {
            DeepCloneMembers(other);
        }

        protected override void DeepCloneMembers(ImageBase otherBase)
        {
            if (otherBase == null) return;

            base.DeepCloneMembers(otherBase);

            var other = otherBase as TotalStationImage;
            if (other != null)
            {
                ID = other.ID;
                OrthoImageName = other.OrthoImageName;
                CreateOrthoImage = other.CreateOrthoImage;
                LowerLeftSurvey = other.LowerLeftSurvey;
                UpperLeftSurvey = other.UpperLeftSurvey;
                StationPosition = other.StationPosition;
                ImageIndex = other.ImageIndex;
                StationID = other.StationID;
                HorizontalAngle = other.HorizontalAngle;
                VerticalAngle = other.VerticalAngle;
                XTiltDegrees = other.XTiltDegrees;
                YTiltDegrees = other.YTiltDegrees;
                Distance = other.Distance;
            }
        }
    }

    public class TotalStationImageResult
    {
        public TotalStationImage StationImage { get; set; }

        public ErrorCodes ErrorCode { get; set; }

        /// <summary>
        /// Starts as an empty list of its own, separate from any list on StationImage.
        /// </summary>
        public List<Crack> Cracks { get; set; } = new List<Crack>();
    }
}
