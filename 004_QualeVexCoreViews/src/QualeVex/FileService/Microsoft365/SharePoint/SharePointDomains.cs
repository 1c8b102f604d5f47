using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QualeVex.FileService.Microsoft365.SharePoint
{
    /// <summary>
    /// The user's list of SharePoint domains in a JSON file: each domain with its known sites,
    /// libraries and folders and the one selected at each level.
    /// </summary>
    public static class SharePointDomains
    {
        /// <summary>
        /// A missing file is an empty list.
        /// </summary>
        public static IEnumerable<SharePointDomain> Read(string path)
        {
            if (!File.Exists(path))
                return Enumerable.Empty<SharePointDomain>();
            return JArray.Parse(File.ReadAllText(path)).Select(domainToken =>
            {
                var domain = new SharePointDomain((string)domainToken["host"]);
                ReadChildren(domain, domainToken, "sites", (site, siteToken) =>
                    ReadChildren(site, siteToken, "libraries", (library, libraryToken) =>
                        ReadChildren(library, libraryToken, "folders", (folder, folderToken) => { })));
                return domain;
            }).ToList();
        }

        public static void Write(string path, IEnumerable<SharePointDomain> domains)
        {
            var json = new JArray(domains.Select(domain => WriteChildren(new JObject(new JProperty("host", domain.Host)), domain, "sites",
                site => WriteChildren(new JObject(new JProperty("name", site.Name)), site, "libraries",
                    library => WriteChildren(new JObject(new JProperty("name", library.Name)), library, "folders",
                        folder => new JObject(new JProperty("name", folder.Name)))))));
            var folderPath = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folderPath))
                Directory.CreateDirectory(folderPath);
            File.WriteAllText(path, json.ToString(Formatting.Indented));
        }

        private static void ReadChildren<TChild>(SharePointItem<TChild> parent, JToken parentToken, string childrenName,
            System.Action<TChild, JToken> readChild) where TChild : SharePointItem
        {
            foreach (var childToken in parentToken[childrenName] ?? new JArray())
                readChild(parent.AddChild((string)childToken["name"]), childToken);
            var selected = (string)parentToken["selected"];
            parent.SelectedChild = parent.Children.FirstOrDefault(child => child.Name == selected);
        }

        private static JObject WriteChildren<TChild>(JObject parentJson, SharePointItem<TChild> parent, string childrenName,
            System.Func<TChild, JObject> writeChild) where TChild : SharePointItem
        {
            if (parent.SelectedChild != null)
                parentJson.Add("selected", parent.SelectedChild.Name);
            parentJson.Add(childrenName, new JArray(parent.Children.Select(writeChild)));
            return parentJson;
        }
    }
}
