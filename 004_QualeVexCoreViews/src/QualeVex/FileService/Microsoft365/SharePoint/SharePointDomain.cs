using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace QualeVex.FileService.Microsoft365.SharePoint
{
    /// <summary>
    /// A SharePoint host such as contoso.sharepoint.com, reached through Microsoft Graph once the
    /// user has signed in to it. Its children are its sites by server-relative path, "/" being the
    /// root site.
    /// </summary>
    public class SharePointDomain : SharePointItem<SharePointSite>
    {
        private static readonly HttpClient Http = new HttpClient();
        private IAuthenticationProvider _authenticationProvider;

        public SharePointDomain(string host) : base(host)
        {
        }

        public string Host => Name;

        public override Uri Uri => new Uri("https://" + Host + "/");

        public override bool IsUserAuthenticated => _authenticationProvider != null;

        /// <summary>
        /// The Microsoft Graph endpoint; the environment variable QUALEVEX_GRAPH_URI points it
        /// elsewhere.
        /// </summary>
        public static Uri GraphUri =>
            new Uri(Environment.GetEnvironmentVariable("QUALEVEX_GRAPH_URI") ?? "https://graph.microsoft.com/v1.0/");

        /// <summary>
        /// Signs in through the host's provider and reads the root site to prove it; throws when
        /// either fails.
        /// </summary>
        public async Task AuthenticateUserAsync(IAuthenticationProviderFactory authenticationProviderFactory,
            CancellationToken? cancellationToken)
        {
            if (authenticationProviderFactory == null)
                throw new ArgumentNullException(nameof(authenticationProviderFactory));
            var provider = authenticationProviderFactory.CreateAuthenticationProvider(Uri);
            await GetAsync(provider, SiteAddress("/"), cancellationToken ?? CancellationToken.None);
            _authenticationProvider = provider;
            RaisePropertyChanged(nameof(IsUserAuthenticated));
        }

        internal Task<JObject> GetAsync(string address) =>
            GetAsync(_authenticationProvider ?? throw new InvalidOperationException("Not signed in to " + Host + "."),
                address, CancellationToken.None);

        private static async Task<JObject> GetAsync(IAuthenticationProvider provider, string address,
            CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Get, new Uri(GraphUri, address)))
            {
                await provider.AuthenticateRequestAsync(request, cancellationToken);
                using (var response = await Http.SendAsync(request, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    return JObject.Parse(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Graph's address of a site: the host for the root site, else host:path:.
        /// </summary>
        internal string SiteAddress(string sitePath) =>
            sitePath == "/" ? "sites/" + Host : "sites/" + Host + ":" + sitePath + ":";

        protected override SharePointSite CreateChild(string name) => new SharePointSite(this, name);

        protected override async Task<IEnumerable<string>> GetChildNamesAsync()
        {
            var subsites = await GetAsync(SiteAddress("/") + "/sites");
            return new[] { "/" }.Concat(subsites["value"]
                .Select(site => new Uri((string)site["webUrl"]).AbsolutePath.TrimEnd('/')));
        }
    }

    public class SharePointSite : SharePointItem<SharePointLibrary>
    {
        public SharePointSite(SharePointDomain domain, string path)
            : base(path.StartsWith("/") ? path : "/" + path)
        {
            Domain = domain ?? throw new ArgumentNullException(nameof(domain));
        }

        public SharePointDomain Domain { get; }

        public override Uri Uri => new Uri(Domain.Uri, Name);

        public override bool IsUserAuthenticated => Domain.IsUserAuthenticated;

        internal async Task<JToken> GetDrivesAsync() => (await Domain.GetAsync(Domain.SiteAddress(Name) + "/drives"))["value"];

        protected override SharePointLibrary CreateChild(string name) => new SharePointLibrary(this, name);

        protected override async Task<IEnumerable<string>> GetChildNamesAsync() =>
            (await GetDrivesAsync()).Select(drive => (string)drive["name"]);
    }

    /// <summary>
    /// A document library (a Graph drive) of a site. Its children are its folders by path, "/"
    /// being the library itself.
    /// </summary>
    public class SharePointLibrary : SharePointItem<SharePointFolder>
    {
        private string _driveId;

        public SharePointLibrary(SharePointSite site, string name) : base(name)
        {
            Site = site ?? throw new ArgumentNullException(nameof(site));
        }

        public SharePointSite Site { get; }

        public override Uri Uri => new Uri(Site.Uri.AbsoluteUri.TrimEnd('/') + "/" + Uri.EscapeDataString(Name));

        public override bool IsUserAuthenticated => Site.IsUserAuthenticated;

        internal SharePointDomain Domain => Site.Domain;

        /// <summary>
        /// Found by name among the site's drives, so a typed library works as a listed one.
        /// </summary>
        internal async Task<string> GetDriveIdAsync()
        {
            if (_driveId == null)
            {
                var drive = (await Site.GetDrivesAsync()).FirstOrDefault(d => (string)d["name"] == Name)
                            ?? throw new InvalidOperationException("No library '" + Name + "' in " + Site.Uri + ".");
                _driveId = (string)drive["id"];
            }
            return _driveId;
        }

        protected override SharePointFolder CreateChild(string name) => new SharePointFolder(this, name);

        protected override async Task<IEnumerable<string>> GetChildNamesAsync()
        {
            var client = new SharePointFileServiceClient(this, "/");
            var items = await client.GetItemInfosAsync("/");
            return new[] { "/" }.Concat(items.Where(item => item.IsFolder).Select(item => item.Path));
        }
    }

    public class SharePointFolder : SharePointItem
    {
        public SharePointFolder(SharePointLibrary library, string path)
            : base(path.StartsWith("/") ? path : "/" + path)
        {
            Library = library ?? throw new ArgumentNullException(nameof(library));
            FileServiceClient = new SharePointFileServiceClient(library, Name);
        }

        public SharePointLibrary Library { get; }

        public override Uri Uri => new Uri(Library.Uri.AbsoluteUri + Name.TrimEnd('/'));

        public override bool IsUserAuthenticated => Library.IsUserAuthenticated;

        public IFileServiceClient FileServiceClient { get; }
    }
}
