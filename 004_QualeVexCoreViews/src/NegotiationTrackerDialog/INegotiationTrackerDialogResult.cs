using System.Xml.Linq;

namespace QualeVex.Core.Views.NegotiationTrackerDialog
{
    /// <summary>
    /// The tracker choices: which party's documents are the originals, the tracker type and the
    /// source and output folders.
    /// </summary>
    public interface INegotiationTrackerDialogResult
    {
        XName OriginalPartyTag { get; }
        XName RevisedPartyTag { get; }
        bool UseFirstPartyOriginals { get; }
        NegotiationTrackerType NegotiationTrackerType { get; }
        string? NegotiationTrackerSourceFolderPath { get; }
        string? NegotiationTrackerOutputFolderPath { get; }
    }
}
