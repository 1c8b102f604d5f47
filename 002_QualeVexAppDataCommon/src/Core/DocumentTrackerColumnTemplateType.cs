namespace QualeVex.Core
{
    /// <summary>
    /// What the document tracker's template column holds.
    /// </summary>
    public enum DocumentTrackerColumnTemplateType
    {
        WordTemplate
    }
}
