// Stand-in for SharePoint's site object model (Microsoft.SharePoint): site collections, webs, lists,
// items, content types, queries and the request context, all read from and saved to the farm file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public enum SPBaseType { UnspecifiedBaseType = -1, GenericList = 0, DocumentLibrary = 1, Unused = 2, DiscussionBoard = 3, Survey = 4, Issue = 5 }

    public enum DraftVisibilityType { Reader = 0, Author = 1, Approver = 2 }

    public class SPSite : IDisposable
    {
        internal XElement X;

        public SPSite(string requestUrl)
        {
            string url = requestUrl.TrimEnd('/');
            X = FarmStore.All("Site")
                .Where(s => url.StartsWith(FarmStore.Get(s, "url").TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(s => FarmStore.Get(s, "url").Length).FirstOrDefault();
            if (X == null)
                throw new System.IO.FileNotFoundException("The Web application at " + requestUrl + " could not be found.");
        }

        public SPSite(Guid id)
        {
            X = FarmStore.All("Site").FirstOrDefault(s => FarmStore.GetId(s) == id);
            if (X == null)
                throw new System.IO.FileNotFoundException("The site with the id " + id + " could not be found.");
        }

        internal SPSite(XElement pX) { X = pX; }

        public Guid ID { get { return FarmStore.GetId(X); } }
        public string Url { get { return FarmStore.Get(X, "url").TrimEnd('/'); } }
        public SPWeb RootWeb { get { return new SPWeb(this, X.Element("Web")); } }
        public SPWebCollection AllWebs { get { return new SPWebCollection(this, X.Descendants("Web")); } }
        public SPWebApplication WebApplication { get { return new SPWebApplication(X.Parent); } }
        public SPFeatureCollection Features { get { return new SPFeatureCollection(this); } }

        /// <summary>
        /// Nothing is released here, so leaving a site undisposed costs nothing in this stub,
        /// unlike SharePoint, where each SPSite holds resources until it is disposed.
        /// </summary>
        public void Dispose() { }
    }

    public class SPWeb : IDisposable
    {
        internal XElement X;
        private SPSite mSite;
        private Hashtable mProperties;

        internal SPWeb(SPSite pSite, XElement pX) { mSite = pSite; X = pX; }

        public Guid ID { get { return FarmStore.GetId(X); } }
        public string Title { get { return FarmStore.Get(X, "title", string.Empty); } }

        public string Url
        {
            get
            {
                string path = FarmStore.Get(X, "url", string.Empty).Trim('/');
                return path.Length == 0 ? mSite.Url : mSite.Url + "/" + path;
            }
        }

        public SPSite Site { get { return mSite; } }
        public SPListCollection Lists { get { return new SPListCollection(this); } }
        public SPWebCollection Webs { get { return new SPWebCollection(mSite, X.Elements("Web")); } }

        public uint Language
        {
            get { string v = FarmStore.Get(X, "language"); return v == null ? 1033u : uint.Parse(v); }
        }

        public CultureInfo UICulture { get { return new CultureInfo((int)Language); } }

        /// <summary>The web's property bag, kept as its Property elements; Update saves it.</summary>
        public Hashtable AllProperties
        {
            get
            {
                if (mProperties == null)
                {
                    mProperties = new Hashtable();
                    foreach (XElement p in X.Elements("Property")) mProperties[FarmStore.Get(p, "name")] = p.Value;
                }
                return mProperties;
            }
        }

        public void Update()
        {
            if (mProperties != null)
            {
                X.Elements("Property").Remove();
                foreach (DictionaryEntry p in mProperties) X.Add(new XElement("Property", new XAttribute("name", p.Key), p.Value));
            }
            FarmStore.Save();
        }

        /// <summary>The sub webs: every user of the stand-in may see all of them.</summary>
        public SPWebCollection GetSubwebsForCurrentUser()
        {
            return Webs;
        }

        public void Dispose() { }
    }

    public class SPWebCollection
 : IEnumerable
    {
        private SPSite mSite;
        private List<XElement> mWebs;

        internal SPWebCollection(SPSite pSite, IEnumerable<XElement> pWebs) { mSite = pSite; mWebs = pWebs.ToList(); }

        public SPWeb this[Guid id]
        {
            get
            {
                XElement x = mWebs.FirstOrDefault(w => FarmStore.GetId(w) == id);
                if (x == null) throw new System.IO.FileNotFoundException("The web " + id + " could not be found.");
                return new SPWeb(mSite, x);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return mWebs.Select(w => new SPWeb(mSite, w)).GetEnumerator();
        }
    }

    public class SPList
    {
        internal XElement X;
        private SPWeb mWeb;

        internal SPList(SPWeb pWeb, XElement pX) { mWeb = pWeb; X = pX; }

        internal static SPList Create(SPWeb pWeb, XElement pX)
        {
            return FarmStore.Get(pX, "type") == "DocumentLibrary" ? new SPDocumentLibrary(pWeb, pX) : new SPList(pWeb, pX);
        }

        public Guid ID { get { return FarmStore.GetId(X); } }
        public string Title { get { return FarmStore.Get(X, "title", string.Empty); } }
        public bool Hidden { get { return FarmStore.GetBool(X, "hidden"); } }
        public SPWeb ParentWeb { get { return mWeb; } }

        public SPBaseType BaseType
        {
            get { return (SPBaseType)Enum.Parse(typeof(SPBaseType), FarmStore.Get(X, "type", "GenericList")); }
        }

        public bool EnableModeration { get { return FarmStore.GetBool(X, "enableModeration"); } set { FarmStore.Set(X, "enableModeration", value); } }
        public bool EnableVersioning { get { return FarmStore.GetBool(X, "enableVersioning"); } set { FarmStore.Set(X, "enableVersioning", value); } }
        public bool EnableMinorVersions { get { return FarmStore.GetBool(X, "enableMinorVersions"); } set { FarmStore.Set(X, "enableMinorVersions", value); } }
        public bool ForceCheckout { get { return FarmStore.GetBool(X, "forceCheckout"); } set { FarmStore.Set(X, "forceCheckout", value); } }
        public int MajorVersionLimit { get { return FarmStore.GetInt(X, "majorVersionLimit"); } set { FarmStore.Set(X, "majorVersionLimit", value); } }
        public int MajorWithMinorVersionsLimit { get { return FarmStore.GetInt(X, "majorWithMinorVersionsLimit"); } set { FarmStore.Set(X, "majorWithMinorVersionsLimit", value); } }

        public DraftVisibilityType DraftVersionVisibility
        {
            get { return (DraftVisibilityType)Enum.Parse(typeof(DraftVisibilityType), FarmStore.Get(X, "draftVersionVisibility", "Reader")); }
            set { FarmStore.Set(X, "draftVersionVisibility", value); }
        }

        public SPContentTypeCollection ContentTypes { get { return new SPContentTypeCollection(X); } }
        public SPFieldCollection Fields { get { return new SPFieldCollection(this); } }

        public SPListItemCollection Items { get { return GetItems(new SPQuery()); } }

        public SPListItemCollection GetItems(SPQuery query)
        {
            return new SPListItemCollection(this, X.Elements("Item").Where(query.Filter()));
        }

        public SPListItem GetItemById(int id)
        {
            XElement x = X.Elements("Item").FirstOrDefault(i => FarmStore.GetInt(i, "id") == id);
            if (x == null) throw new ArgumentException("Item does not exist.");
            return new SPListItem(this, x);
        }

        public SPListItem AddItem()
        {
            // The new id is one above the highest id present, so an empty list starts at 1.
            // SharePoint keeps a counter for each list and never hands out an id again.
            int next = X.Elements("Item").Select(i => FarmStore.GetInt(i, "id")).DefaultIfEmpty(0).Max() + 1;
            return new SPListItem(this, new XElement("Item", new XAttribute("id", next)), X);
        }

        public void Update() { FarmStore.Save(); }
    }

    public class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(SPWeb pWeb, XElement pX) : base(pWeb, pX) { }
    }

    public class SPListCollection : IEnumerable
    {
        private SPWeb mWeb;

        internal SPListCollection(SPWeb pWeb) { mWeb = pWeb; }

        private IEnumerable<XElement> Lists { get { return mWeb.X.Elements("List"); } }

        public SPList this[string title]
        {
            get
            {
                XElement x = Lists.FirstOrDefault(l => string.Equals(FarmStore.Get(l, "title"), title, StringComparison.OrdinalIgnoreCase));
                if (x == null) throw new ArgumentException("List '" + title + "' does not exist at site with URL '" + mWeb.Url + "'.");
                return SPList.Create(mWeb, x);
            }
        }

        public SPList this[Guid id]
        {
            get
            {
                XElement x = Lists.FirstOrDefault(l => FarmStore.GetId(l) == id);
                if (x == null) throw new SPException("List does not exist.");
                return SPList.Create(mWeb, x);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Lists.Select(l => SPList.Create(mWeb, l)).ToList().GetEnumerator();
        }
    }

    public class SPListItem
    {
        internal XElement X;
        private SPList mList;
        private XElement mNewIn;

        internal SPListItem(SPList pList, XElement pX, XElement pNewIn = null) { mList = pList; X = pX; mNewIn = pNewIn; }

        public int ID { get { return FarmStore.GetInt(X, "id"); } }

        public object this[string fieldName]
        {
            get
            {
                if (fieldName == "ID") return ID;
                XElement v = X.Elements("Value").FirstOrDefault(e => FarmStore.Get(e, "name") == fieldName);
                // Every value comes back as the string the farm file holds. SharePoint returns
                // typed values, for example a double for a number field.
                return v == null ? null : v.Value;
            }
            set
            {
                XElement v = X.Elements("Value").FirstOrDefault(e => FarmStore.Get(e, "name") == fieldName);
                // A field name not yet on the item gets a new Value element; nothing checks it
                // against the list's fields, where SharePoint throws an ArgumentException for a
                // field the list does not have.
                if (v == null)
                {
                    v = new XElement("Value", new XAttribute("name", fieldName));
                    X.Add(v);
                }
                v.Value = value == null ? string.Empty : value.ToString();
            }
        }

        public void Update()
        {
            if (mNewIn != null)
            {
                mNewIn.Add(X);
                mNewIn = null;
            }
            FarmStore.Save();
        }
    }

    public class SPListItemCollection : IEnumerable
    {
        private List<SPListItem> mItems;

        internal SPListItemCollection(SPList pList, IEnumerable<XElement> pItems)
        {
            mItems = pItems.Select(i => new SPListItem(pList, i)).ToList();
        }

        public int Count { get { return mItems.Count; } }
        public SPListItem this[int index] { get { return mItems[index]; } }
        public IEnumerator GetEnumerator() { return mItems.GetEnumerator(); }
    }

    /// <summary>A CAML query: an empty one or one &lt;Eq&gt; on a field's value.</summary>
    public class SPQuery
    {
        public string Query { get; set; }
        public string ViewFields { get; set; }

        /// <summary>The query, parsed once, as a test of an item's element.</summary>
        internal Func<XElement, bool> Filter()
        {
            if (string.IsNullOrWhiteSpace(Query)) return item => true;
            XElement where = XElement.Parse("<Query>" + Query + "</Query>").Element("Where");
            if (where == null) return item => true;
            XElement eq = where.Element("Eq");
            if (eq == null) throw new SPException("Cannot complete this action. The query holds an unsupported operator.");
            string field = (string)eq.Element("FieldRef").Attribute("Name");
            string value = eq.Element("Value").Value;
            return item =>
            {
                object actual = new SPListItem(null, item)[field];
                return actual != null && string.Equals(actual.ToString(), value, StringComparison.OrdinalIgnoreCase);
            };
        }
    }

    public class SPContentType
    {
        public string Name { get; internal set; }
    }

    public class SPContentTypeCollection
    {
        private XElement mList;

        internal SPContentTypeCollection(XElement pList) { mList = pList; }

        public SPContentType this[string name]
        {
            get
            {
                XElement x = mList.Elements("ContentType").FirstOrDefault(c => FarmStore.Get(c, "name") == name);
                return x == null ? null : new SPContentType { Name = name };
            }
        }
    }

    public class SPException : Exception
    {
        public SPException(string message) : base(message) { }
    }

    /// <summary>The context of the current request: the farm's first site collection, its root web,
    /// and the list named by the List query parameter.</summary>
    public class SPContext
    {
        private SPSite mSite;
        private SPWeb mWeb;
        private SPList mList;

        public static SPContext Current
        {
            get
            {
                HttpContext http = HttpContext.Current;
                if (http == null) return null;
                SPContext ctx = http.Items["SPContext"] as SPContext;
                if (ctx == null)
                {
                    ctx = new SPContext();
                    // The first Site element in the farm file is taken whatever the request's URL
                    // is. This throws when the file holds no site, whereas SharePoint resolves the
                    // site from the URL.
                    ctx.mSite = new SPSite(FarmStore.All("Site").First());
                    ctx.mWeb = ctx.mSite.RootWeb;
                    string list = http.Request.QueryString["List"];
                    if (!string.IsNullOrEmpty(list))
                    {
                        Guid id;
                        ctx.mList = Guid.TryParse(list, out id) ? ctx.mWeb.Lists[id] : ctx.mWeb.Lists[list];
                    }
                    http.Items["SPContext"] = ctx;
                }
                return ctx;
            }
        }

        public SPSite Site { get { return mSite; } }
        public SPWeb Web { get { return mWeb; } }
        public SPList List { get { return mList; } }
    }
}
