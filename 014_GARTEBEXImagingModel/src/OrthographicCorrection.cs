/*
 * Holds the inputs for an orthographic correction, along with the orthographic image type.
 * OrthographicImage copies its grid corners, row, column, id and calibration folder through the
 * ImageBase copy chain. Its cracks are copied separately by CopyCracks, which callers run after
 * the copy constructor.
 */
using System.Collections.Generic;
using System.Linq;
using GARTEBEX.Imaging.Model.Geometry;

namespace GARTEBEX.Imaging.Model
{
    public class OrthographicCorrectionParameters
    {
        public TotalStationCameraParameters Camera { get; set; }

        public Point3D Center { get; set; }

        /// <summary>
        /// Plane is a struct, so reading this property returns a copy; to change it, assign a whole
        /// Plane.
        /// </summary>
        public Plane ProjectedPlane { get; set; }

        public string OriginalImagePath { get; set; }

        public string OrthoImagePath { get; set; }

        public double HorizontalAngle { get; set; }

        public double VerticalAngle { get; set; }

        public double BackSightAngle { get; set; }
    }

    public class OrthographicImage : ImageBase
    {
        public OrthographicImage()
        {
        }

        public OrthographicImage(OrthographicImage other)
        {
            DeepCloneMembers(other);
        }

        public Point3D UpperLeftGrid { get; set; }

        public Point3D UpperRightGrid { get; set; }

        public Point3D LowerLeftGrid { get; set; }

        public Point3D LowerRightGrid { get; set; }

        public uint Id { get; set; }

        public string CalibrationFolder { get; set; }

        public int Row { get; set; }

        public int Column { get; set; }

        /// <summary>
        /// Returns null here; NonStitchedOrthographicImage overrides it to return its stored mask.
        /// </summary>
        public virtual bool[][] GetMask()
        {
            return null;
        }

        /// <summary>
        /// Corner points are assigned as they stand. A source of another ImageBase type fills only
        /// the base fields.
        /// </summary>
        protected override void DeepCloneMembers(ImageBase otherBase)
        {
            if (otherBase == null) return;

            base.DeepCloneMembers(otherBase);

            var other = otherBase as OrthographicImage;
            if (other != null)
            {
                Column = other.Column;
                Row = other.Row;
                CalibrationFolder = other.CalibrationFolder;
                Id = other.Id;
                LowerRightGrid = other.LowerRightGrid;
                LowerLeftGrid = other.LowerLeftGrid;
                UpperRightGrid = other.UpperRightGrid;
                UpperLeftGrid = other.UpperLeftGrid;
            }
        }

        public void CopyCracks(OrthographicImage other, bool onlyUserDefinedCracks)
        {
            if (other == null)
                return;

            // This replaces the list outright, so any cracks this image held before are dropped.
            // The capacity is the source count even when filtering keeps fewer.
            Cracks = new List<Crack>(other.Cracks.Count);

            // With onlyUserDefinedCracks true, a source with three cracks, one of which has
            // IsUserDefined set, yields a list of one. Each kept crack is rebuilt through the
            // Crack copy constructor.
            var cracks = !onlyUserDefinedCracks ? other.Cracks : other.Cracks.Where(c => c.IsUserDefined);
            foreach (var crack in cracks)
            {
                Cracks.Add(new Crack(crack));
            }
        }
    }
}
