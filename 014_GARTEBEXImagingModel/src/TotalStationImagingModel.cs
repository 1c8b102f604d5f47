/*
 * Holds the total-station camera, images, measurement areas, overlap and reference points for an
 * imaging run. Unlike ImageBase, its lists start null, and it declares no copy constructor.
 */
using System.Collections.Generic;
using GARTEBEX.Imaging.Model.Geometry;

namespace GARTEBEX.Imaging.Model
{
    public sealed class TotalStationImagingModel : ImagingModelBase
    {
        public TotalStationCameraParameters TotalStationCameraModel { get; set; }

        public List<TotalStationImage> StationImages { get; set; }

        public List<MeasurementArea> MeasurementArea { get; set; }

        public double ImageOverlap { get; set; }

        public Point3D CalculationPoint { get; set; }

        public List<Point3D> KnownPoints { get; set; }

        public double StationHeight { get; set; }
    }
}
