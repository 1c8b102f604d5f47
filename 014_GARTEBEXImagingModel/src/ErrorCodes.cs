namespace GARTEBEX.Imaging.Model
{
    /// <summary>
    /// Outcome of an imaging job, set on models, images and results. Success is the default value;
    /// any other code comes from the engine that runs the job.
    /// </summary>
    public enum ErrorCodes
    {
        Success = 0
    }
}
