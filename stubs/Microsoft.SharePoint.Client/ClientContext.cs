// Stand-in for the SharePoint client object model (Microsoft.SharePoint.Client), which no package registry here serves,
// holding only the members SPListDb calls. The "server" is the file sites.xml beside this assembly: each <site url>
// holds <list title hidden> elements with <field name title hidden> columns and <item> rows whose attributes are keyed
// by the fields' names. ExecuteQuery raises ExecutingWebRequest, as a request is about to be sent, then answers every
// object loaded since the last call from that file; a site the file lacks answers 404, a list it lacks a ServerException.
// Sign-in is not checked: credentials are kept and never sent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Client
{
    public class ClientContext
    {
        readonly System.Collections.Generic.List<ClientObject> m_loaded = new System.Collections.Generic.List<ClientObject>();

        public ClientContext(string webFullUrl)
        {
            Url = webFullUrl;
            Web = new Web(this);
        }

        public string Url { get; private set; }
        public ICredentials Credentials { get; set; }
        public Web Web { get; private set; }
        public event EventHandler<WebRequestEventArgs> ExecutingWebRequest;

        public void Load<T>(T clientObject) where T : ClientObject
        {
            lock (m_loaded)
                m_loaded.Add(clientObject);
        }

        public IEnumerable<T> LoadQuery<T>(ClientObjectCollection<T> clientObjects)
        {
            Load(clientObjects);
            return clientObjects;
        }

        public void ExecuteQuery()
        {
            ClientObject[] loaded;
            lock (m_loaded)
            {
                loaded = m_loaded.ToArray();
                m_loaded.Clear();
            }
            var handler = ExecutingWebRequest;
            if (handler != null)
                handler(this, new WebRequestEventArgs(new WebRequestExecutor()));

            var dataFile = Path.Combine(Path.GetDirectoryName(typeof(ClientContext).Assembly.Location), "sites.xml");
            var site = XDocument.Load(dataFile).Root.Elements("site").FirstOrDefault(s =>
                string.Equals(((string)s.Attribute("url")).TrimEnd('/'), (Url ?? "").TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
            if (site == null)
                throw new WebException("The remote server returned an error: (404) Not Found.", WebExceptionStatus.ProtocolError);
            foreach (var clientObject in loaded)
                clientObject.Fill(site);
        }
    }

    public class WebRequestExecutor
    {
        public WebRequestExecutor() { RequestKeepAlive = true; }
        public bool RequestKeepAlive { get; set; }
    }

    public class WebRequestEventArgs : EventArgs
    {
        public WebRequestEventArgs(WebRequestExecutor executor) { WebRequestExecutor = executor; }
        public WebRequestExecutor WebRequestExecutor { get; private set; }
    }

    public class SharePointOnlineCredentials : ICredentials
    {
        readonly NetworkCredential m_credential;

        public SharePointOnlineCredentials(string username, SecureString password)
        {
            m_credential = new NetworkCredential(username, password);
        }

        public NetworkCredential GetCredential(Uri uri, string authType) { return m_credential; }
    }

    public abstract class ClientObject
    {
        protected ClientObject(ClientContext context) { Context = context; }

        public ClientContext Context { get; private set; }

        // Takes this object's data from its site's element of the data file.
        internal abstract void Fill(XElement site);

        internal static InvalidOperationException NotLoaded(string what)
        {
            return new InvalidOperationException(what + " has not been loaded: call Load and ExecuteQuery first.");
        }
    }

    public abstract class ClientObjectCollection<T> : ClientObject, IEnumerable<T>
    {
        System.Collections.Generic.List<T> m_items;

        protected ClientObjectCollection(ClientContext context) : base(context) { }

        internal abstract IEnumerable<T> Read(XElement site);

        internal override void Fill(XElement site) { m_items = Read(site).ToList(); }

        public IEnumerator<T> GetEnumerator()
        {
            if (m_items == null)
                throw NotLoaded(GetType().Name);
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Web
    {
        internal Web(ClientContext context) { Lists = new ListCollection(context); }

        public ListCollection Lists { get; private set; }
    }

    public class ListCollection : ClientObjectCollection<List>
    {
        internal ListCollection(ClientContext context) : base(context) { }

        public List GetByTitle(string title) { return new List(Context, title); }

        internal override IEnumerable<List> Read(XElement site)
        {
            return site.Elements("list").Select(e => new List(Context, (string)e.Attribute("title")) { m_element = e });
        }
    }

    public class List : ClientObject
    {
        readonly string m_title;
        internal XElement m_element;

        internal List(ClientContext context, string title) : base(context)
        {
            m_title = title;
            Fields = new FieldCollection(this);
        }

        public string Title { get { return (string)Element.Attribute("title"); } }
        public bool Hidden { get { return (bool?)Element.Attribute("hidden") ?? false; } }
        public FieldCollection Fields { get; private set; }

        // The stand-in answers every query with all of the list's items.
        public ListItemCollection GetItems(CamlQuery query) { return new ListItemCollection(this); }

        XElement Element { get { if (m_element == null) throw NotLoaded("List '" + m_title + "'"); return m_element; } }

        internal XElement Find(XElement site)
        {
            var element = site.Elements("list").FirstOrDefault(e => (string)e.Attribute("title") == m_title);
            if (element == null)
                throw new ServerException("List '" + m_title + "' does not exist at site with URL '" + Context.Url + "'.");
            return element;
        }

        internal override void Fill(XElement site) { m_element = Find(site); }
    }

    public class Field
    {
        readonly XElement m_element;

        internal Field(XElement element) { m_element = element; }

        public string InternalName { get { return (string)m_element.Attribute("name"); } }
        public string Title { get { return (string)m_element.Attribute("title"); } }
        public bool Hidden { get { return (bool?)m_element.Attribute("hidden") ?? false; } }
    }

    public class FieldCollection : ClientObjectCollection<Field>
    {
        readonly List m_list;

        internal FieldCollection(List list) : base(list.Context) { m_list = list; }

        internal override IEnumerable<Field> Read(XElement site)
        {
            return m_list.Find(site).Elements("field").Select(e => new Field(e));
        }
    }

    public class ListItem
    {
        readonly XElement m_element;

        internal ListItem(XElement element) { m_element = element; }

        // The item's value of the field with this internal name, null when it has none.
        public object this[string fieldName] { get { return (string)m_element.Attribute(fieldName); } }
    }

    public class ListItemCollection : ClientObjectCollection<ListItem>
    {
        readonly List m_list;

        internal ListItemCollection(List list) : base(list.Context) { m_list = list; }

        internal override IEnumerable<ListItem> Read(XElement site)
        {
            return m_list.Find(site).Elements("item").Select(e => new ListItem(e));
        }
    }

    public class CamlQuery
    {
        public static CamlQuery CreateAllItemsQuery() { return new CamlQuery(); }
    }

    public class ServerException : Exception
    {
        public ServerException(string message) : base(message) { }
    }
}
