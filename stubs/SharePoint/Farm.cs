// Stand-in for SharePoint's configuration database: the farm's state is one XML file named by the
// environment variable SP_FARM_FILE, loaded on first use (and again when another process rewrote it)
// and written back by every call that saves in SharePoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    internal static class FarmStore
    {
        private static readonly object sLock = new object();
        private static XDocument sDoc;
        private static DateTime sStamp;
        private static long sLength;
        private static string sPath;

        internal static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("SP_FARM_FILE");
                if (string.IsNullOrEmpty(path))
                    throw new InvalidOperationException("SP_FARM_FILE does not name the farm file.");
                return path;
            }
        }

        internal static XElement Root
        {
            get
            {
                lock (sLock)
                {
                    string path = FilePath;
                    FileInfo file = new FileInfo(path);
                    if (sDoc == null || file.LastWriteTimeUtc != sStamp || file.Length != sLength || sPath != path)
                    {
                        sDoc = XDocument.Load(path);
                        sPath = path;
                        sStamp = file.LastWriteTimeUtc;
                        sLength = file.Length;
                    }
                    return sDoc.Root;
                }
            }
        }

        internal static void Save()
        {
            lock (sLock)
            {
                sDoc.Save(sPath);
                FileInfo file = new FileInfo(sPath);
                sStamp = file.LastWriteTimeUtc;
                sLength = file.Length;
            }
        }

        /// <summary>The child element of that name, made when missing.</summary>
        internal static XElement Section(XElement pParent, string pName)
        {
            XElement e = pParent.Element(pName);
            if (e == null)
            {
                e = new XElement(pName);
                pParent.Add(e);
            }
            return e;
        }

        internal static XElement Section(string pName)
        {
            return Section(Root, pName);
        }

        internal static string Get(XElement e, string pName, string pDefault = null)
        {
            XAttribute a = e.Attribute(pName);
            return a == null ? pDefault : a.Value;
        }

        internal static bool GetBool(XElement e, string pName)
        {
            return string.Equals(Get(e, pName), "true", StringComparison.OrdinalIgnoreCase);
        }

        internal static int GetInt(XElement e, string pName)
        {
            string v = Get(e, pName);
            return string.IsNullOrEmpty(v) ? 0 : int.Parse(v);
        }

        internal static Guid GetId(XElement e)
        {
            return new Guid(Get(e, "id"));
        }

        internal static void Set(XElement e, string pName, object pValue)
        {
            e.SetAttributeValue(pName, pValue == null ? null : (pValue is bool ? pValue.ToString().ToLowerInvariant() : pValue.ToString()));
        }

        /// <summary>The element anywhere in the farm with that id, or null.</summary>
        internal static XElement FindById(Guid pId)
        {
            string id = pId.ToString();
            return Root.Descendants().FirstOrDefault(x => string.Equals(Get(x, "id"), id, StringComparison.OrdinalIgnoreCase));
        }

        internal static IEnumerable<XElement> All(string pName)
        {
            return Root.Descendants(pName);
        }
    }
}
