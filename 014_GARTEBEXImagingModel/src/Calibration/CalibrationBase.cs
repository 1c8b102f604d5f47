using System.Collections.Generic;

namespace GARTEBEX.Imaging.Model.Calibration
{
    /// <summary>
    /// A camera calibration: the folder it lives in and the calibration files found there.
    /// </summary>
    public abstract class CalibrationBase
    {
        public string BasePath { get; protected set; }

        public List<string> FileNames { get; protected set; } = new List<string>();
    }

    /// <summary>
    /// A calibration made of files the user names. The file list is copied, so a model copy does
    /// not share it.
    /// </summary>
    public class CustomCalibration : CalibrationBase
    {
        public CustomCalibration(string basePath, List<string> fileNames)
        {
            BasePath = basePath;
            if (fileNames != null)
                FileNames = new List<string>(fileNames);
        }
    }

    /// <summary>
    /// A calibration known by its folder alone.
    /// </summary>
    public class NivoCalibration : CalibrationBase
    {
        public NivoCalibration(string basePath)
        {
            BasePath = basePath;
        }
    }
}
