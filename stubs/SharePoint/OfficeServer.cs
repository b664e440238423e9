// Stand-in for Office Server search (Microsoft.Office.Server and its Search namespaces): shared
// services providers with their indexed documents, managed and crawled properties, keyword and
// full-text SQL queries run over those documents, and the search services' query suggestions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace Microsoft.Office.Server
{
    /// <summary>A shared services provider of the farm.</summary>
    public class ServerContext
    {
        internal XElement X;
        private readonly ServerFarm m_ServerFarm = new ServerFarm();

        private ServerContext(XElement x) { X = x; }

        private static IEnumerable<XElement> Providers { get { return FarmStore.Section("SharedServices").Elements("Provider"); } }

        public static ServerContext Default
        {
            get
            {
                XElement x = Providers.FirstOrDefault();
                if (x == null) throw new InvalidOperationException("The farm holds no shared services provider.");
                return new ServerContext(x);
            }
        }

        public static ServerContext GetContext(string sharedResourceProviderName)
        {
            XElement x = Providers.FirstOrDefault(p => FarmStore.Get(p, "name") == sharedResourceProviderName);
            if (x == null) throw new ArgumentException("The shared services provider \"" + sharedResourceProviderName + "\" does not exist.");
            return new ServerContext(x);
        }

        internal static ServerContext GetContext(SPSite site)
        {
            string name = FarmStore.Get(site.WebApplication.X, "sharedServicesProvider");
            return name == null ? Default : GetContext(name);
        }

        public string Name { get { return FarmStore.Get(X, "name"); } }

        /// <summary>The farm as the server context sees it: its shared services providers.</summary>
        internal class ServerFarm
        {
            public IEnumerable<SharedResourceProvider> SharedResourceProviders
            {
                get { return Providers.Select(p => new SharedResourceProvider { Name = FarmStore.Get(p, "name") }).ToList(); }
            }
        }

        internal class SharedResourceProvider
        {
            public string Name { get; set; }
        }
    }
}

namespace Microsoft.Office.Server.Search.Query
{
    [Flags]
    public enum ResultType { None = 0, RelevantResults = 1 }

    public class QueryMalformedException : Exception
    {
        public QueryMalformedException(string message) : base(message) { }
    }

    public abstract class Query
    {
        internal ServerContext Context;

        protected Query(ServerContext context) { Context = context; }

        public string QueryText { get; set; }
        public ResultType ResultTypes { get; set; }

        internal static readonly string[] Columns = { "WorkId", "Rank", "Title", "Author", "Size", "Path", "Description", "Write" };

        internal static object Column(XElement doc, string column)
        {
            switch (column.ToLowerInvariant())
            {
                case "workid": return (long)FarmStore.GetInt(doc, "workId");
                case "size": return FarmStore.GetInt(doc, "size");
                case "write": return DateTime.Parse(FarmStore.Get(doc, "write"), CultureInfo.InvariantCulture);
                default: return FarmStore.Get(doc, column.ToLowerInvariant(), string.Empty);
            }
        }

        /// <summary>
        /// A word counts as hit when it occurs anywhere in the joined title, author, description
        /// and path, as a substring and ignoring case, so "cat" hits "category". Unlike the real
        /// index, document contents, stemming and whole-word matching play no part.
        /// </summary>
        internal static int Hits(XElement doc, IEnumerable<string> words)
        {
            string text = string.Join(" ", new[] { "title", "author", "description", "path" }.Select(a => FarmStore.Get(doc, a, string.Empty))).ToLowerInvariant();
            return words.Count(w => text.Contains(w.ToLowerInvariant()));
        }

        /// <summary>
        /// Every query ignores ResultTypes and builds only a RelevantResults table. That table
        /// holds every matching document, with no RowLimit or StartRow paging as the real Query
        /// classes have. Rank is the share of query words hit, scaled to 1000: two of three
        /// FREETEXT words give 2 * 1000 / 3 = 666. A keyword query keeps only documents that hit
        /// every word, so its rank is always 1000.
        /// </summary>
        internal ResultTableCollection Run(string[] pColumns, string pScope, string[] pWords, bool pAllWords)
        {
            DataTable table = new DataTable("RelevantResults");
            foreach (string c in pColumns)
                table.Columns.Add(c, c == "Rank" || c == "WorkId" ? typeof(long) : c == "Size" ? typeof(int) : c == "Write" ? typeof(DateTime) : typeof(string));
            var found = Context.X.Elements("Document")
                .Where(d => pScope == null || string.Equals(FarmStore.Get(d, "scope"), pScope, StringComparison.OrdinalIgnoreCase))
                .Select(d => new { Doc = d, Hits = Hits(d, pWords) })
                .Where(r => pAllWords ? r.Hits == pWords.Length : r.Hits > 0)
                .OrderByDescending(r => r.Hits);
            foreach (var r in found)
                table.Rows.Add(pColumns.Select(c => c == "Rank" ? (object)(long)(r.Hits * 1000 / pWords.Length) : Column(r.Doc, c)).ToArray());
            return new ResultTableCollection(new ResultTable(table));
        }
    }

    /// <summary>A keyword query: its words must all occur in a document; scope:"X" limits the scope.</summary>
    public class KeywordQuery : Query
    {
        public KeywordQuery(ServerContext context) : base(context) { }
        public KeywordQuery(SPSite site) : base(ServerContext.GetContext(site)) { }

        /// <summary>
        /// Only the first scope:"X" is taken from the keyword syntax. Other property restrictions
        /// such as author:X, quoted phrases and + or - prefixes stay plain words searched for as
        /// typed, unlike the real keyword query.
        /// </summary>
        public ResultTableCollection Execute()
        {
            string text = QueryText ?? string.Empty;
            string scope = null;
            Match m = Regex.Match(text, "scope:\"([^\"]*)\"", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                scope = m.Groups[1].Value;
                text = text.Remove(m.Index, m.Length);
            }
            string[] words = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) throw new QueryMalformedException("The query holds no words to search for.");
            return Run(Columns, scope, words, true);
        }
    }

    /// <summary>A full-text SQL query: SELECT columns FROM Scope() WHERE ["scope"='X' AND] FREETEXT('words').</summary>
    public class FullTextSqlQuery : Query
    {
        /// <summary>
        /// Only this one statement shape parses: no ORDER BY, no CONTAINS and no other WHERE terms,
        /// all of which the real full-text SQL syntax accepts. A doubled quote inside either
        /// literal stands for one quote.
        /// </summary>
        private static readonly Regex sSql = new Regex(
            @"^\s*SELECT\s+(?<cols>[\w\s,]+?)\s+FROM\s+Scope\(\)\s+WHERE\s+(""scope""\s*=\s*'(?<scope>(?:[^']|'')*)'\s+AND\s+)?FREETEXT\(\s*'(?<text>(?:[^']|'')*)'\s*\)\s*$",
            RegexOptions.IgnoreCase);

        public FullTextSqlQuery(ServerContext context) : base(context) { }

        public ResultTableCollection Execute()
        {
            Match m = sSql.Match(QueryText ?? string.Empty);
            if (!m.Success) throw new QueryMalformedException("Your query is malformed. Please rephrase your query.");
            string[] cols = m.Groups["cols"].Value.Split(',').Select(c => c.Trim()).ToArray();
            // Selected columns must be among the eight in Columns. They are matched ignoring case
            // and given back in the spelling of Columns. Other managed properties of the schema,
            // which the real query can select, fail as malformed.
            string[] known = cols.Select(c => Columns.FirstOrDefault(k => string.Equals(k, c, StringComparison.OrdinalIgnoreCase))).ToArray();
            if (known.Any(k => k == null)) throw new QueryMalformedException("Property doesn't exist or is used in a manner inconsistent with schema settings.");
            string scope = m.Groups["scope"].Success ? m.Groups["scope"].Value.Replace("''", "'") : null;
            string[] words = m.Groups["text"].Value.Replace("''", "'").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) throw new QueryMalformedException("Your query is malformed. Please rephrase your query.");
            return Run(known, scope, words, false);
        }
    }

    public class ResultTableCollection : IEnumerable
    {
        private ResultTable mRelevant;

        internal ResultTableCollection(ResultTable pRelevant) { mRelevant = pRelevant; }

        public ResultTable this[ResultType requestedType]
        {
            get { return requestedType == ResultType.RelevantResults ? mRelevant : null; }
        }

        public IEnumerator GetEnumerator() { return new[] { mRelevant }.GetEnumerator(); }
    }

    /// <summary>The rows of one result type, read forward as a data reader.</summary>
    public class ResultTable : IDataReader
    {
        private DataTable mTable;
        private DataTableReader mReader;

        internal ResultTable(DataTable pTable) { mTable = pTable; mReader = pTable.CreateDataReader(); }

        public int RowCount { get { return mTable.Rows.Count; } }

        public object this[int i] { get { return mReader[i]; } }
        public object this[string name] { get { return mReader[name]; } }
        public int Depth { get { return mReader.Depth; } }
        public bool IsClosed { get { return mReader.IsClosed; } }
        public int RecordsAffected { get { return mReader.RecordsAffected; } }
        public int FieldCount { get { return mReader.FieldCount; } }
        public void Close() { mReader.Close(); }
        public void Dispose() { mReader.Dispose(); }
        public bool GetBoolean(int i) { return mReader.GetBoolean(i); }
        public byte GetByte(int i) { return mReader.GetByte(i); }
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { return mReader.GetBytes(i, fieldOffset, buffer, bufferoffset, length); }
        public char GetChar(int i) { return mReader.GetChar(i); }
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { return mReader.GetChars(i, fieldoffset, buffer, bufferoffset, length); }
        public IDataReader GetData(int i) { return ((IDataRecord)mReader).GetData(i); }
        public string GetDataTypeName(int i) { return mReader.GetDataTypeName(i); }
        public DateTime GetDateTime(int i) { return mReader.GetDateTime(i); }
        public decimal GetDecimal(int i) { return mReader.GetDecimal(i); }
        public double GetDouble(int i) { return mReader.GetDouble(i); }
        public Type GetFieldType(int i) { return mReader.GetFieldType(i); }
        public float GetFloat(int i) { return mReader.GetFloat(i); }
        public Guid GetGuid(int i) { return mReader.GetGuid(i); }
        public short GetInt16(int i) { return mReader.GetInt16(i); }
        public int GetInt32(int i) { return mReader.GetInt32(i); }
        public long GetInt64(int i) { return mReader.GetInt64(i); }
        public string GetName(int i) { return mReader.GetName(i); }
        public int GetOrdinal(string name) { return mReader.GetOrdinal(name); }
        public DataTable GetSchemaTable() { return mReader.GetSchemaTable(); }
        public string GetString(int i) { return mReader.GetString(i); }
        public object GetValue(int i) { return mReader.GetValue(i); }
        public int GetValues(object[] values) { return mReader.GetValues(values); }
        public bool IsDBNull(int i) { return mReader.IsDBNull(i); }
        public bool NextResult() { return mReader.NextResult(); }
        public bool Read() { return mReader.Read(); }
    }
}

namespace Microsoft.Office.Server.Search.Administration
{
    /// <summary>A search service of the farm, holding search service applications.</summary>
    public class SearchService : SPService
    {
        internal SearchService() { }

        public IEnumerable<SearchServiceApplication> SearchApplications
        {
            get { return X.Elements("Application").Select(a => new SearchServiceApplication(a)).ToList(); }
        }
    }

    public class SearchServiceApplication : SPPersistedObject
    {
        internal SearchServiceApplication(XElement x) { X = x; }
    }

    public class Ranking
    {
        private SearchServiceApplication mApp;

        public Ranking(SearchServiceApplication searchApplication) { mApp = searchApplication; }

        public LanguageResourceCollection LanguageResources { get { return new LanguageResourceCollection(mApp.X); } }
    }

    public class LanguageResourceCollection
    {
        private XElement mApp;

        internal LanguageResourceCollection(XElement pApp) { mApp = pApp; }

        public LanguageResource this[int lcid] { get { return new LanguageResource(mApp, lcid); } }
    }

    public class LanguageResource
    {
        private XElement mApp;
        private int mLcid;

        internal LanguageResource(XElement pApp, int pLcid) { mApp = pApp; mLcid = pLcid; }

        public LanguageResourcePhraseList QuerySuggestionsAlwaysSuggestList
        {
            get { return new LanguageResourcePhraseList(mApp, mLcid, "AlwaysSuggest"); }
        }
    }

    public class PhraseKey
    {
        public PhraseKey(string phrase, string mappedPhrase) { Phrase = phrase; MappedPhrase = mappedPhrase ?? string.Empty; }
        public string Phrase { get; private set; }
        public string MappedPhrase { get; private set; }
    }

    /// <summary>The phrases of one list of a search application for one language.</summary>
    public class LanguageResourcePhraseList : IEnumerable<LanguageResourcePhrase>
    {
        private XElement mApp;
        private int mLcid;
        private string mKind;

        internal LanguageResourcePhraseList(XElement pApp, int pLcid, string pKind) { mApp = pApp; mLcid = pLcid; mKind = pKind; }

        private IEnumerable<XElement> Phrases
        {
            get { return mApp.Elements("Phrase").Where(p => FarmStore.GetInt(p, "lcid") == mLcid && FarmStore.Get(p, "list", "AlwaysSuggest") == mKind); }
        }

        public LanguageResourcePhrase AddPhrase(string phrase, string mappedPhrase)
        {
            if (string.IsNullOrEmpty(phrase)) throw new ArgumentNullException("phrase");
            if (this[new PhraseKey(phrase, mappedPhrase)] != null) throw new InvalidOperationException("The phrase \"" + phrase + "\" is already in the list.");
            XElement x = new XElement("Phrase", new XAttribute("lcid", mLcid), new XAttribute("list", mKind),
                new XAttribute("phrase", phrase), new XAttribute("mappedPhrase", mappedPhrase ?? string.Empty));
            mApp.Add(x);
            FarmStore.Save();
            return new LanguageResourcePhrase(x);
        }

        public LanguageResourcePhrase this[PhraseKey key]
        {
            get
            {
                XElement x = Phrases.FirstOrDefault(p => FarmStore.Get(p, "phrase") == key.Phrase && FarmStore.Get(p, "mappedPhrase", string.Empty) == key.MappedPhrase);
                return x == null ? null : new LanguageResourcePhrase(x);
            }
        }

        public IEnumerator<LanguageResourcePhrase> GetEnumerator()
        {
            return Phrases.Select(p => new LanguageResourcePhrase(p)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class LanguageResourcePhrase
    {
        private XElement X;

        internal LanguageResourcePhrase(XElement x) { X = x; }

        public string Phrase { get { return FarmStore.Get(X, "phrase"); } }

        public void Delete()
        {
            X.Remove();
            FarmStore.Save();
        }
    }

    /// <summary>The search application of a shared services provider.</summary>
    public class SearchContext
    {
        internal ServerContext Server;

        private SearchContext(ServerContext pServer) { Server = pServer; }

        public static SearchContext GetContext(ServerContext serverContext) { return new SearchContext(serverContext); }
        public static SearchContext GetContext(SPSite site) { return new SearchContext(ServerContext.GetContext(site)); }

        /// <summary>The search application's name: its folder under the applications path.</summary>
        public string Name { get { return FarmStore.Get(Server.X, "searchApplication", Server.Name); } }
    }

    public enum ManagedDataType { Unsupported = 0, Text = 1, Integer = 2, Decimal = 3, DateTime = 4, YesNo = 5, Binary = 6 }

    public class Schema
    {
        private XElement mProvider;

        public Schema(SearchContext context) { mProvider = context.Server.X; }

        public ManagedPropertyCollection AllManagedProperties { get { return new ManagedPropertyCollection(mProvider); } }

        /// <summary>Crawled properties whose name starts with the filter, at most maxRows of them.</summary>
        public IEnumerable<CrawledProperty> QueryCrawledProperties(string filter, int maxRows, Guid lastPropset, string lastName, bool isMappedToContents)
        {
            // lastPropset, lastName and isMappedToContents are ignored, so every call starts from
            // the first crawled property. The real method pages on from the last property given
            // and filters on the mapping to contents.
            return mProvider.Elements("CrawledProperty")
                .Where(c => FarmStore.Get(c, "name").StartsWith(filter ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                .Take(maxRows).Select(c => new CrawledProperty(c)).ToList();
        }

        public CrawledProperty GetCrawledProperty(Guid propset, string name, int variantType)
        {
            XElement x = mProvider.Elements("CrawledProperty").FirstOrDefault(c =>
                new Guid(FarmStore.Get(c, "propset")) == propset && FarmStore.Get(c, "name") == name && FarmStore.GetInt(c, "variantType") == variantType);
            return x == null ? null : new CrawledProperty(x);
        }
    }

    public class CrawledProperty
    {
        private XElement X;

        internal CrawledProperty(XElement x) { X = x; }

        public string Name { get { return FarmStore.Get(X, "name"); } }
        public Guid Propset { get { return new Guid(FarmStore.Get(X, "propset")); } }
        public int VariantType { get { return FarmStore.GetInt(X, "variantType"); } }
        public string CategoryName { get { return FarmStore.Get(X, "category"); } }
    }

    public class Mapping
    {
        public Mapping(Guid crawledPropset, string crawledPropertyName, int crawledPropertyVariantType, int managedPid)
        {
            CrawledPropset = crawledPropset;
            CrawledPropertyName = crawledPropertyName;
            CrawledPropertyVariantType = crawledPropertyVariantType;
            ManagedPid = managedPid;
        }

        public Guid CrawledPropset { get; private set; }
        public string CrawledPropertyName { get; private set; }
        public int CrawledPropertyVariantType { get; private set; }
        public int ManagedPid { get; private set; }
    }

    public class MappingCollection : List<Mapping> { }

    public class ManagedPropertyCollection : IEnumerable
    {
        private XElement mProvider;

        internal ManagedPropertyCollection(XElement pProvider) { mProvider = pProvider; }

        /// <summary>Creates the managed property with the next free PID.</summary>
        public ManagedProperty Create(string name, ManagedDataType type)
        {
            if (mProvider.Elements("ManagedProperty").Any(m => string.Equals(FarmStore.Get(m, "name"), name, StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException("A managed property named " + name + " already exists.");
            int pid = mProvider.Elements("ManagedProperty").Select(m => FarmStore.GetInt(m, "pid")).DefaultIfEmpty(100).Max() + 1;
            XElement x = new XElement("ManagedProperty", new XAttribute("name", name), new XAttribute("pid", pid), new XAttribute("type", type));
            mProvider.Add(x);
            FarmStore.Save();
            return new ManagedProperty(x);
        }

        public IEnumerator GetEnumerator()
        {
            return mProvider.Elements("ManagedProperty").Select(m => new ManagedProperty(m)).ToList().GetEnumerator();
        }
    }

    public class ManagedProperty
    {
        private XElement X;

        internal ManagedProperty(XElement x) { X = x; }

        public string Name { get { return FarmStore.Get(X, "name"); } }
        public int PID { get { return FarmStore.GetInt(X, "pid"); } }
        public ManagedDataType ManagedType { get { return (ManagedDataType)Enum.Parse(typeof(ManagedDataType), FarmStore.Get(X, "type", "Text")); } }
        public bool DeleteDisallowed { get { return FarmStore.GetBool(X, "deleteDisallowed"); } }
        public bool EnabledForScoping { get { return FarmStore.GetBool(X, "enabledForScoping"); } set { FarmStore.Set(X, "enabledForScoping", value); } }

        public MappingCollection GetMappings()
        {
            MappingCollection c = new MappingCollection();
            c.AddRange(X.Elements("Mapping").Select(m => new Mapping(new Guid(FarmStore.Get(m, "propset")), FarmStore.Get(m, "name"), FarmStore.GetInt(m, "variantType"), PID)));
            return c;
        }

        public void SetMappings(MappingCollection mappings)
        {
            X.Elements("Mapping").Remove();
            foreach (Mapping m in mappings)
                X.Add(new XElement("Mapping", new XAttribute("propset", m.CrawledPropset), new XAttribute("name", m.CrawledPropertyName), new XAttribute("variantType", m.CrawledPropertyVariantType)));
        }

        public void DeleteAllMappings()
        {
            X.Elements("Mapping").Remove();
            FarmStore.Save();
        }

        public void Update() { FarmStore.Save(); }

        public void Delete()
        {
            if (DeleteDisallowed) throw new InvalidOperationException("The managed property " + Name + " may not be deleted.");
            X.Remove();
            FarmStore.Save();
        }
    }
}
