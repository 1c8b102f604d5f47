/*
 * Read-only result of the container dialog: a certificate, a file-service client, item info and
 * SharePoint host for both source and destination, and a mail-item flag.
 */
namespace QualeVex.Core.Views.ContainerDialog  // Wir brauchen in der Deklaration des Namespace nur einen Teil der Konvention.
{
    public interface IContainerDialogResult
    {
        /// <summary>
        /// All members are get-only, so callers holding this interface can only read the dialog's
        /// choices.
        /// </summary>
        System.Security.Cryptography.X509Certificates.X509Certificate2 Certificate { get; }
        QualeVex.FileService.IFileServiceClient SourceFileServiceClient { get; }
        QualeVex.FileService.IItemInfo SourceItemInfo { get; }
        string SourceSharePointHost { get; }
        QualeVex.FileService.IFileServiceClient DestFileServiceClient { get; }
        QualeVex.FileService.IItemInfo DestItemInfo { get; }
        string DestSharePointHost { get; }
        bool CreateMailItem { get; }
    }
}
