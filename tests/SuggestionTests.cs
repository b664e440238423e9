/*
 * Drives the query suggestion admin pages over HTTP. Client callbacks post __CALLBACKID __Page
 * with a __CALLBACKPARAM that joins a command and ids with ":|". A reply ends with the service id,
 * service name, application id and application name, and a reply starting with e marks an error.
 * The grid is refreshed by a separate post with the ReloadUpdatePanelGrid argument and the hidden
 * fields naming the chosen service and application.
 */
using System.Collections.Generic;
using Xunit;

namespace Talnevan.Tests
{
    /// <summary>The query suggestion pages of 005 over HTTP, their client callbacks included.</summary>
    public class SuggestionTests
    {
        private const string Page = "/_admin/Talnevan.Blog.Search.Suggestion/AddSuggestions.aspx";
        /// <summary>
        /// These are two service and application id pairs from the test farm. The second pair is
        /// the one that lacks the suggestion job.
        /// </summary>
        private const string Svc = "5b8e1b2a-5d6c-4f0e-9a1b-2c3d4e5f6001";
        private const string App = "5b8e1b2a-5d6c-4f0e-9a1b-2c3d4e5f6101";
        private const string Fast = "5b8e1b2a-5d6c-4f0e-9a1b-2c3d4e5f6003";
        private const string FastContent = "5b8e1b2a-5d6c-4f0e-9a1b-2c3d4e5f6104";

        private static string Callback(WebSite pSite, string pHtml, string pArgument)
        {
            return pSite.Post(Page, pHtml, new Dictionary<string, string> { { "__CALLBACKID", "__Page" }, { "__CALLBACKPARAM", pArgument } });
        }

        private static string Reload(WebSite pSite, string pHtml, string pSvc, string pApp)
        {
            return pSite.Post(Page, pHtml, new Dictionary<string, string> { { "__EVENTARGUMENT", "ReloadUpdatePanelGrid" }, { "mIdSeachSvcSelected", pSvc }, { "mIdAppSelected", pApp } });
        }

        [Fact]
        public void AddingAndDeletingAPhraseChangesTheGridAndTheFarm()
        {
            var site = new WebSite();
            string html = site.Get(Page);
            Assert.Contains("Search Service: Office SharePoint Server Search => Service Application: Search Service Application", html);
            Assert.Contains("<td>blog</td>", html);
            Assert.DoesNotContain("<td>mapas</td>", html);

            // The phrase has accents and an ampersand so that encoding is checked end to end. The
            // grid shows the ampersand raw, while the farm XML stores it as &amp;.
            string reply = Callback(site, html, "addWord:|" + Svc + ":|" + App + ":|jamón ibérico & queso");
            Assert.EndsWith(Svc + ":|Office SharePoint Server Search:|" + App + ":|Search Service Application", reply);
            html = Reload(site, html, Svc, App);
            Assert.Contains("<td>jamón ibérico & queso</td>", html);
            Assert.Contains("phrase=\"jamón ibérico &amp; queso\"", site.FarmText);

            // Select$1 selects grid row index 1, the second row. deleteWord carries no phrase and
            // removes the row chosen by this postback.
            html = site.Post(Page, html, new Dictionary<string, string> { { "__EVENTTARGET", "lSpGridSuggestion" }, { "__EVENTARGUMENT", "Select$1" } });
            Callback(site, html, "deleteWord:|" + Svc + ":|" + App);
            Assert.DoesNotContain("jamón", Reload(site, html, Svc, App));
            Assert.DoesNotContain("jamón", site.FarmText);
        }

        [Fact]
        public void RunningTheJobRecordsItsRunAndAServiceWithoutItRepliesAnError()
        {
            var site = new WebSite();
            string html = site.Get(Page);
            // The regex reads only the opening tag of the suggestion job, where the lastRun
            // attribute appears once the job has run.
            System.Func<string> job = () => System.Text.RegularExpressions.Regex.Match(site.FarmText, "<Job [^>]*name=\"Prepare query suggestions\"[^>]*>").Value;
            Assert.DoesNotContain("lastRun", job());
            Callback(site, html, "runJob:|" + Svc + ":|" + App);
            Assert.Contains("lastRun=", job());

            // The second service has no such job, so runJob replies with an error.
            Assert.StartsWith("e", Callback(site, html, "runJob:|" + Fast + ":|" + FastContent));
            // An argument without the first id cannot be parsed: the error reaches the client too.
            Assert.StartsWith("e", Callback(site, html, "addWord"));
        }

        [Fact]
        public void ChangingTheServiceApplicationChangesTheLabelAndTheGrid()
        {
            var site = new WebSite();
            string html = site.Get(Page);
            // changedSvcApp replies with both names, which the page uses for its label, and the
            // reload then shows that application's phrases.
            Assert.EndsWith(Fast + ":|FAST Query Search:|" + FastContent + ":|FAST Content Application", Callback(site, html, "changedSvcApp:|" + Fast + ":|" + FastContent));
            html = Reload(site, html, Fast, FastContent);
            Assert.Contains("Search Service: FAST Query Search => Service Application: FAST Content Application", html);
            Assert.Contains("<td>content sources</td>", html);
        }

        [Fact]
        public void TheApplicationsPageListsTheChosenServicesApplicationsWithTheirIds()
        {
            var site = new WebSite();
            const string apps = "/_admin/Talnevan.Blog.Search.Suggestion/SrvAppsSearchsSuggestion.aspx";
            string html = site.Get(apps);
            // The ids are passed to a script call inside an HTML attribute, so the quotes around
            // them are encoded as &#39;.
            Assert.Contains("SelectSearchEngineID(&#39;" + Svc + "&#39;,&#39;" + App + "&#39;)", html);
            // Changing mDdlSearchService posts back and lists only that service's applications;
            // the first application id disappears.
            html = site.Post(apps, html, new Dictionary<string, string> { { "mDdlSearchService", Fast }, { "__EVENTTARGET", "mDdlSearchService" } });
            Assert.Contains("SelectSearchEngineID(&#39;" + Fast + "&#39;,&#39;" + FastContent + "&#39;)", html);
            Assert.DoesNotContain(App, html);
        }
    }
}
