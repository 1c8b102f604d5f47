using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace QualeVex.FileService
{
    /// <summary>
    /// The host's Microsoft 365 sign-in: it makes a provider for one SharePoint domain, which signs
    /// the user in (interactively where it must) and adds the access token to each request.
    /// </summary>
    public interface IAuthenticationProviderFactory
    {
        IAuthenticationProvider CreateAuthenticationProvider(Uri domainUri);
    }

    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request, CancellationToken cancellationToken);
    }
}
