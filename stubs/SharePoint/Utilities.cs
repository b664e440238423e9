// Stand-in for SharePoint's utilities (Microsoft.SharePoint.Utilities): the hive path, resource
// strings read from the hive's Resources folder, redirects and encoders.
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Utilities
{
    [Flags]
    public enum SPRedirectFlags { Default = 0, CheckUrl = 1, Trusted = 2, RelativeToLayoutsPage = 4, UseSource = 8, RelativeToLocalizedLayoutsPage = 16, DoNotEncodeUrl = 32, Static = 64 }

    public static class SPUtility
    {
        /// <summary>A path under the hive folder that SP_HIVE names (the "12" folder).</summary>
        public static string GetGenericSetupPath(string strSubdir)
        {
            string hive = Environment.GetEnvironmentVariable("SP_HIVE");
            // The hive folder comes from SP_HIVE here rather than from the SharePoint
            // installation, so an unset or empty variable throws.
            if (string.IsNullOrEmpty(hive)) throw new InvalidOperationException("SP_HIVE does not name the hive folder.");
            string sub = (strSubdir ?? string.Empty).Trim('\\', '/').Replace('\\', Path.DirectorySeparatorChar);
            string path = Path.Combine(hive, sub);
            return strSubdir != null && strSubdir.EndsWith("\\") ? path + Path.DirectorySeparatorChar : path;
        }

        /// <summary>Resolves "$Resources:key" from the hive's Resources/&lt;file&gt;[.culture].resx.</summary>
        public static string GetLocalizedString(string source, string defaultResourceFile, uint language)
        {
            if (source == null || !source.StartsWith("$Resources:")) return source;
            string key = source.Substring("$Resources:".Length);
            string folder = GetGenericSetupPath("Resources");
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo((int)language);
            foreach (string name in new[] { defaultResourceFile + "." + culture.Name, defaultResourceFile + "." + culture.TwoLetterISOLanguageName, defaultResourceFile })
            {
                string path = Path.Combine(folder, name + ".resx");
                if (!File.Exists(path)) continue;
                XElement data = XDocument.Load(path).Root.Elements("data").FirstOrDefault(d => (string)d.Attribute("name") == key);
                if (data != null) return (string)data.Element("value");
            }
            return source;
        }

        public static void Redirect(string url, SPRedirectFlags flags, HttpContext context)
        {
            // Only RelativeToLayoutsPage has an effect here; the other flags, such as UseSource
            // and CheckUrl, are ignored, unlike SharePoint, which acts on them.
            if ((flags & SPRedirectFlags.RelativeToLayoutsPage) != 0 && !url.StartsWith("/")) url = "/_layouts/" + url;
            context.Response.Redirect(url);
        }
    }

    public static class SPHttpUtility
    {
        public static string NoEncode(string text) { return text; }
        public static string HtmlEncode(string text) { return HttpUtility.HtmlEncode(text); }

        public static string EcmaScriptStringLiteralEncode(string text)
        {
            return HttpUtility.JavaScriptStringEncode(text ?? string.Empty);
        }
    }
}
