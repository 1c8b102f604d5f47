/*
 * Adds to the measurement settings a list of orthographic image ids, empty by default. It declares
 * no copy constructor of its own.
 */
using System.Collections.Generic;

namespace GARTEBEX.Imaging.Model
{
    public class WebCrackMeasurementParameters : CrackMeasurementParameters
    {
        public List<uint> OrthographicImageIdsToMeasure { get; set; } = new List<uint>();
    }
}
