using System;
using System.Threading;
using System.Threading.Tasks;
using QualeVex.Core.Views.ProgressDialog;
using QualeVex.FileService;
using QualeVex.FileService.Microsoft365.SharePoint;

namespace QualeVex.Core.Views.ContainerDialog
{
    internal static class SharePointDomainExtensions
    {
        /// <summary>
        /// Signs the user in to the domain behind the progress dialog. True means abort: the user
        /// cancelled. A null or signed-in domain needs nothing; a failed sign-in is left to the
        /// SharePoint view model, which offers to drop the domain when it loads.
        /// </summary>
        public static async Task<bool> AuthenticateAsync(this SharePointDomain domain,
            IAuthenticationProviderFactory authenticationProviderFactory, CancellationToken cancellationToken,
            IProgress<ProgressMessage> progress)
        {
            if (domain == null || domain.IsUserAuthenticated)
                return false;
            progress?.Report("Signing in to " + domain.Host + " ...", " ", 0, 0);
            try
            {
                await domain.AuthenticateUserAsync(authenticationProviderFactory, cancellationToken);
            }
            catch (Exception)
            {
                // A cancelled or failed sign-in leaves the domain signed out.
            }
            return cancellationToken.IsCancellationRequested;
        }
    }
}
