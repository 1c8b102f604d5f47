/*
 * Holds the crack filter file paths and thresholds as two arrays, and can deep-copy both from
 * another instance.
 */
namespace GARTEBEX.Imaging.Model
{
    public class CrackFilteringParameters
    {
        public CrackFilteringParameters()
        {
        }

        public CrackFilteringParameters(CrackFilteringParameters other)
        {
            DeepCloneMembers(other);
        }

        public string[] CrackFilterFilePath { get; set; }

        public double[] CrackFilterThreshold { get; set; }

        private void DeepCloneMembers(CrackFilteringParameters other)
        {
            if (other == null) return;

            // Each array is copied into a new array of the same length, so the copy shares no
            // array with the source. A null source array leaves this one null. Copying the string
            // references is enough, since strings cannot change.
            if (other.CrackFilterFilePath != null)
            {
                CrackFilterFilePath = new string[other.CrackFilterFilePath.Length];

                for (var i = 0; i < CrackFilterFilePath.Length; i++)
                    CrackFilterFilePath[i] = other.CrackFilterFilePath[i];
            }

            if (other.CrackFilterThreshold != null)
            {
                CrackFilterThreshold = new double[other.CrackFilterThreshold.Length];

                for (var i = 0; i < CrackFilterThreshold.Length; i++)
                    CrackFilterThreshold[i] = other.CrackFilterThreshold[i];
            }
        }
    }
}
