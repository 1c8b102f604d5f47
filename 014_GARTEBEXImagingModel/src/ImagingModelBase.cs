/*
 * Holds the calibration, measurement and filtering settings shared by imaging models, and gives
 * subclasses a deep copy of them.
 */
using GARTEBEX.Imaging.Model.Calibration;

namespace GARTEBEX.Imaging.Model
{
    public abstract class ImagingModelBase
    {
        public CalibrationBase CalibrationModel { get; set; }

        public CrackMeasurementParameters CrackMeasurementParameters { get; set; }

        public CrackFilteringParameters CrackFilteringParameters { get; set; }

        public ErrorCodes ErrorCode { get; set; }

        /// <summary>
        /// cloneOnlyUserDefinedCracks is not used here; it is only passed along to subclasses.
        /// ErrorCode is not copied.
        /// </summary>
        protected virtual void DeepCloneMembers(ImagingModelBase other, bool cloneOnlyUserDefinedCracks)
        {
            if (other == null) return;

            if (other.CrackMeasurementParameters != null)
                CrackMeasurementParameters = new CrackMeasurementParameters(other.CrackMeasurementParameters);

            if (other.CrackFilteringParameters != null)
                CrackFilteringParameters = new CrackFilteringParameters(other.CrackFilteringParameters);

            // The calibration is rebuilt by its runtime type. A CustomCalibration is rebuilt from
            // its base path and file names, and a NivoCalibration from its base path only. Any
            // other type becomes a CustomCalibration built from the base class's path and names.
            // Because of the early returns, this block must stay last, or later copy steps would
            // be skipped.
            if (other.CalibrationModel != null)
            {
                var otherCustom = other.CalibrationModel as CustomCalibration;
                if (otherCustom != null)
                {
                    CalibrationModel = new CustomCalibration(otherCustom.BasePath, otherCustom.FileNames);
                    return;
                }

                var otherNivo = other.CalibrationModel as NivoCalibration;
                if (otherNivo != null)
                {
                    CalibrationModel = new NivoCalibration(otherNivo.BasePath);
                    return;
                }
                
                CalibrationModel = new CustomCalibration(other.CalibrationModel.BasePath,
                    other.CalibrationModel.FileNames);
            }
        }
    }
}
