/*
 * Collects the overall error code and the per-image results of a total-station imaging run.
 */
using System.Collections.Generic;
using System.Linq;

namespace GARTEBEX.Imaging.Model
{
    public class TotalStationImagingResult
    {
        public ErrorCodes ErrorCode { get; set; }

        /// <summary>
        /// True when the overall code or any image result is not Success. With no image results, it
        /// depends on ErrorCode alone.
        /// </summary>
        public bool ResultedInError => ErrorCode != ErrorCodes.Success || TotalStationImageResults.Any(t => t.ErrorCode != ErrorCodes.Success);

        public List<TotalStationImageResult> TotalStationImageResults { get; set; } = new List<TotalStationImageResult>();
    }
}
