using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft365;
using Newtonsoft.Json.Linq;
using QualeVex.FileService;
using QualeVex.FileService.Microsoft365.SharePoint;
using Xunit;

namespace QualeVex.Core.Views.Tests
{
    /// <summary>
    /// The SharePoint folder picker's model against the Microsoft 365 stand-in, serving the folder
    /// tree shipped with it (contoso.sharepoint.com: root site with Documents, /sites/Sales with
    /// Shared Documents).
    /// </summary>
    public class SharePointTests : IDisposable
    {
        private readonly Microsoft365Server _server;

        public SharePointTests()
        {
            _server = new Microsoft365Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
            _server.Start();
            Environment.SetEnvironmentVariable("QUALEVEX_GRAPH_URI", _server.GraphUri.AbsoluteUri);
        }

        public void Dispose() => _server.Dispose();

        [Fact]
        public async Task SignsInAndWalksDomainSiteLibraryAndFolder()
        {
            var domain = new SharePointDomain("contoso.sharepoint.com");
            Assert.False(domain.IsUserAuthenticated);

            await domain.AuthenticateUserAsync(new SignIn(_server.TokenUri, "anna"), null);
            Assert.True(domain.IsUserAuthenticated);

            await domain.RefreshChildrenAsync();
            Assert.Equal(new[] { "/", "/sites/Sales" }, domain.Children.Select(s => s.Name));
            var sales = domain.Children[1];
            Assert.Equal("https://contoso.sharepoint.com/sites/Sales", sales.Uri.AbsoluteUri);

            await sales.RefreshChildrenAsync();
            var library = sales.Children.Single();
            Assert.Equal("Shared Documents", library.Name);

            await library.RefreshChildrenAsync();
            Assert.Equal(new[] { "/", "/Offers" }, library.Children.Select(f => f.Name));

            var client = library.Children[1].FileServiceClient;
            Assert.Equal("/Offers", client.Info.RootFolder);
            var items = await client.GetItemInfosAsync(client.Info.RootFolder);
            Assert.Equal(new[] { "Offer-17.docx", "~Offer-17.docx" }, items.Select(i => i.Name));
            Assert.Equal("/Offers/Offer-17.docx", items[0].Path);
            Assert.False(items[0].IsFolder);
            // Container and META-INF paths are built from the folder's client.
            Assert.Equal("/", client.Path.GetFolderName("/Offers"));
            Assert.Equal("Offers", client.Path.GetFileName("/Offers"));
            Assert.Equal("/Offers/META-INF", client.Path.Combine("/Offers", "META-INF"));

            // Refreshing again keeps what is known and adds nothing twice.
            await library.RefreshChildrenAsync();
            Assert.Equal(2, library.Children.Count);
        }

        [Fact]
        public async Task FailedSignInLeavesTheDomainSignedOut()
        {
            var unknown = new SharePointDomain("fabrikam.sharepoint.com");
            await Assert.ThrowsAsync<HttpRequestException>(() =>
                unknown.AuthenticateUserAsync(new SignIn(_server.TokenUri, "anna"), null));
            Assert.False(unknown.IsUserAuthenticated);

            var domain = new SharePointDomain("contoso.sharepoint.com");
            await Assert.ThrowsAsync<HttpRequestException>(() =>
                domain.AuthenticateUserAsync(new SignIn(_server.TokenUri, ""), null));
            Assert.False(domain.IsUserAuthenticated);
            await Assert.ThrowsAsync<InvalidOperationException>(() => domain.RefreshChildrenAsync());
        }

        [Fact]
        public async Task TypedDomainSiteLibraryAndFolderAreFoundByNameAndAnUnknownOneFails()
        {
            // As the folder picker's combo boxes hand typed text on (NewDomainValue ... NewFolderValue).
            var domain = new SharePointDomain("contoso.sharepoint.com");
            await domain.AuthenticateUserAsync(new SignIn(_server.TokenUri, "anna"), null);
            var offers = domain.AddChild("sites/Sales").AddChild("Shared Documents").AddChild("Offers");
            Assert.Equal("https://contoso.sharepoint.com/sites/Sales/Shared%20Documents/Offers", offers.Uri.AbsoluteUri);
            var client = offers.FileServiceClient;
            Assert.Equal("Offer-17.docx", (await client.GetItemInfosAsync(client.Info.RootFolder))[0].Name);
            // The container dialog's SharePoint destination item: the folder's name and path.
            Assert.Equal("Offers", client.Path.GetFileName(client.Info.RootFolder));
            Assert.Equal("/Offers", client.Info.RootFolder);

            var root = domain.AddChild("/");

            var documents = root.AddChild("Documents");
            var contracts = documents.AddChild("Contracts");
            Assert.Equal("/Contracts", contracts.Name);
            var items = await contracts.FileServiceClient.GetItemInfosAsync("/Contracts");
            Assert.Equal("MSA.docx", items.Single().Name);

            var missing = root.AddChild("Archive").AddChild("/");
            await Assert.ThrowsAsync<InvalidOperationException>(() => missing.FileServiceClient.GetItemInfosAsync("/"));
        }

        [Fact]
        public void DomainListKeepsItsTreeAndSelectionsInTheFile()
        {
            var path = Path.Combine(Path.GetTempPath(), "qv004-" + Guid.NewGuid().ToString("N"), "anna", "domains.json");
            try
            {
                Assert.Empty(SharePointDomains.Read(path));

                var domain = new SharePointDomain("contoso.sharepoint.com");
                var sales = domain.AddChild("sites/Sales");
                domain.AddChild("/");
                domain.SelectedChild = sales;
                var library = sales.AddChild("Shared Documents");
                sales.SelectedChild = library;
                library.SelectedChild = library.AddChild("Offers");
                SharePointDomains.Write(path, new[] { domain, new SharePointDomain("fabrikam.sharepoint.com") });

                var read = SharePointDomains.Read(path).ToList();
                Assert.Equal(new[] { "contoso.sharepoint.com", "fabrikam.sharepoint.com" }, read.Select(d => d.Host));
                Assert.Equal(new[] { "/sites/Sales", "/" }, read[0].Children.Select(s => s.Name));
                Assert.Equal("/sites/Sales", read[0].SelectedChild.Name);
                Assert.Equal("Shared Documents", read[0].SelectedChild.SelectedChild.Name);
                Assert.Equal("/Offers", read[0].SelectedChild.SelectedChild.SelectedChild.Name);
                Assert.Null(read[1].SelectedChild);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(path)), true);
            }
        }

        /// <summary>
        /// The host's sign-in as the tests make it: the stand-in's token endpoint, asked once.
        /// </summary>
        private class SignIn : IAuthenticationProviderFactory, IAuthenticationProvider
        {
            private static readonly HttpClient Http = new HttpClient();
            private readonly Uri _tokenUri;
            private readonly string _user;
            private string _token;

            public SignIn(Uri tokenUri, string user)
            {
                _tokenUri = tokenUri;
                _user = user;
            }

            public IAuthenticationProvider CreateAuthenticationProvider(Uri domainUri) => this;

            public async Task AuthenticateRequestAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (_token == null)
                {
                    var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = _user });
                    using (var response = await Http.PostAsync(_tokenUri, form, cancellationToken))
                    {
                        response.EnsureSuccessStatusCode();
                        _token = (string)JObject.Parse(await response.Content.ReadAsStringAsync())["access_token"];
                    }
                }
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            }
        }
    }
}
