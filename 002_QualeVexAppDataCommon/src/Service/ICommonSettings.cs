using QualeVex.Core;

namespace QualeVex.AppData.Common.Service
{
    /// <summary>
    /// The user's settings shared by the add-ins' dialogs: container signing and negotiation tracker choices.
    /// </summary>
    public interface ICommonSettings
    {
        string CertificateThumbprint { get; set; }
        bool CreateMailItem { get; set; }

        FolderType ContainerSourceFolderType { get; set; }
        string ContainerSourceFolderPath { get; set; }
        string ContainerSourceSharePointHost { get; set; }
        FolderType ContainerDestFolderType { get; set; }
        string ContainerDestFolderPath { get; set; }
        string ContainerDestSharePointHost { get; set; }

        string GetSharePointDomainsPath(string userId);
        string GetContainerSourceSharePointDomainsPath(string userId);
        string GetContainerDestSharePointDomainsPath(string userId);

        bool NegotiationTrackerUsesFirstPartyOriginals { get; set; }
        NegotiationTrackerType NegotiationTrackerType { get; set; }
        string NegotiationTrackerSourceFolderPath { get; set; }
        string NegotiationTrackerOutputFolderPath { get; set; }

        void Save();
    }
}
