/*
 * Holds the stitching inputs: source image paths, output size and extension, sensor and focal
 * values, calibration, cache limits and homographies. The defaults are a .png extension, a 1000 by
 * 1000 output, an output.txt log path and 720000000 for each cache limit. There is no copy logic,
 * so assigned lists and arrays are shared.
 */
using System.Collections.Generic;
using GARTEBEX.Imaging.Model.Calibration;

namespace GARTEBEX.Imaging.Model
{
    public class StitchingModel
    {
        public List<string> OriginalImagePaths { get; set; }

        public string StitchingExtension { get; set; } = ".png";

        public int OutputWidth { get; set; } = 1000;

        public int OutputHeight { get; set; } = 1000;

        public string LoggerPath { get; set; } = "output.txt";

        public CalibrationBase CalibrationModel { get; set; }

        public double FocalLengthMeter { get; set; }

        public double SensorWidthMeter { get; set; }

        public double SensorHeightMeter { get; set; }

        public double SensorWidthPixel { get; set; }

        public double SensorHeightPixel { get; set; }

        public uint WarpedImageCacheMemoryLimit { get; set; } = 720000000;

        public uint ImageCacheMemoryLimit { get; set; } = 720000000;

        public string StitchingFileName { get; set; }

        public bool OutputMajorPlaneOnly { get; set; }

        public double[][] Homographies { get; set; }
    }
}
