/*
 * Acts as a small browser against the site under test: each instance resets the farm file, keeps
 * its own cookies and returns response bodies as text. Post rebuilds the form a browser would
 * submit by scraping input and select tags out of earlier HTML, lays the caller's fields over it,
 * and sends the result URL-encoded or, with a file, as multipart. Every request goes through Send,
 * which attaches the cookies, records the final URL after redirects and returns error pages
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Talnevan.Tests
{
    /// <summary>The site that tests/run.sh started (TEST_SITE_URL) over the tests' farm
    /// (TEST_SITE_FARM), used as a browser would: GET a page, post its form back.</summary>
    public sealed class WebSite
    {
        /// <summary>
        /// Shared by all instances; each constructor bumps it, so each new farm copy gets a write
        /// time one minute later than the copy before, even when both are written within the same
        /// clock tick.
        /// </summary>
        private static int sStamp;
        /// <summary>
        /// Per instance, so cookies carry across the Gets and Posts of one test but not into other
        /// tests.
        /// </summary>
        private readonly CookieContainer mCookies = new CookieContainer();

        public static string Url { get { return Environment.GetEnvironmentVariable("TEST_SITE_URL"); } }
        public static string FarmPath { get { return Environment.GetEnvironmentVariable("TEST_SITE_FARM"); } }
        public static string Folder { get { return Path.GetDirectoryName(FarmPath); } }

        /// <summary>Puts a fresh copy of the tests' farm under the site.</summary>
        public WebSite()
        {
            FarmFile.Write(FarmPath, Folder);
            File.SetLastWriteTimeUtc(FarmPath, DateTime.UtcNow.AddMinutes(++sStamp));
        }

        public string FarmText { get { return File.ReadAllText(FarmPath); } }

        public string LastUrl { get; private set; }

        public string Get(string pPath)
        {
            return Send((HttpWebRequest)WebRequest.Create(Url + pPath), null);
        }

        /// <summary>Posts the page's form back with its inputs (hidden ones included), changed by pFields.</summary>
        public string Post(string pPath, string pHtml, IDictionary<string, string> pFields, string[] pFile = null)
        {
            var data = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(pHtml, "<input[^>]*>"))
            {
                string type = Attr(m.Value, "type") ?? "text";
                string name = Attr(m.Value, "name");
                // Buttons are dropped so that only the button named in pFields counts as clicked;
                // a checkbox or radio is kept only if its tag text contains checked anywhere.
                if (name == null || type == "submit" || type == "image" || type == "button" || type == "reset" || ((type == "checkbox" || type == "radio") && !m.Value.Contains("checked"))) continue;
                // A later input with the same name overwrites an earlier one; a checkbox without a
                // value sends on, as browsers do.
                data[name] = HttpUtility.HtmlDecode(Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : string.Empty));
            }
            foreach (Match m in Regex.Matches(pHtml, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // Only finds a selected option whose selected attribute comes before its value
                // attribute.
                Match option = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"");
                // A drop-down sends its first option when none is selected; a list box sends nothing.
                if (!option.Success && !Regex.IsMatch(m.Value.Substring(0, m.Value.IndexOf('>')), "size=|multiple")) option = Regex.Match(m.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"");
                if (option.Success) data[m.Groups[1].Value] = HttpUtility.HtmlDecode(option.Groups[1].Value);
            }
            // Caller fields replace scraped values and can add new names, such as the submit
            // button that was clicked.
            foreach (var f in pFields) data[f.Key] = f.Value;
            if (pFile != null) return PostMultipart(pPath, data, pFile);
            var body = new StringBuilder();
            foreach (var d in data) body.Append(body.Length == 0 ? "" : "&").Append(HttpUtility.UrlEncode(d.Key)).Append('=').Append(HttpUtility.UrlEncode(d.Value));
            var request = (HttpWebRequest)WebRequest.Create(Url + pPath);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            return Send(request, Encoding.UTF8.GetBytes(body.ToString()));
        }

        /// <summary>Posts the form as multipart data with one file: field name, file name, content type, content.</summary>
        private string PostMultipart(string pPath, Dictionary<string, string> pData, string[] pFile)
        {
            // A fresh GUID makes a boundary that the field values are unlikely to contain.
            string boundary = "----talnevan" + Guid.NewGuid().ToString("N");
            var body = new StringBuilder();
            foreach (var d in pData)
                body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + d.Key + "\"\r\n\r\n" + d.Value + "\r\n");
            // pFile must hold four entries in order: field name, file name, content type, content.
            body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + pFile[0] + "\"; filename=\"" + pFile[1] + "\"\r\nContent-Type: " + pFile[2] + "\r\n\r\n" + pFile[3] + "\r\n--" + boundary + "--\r\n");
            var request = (HttpWebRequest)WebRequest.Create(Url + pPath);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            return Send(request, Encoding.UTF8.GetBytes(body.ToString()));
        }

        private static string Attr(string pTag, string pName)
        {
            // The attribute must follow whitespace and be double-quoted, so asking for name does
            // not match data-name.
            Match m = Regex.Match(pTag, "\\s" + pName + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        private string Send(HttpWebRequest pRequest, byte[] pBody)
        {
            pRequest.CookieContainer = mCookies;
            if (pBody != null)
                using (Stream s = pRequest.GetRequestStream()) s.Write(pBody, 0, pBody.Length);
            HttpWebResponse response;
            try { response = (HttpWebResponse)pRequest.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { response = (HttpWebResponse)ex.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                // ResponseUri is the address after any redirect was followed, so LastUrl shows
                // where a post ended up.
                LastUrl = response.ResponseUri.PathAndQuery;
                return reader.ReadToEnd();
            }
        }
    }
}
