namespace QualeVex.Core
{
    /// <summary>
    /// How the negotiation tracker pairs original and revised documents.
    /// </summary>
    public enum NegotiationTrackerType
    {
        ByDocId
    }
}
