/*
 * Holds crack measurement settings, with defaults of 2.0 for MaxWidth and 30 for
 * CrackSegmentLength, and copies all six settings from another instance.
 */
namespace GARTEBEX.Imaging.Model
{
    public class CrackMeasurementParameters
    {
        public double MaxWidth { get; set; } = 2.0d;

        public int CrackSegmentLength { get; set; } = 30;

        public CrackMeasurementParameters()
        {
        }

        public CrackMeasurementParameters(CrackMeasurementParameters other)
        {
            // With a null source the field initializers still stand, so MaxWidth is 2.0,
            // CrackSegmentLength is 30, and the rest are zero or false.
            DeepCloneMembers(other);
        }

        public int DetectionSensitivity { get; set; }

        public bool UseLowLightMode { get; set; }

        public bool ExtendMeasurementRange { get; set; }


        public double MinWidth { get; set; }

        private void DeepCloneMembers(CrackMeasurementParameters other)
        {
            if (other == null) return;

            DetectionSensitivity = other.DetectionSensitivity;
            UseLowLightMode = other.UseLowLightMode;
            ExtendMeasurementRange = other.ExtendMeasurementRange;
            MaxWidth = other.MaxWidth;
            MinWidth = other.MinWidth;
            CrackSegmentLength = other.CrackSegmentLength;
        }
    }
}
