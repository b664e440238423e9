/*
 * Drives two pages under one layouts folder. TalnevanConfigDocLib.aspx adds lists from chosen webs
 * to a list to configure, or removes them. TalnevanConfDocVersion.aspx applies versioning choices
 * to every list it receives. The first page reports its chosen lists through a callback as XML of
 * ItemSelected. Items builds that same XML with XmlSerializer, and Save posts it as
 * mhdItemSelected to open the second page, then posts the choices with mbtnOk. List reads a list's
 * attributes back from the farm file.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Talnevan.Configuration.DocLib.SP.Dom;
using Xunit;

namespace Talnevan.Tests
{
    /// <summary>007's pages: collecting lists to configure, then setting their versioning.</summary>
    public class ListConfigurationTests
    {
        private const string Folder = "/_layouts/Talnevan/Configuration/DocLib/SP/";
        private const string Choose = Folder + "TalnevanConfigDocLib.aspx";
        /// <summary>
        /// Ids as written in the farm file. Informes lives in a second web, so Items pairs it with
        /// that web's id.
        /// </summary>
        private const string Site = "7e0f1c2d-1111-4a2b-8c3d-000000000001";
        private const string Web = "7e0f1c2d-2222-4a2b-8c3d-000000000001";
        private const string Documentos = "7e0f1c2d-3333-4a2b-8c3d-000000000001";
        private const string Informes = "7e0f1c2d-3333-4a2b-8c3d-000000000011";
        private const string Puntos = "7e0f1c2d-3333-4a2b-8c3d-000000000002";

        private static string Event(WebSite pSite, string pHtml, string pTarget, string pArgument)
        {
            return pSite.Post(Choose, pHtml, new Dictionary<string, string> { { "__EVENTTARGET", pTarget }, { "__EVENTARGUMENT", pArgument } });
        }

        private static string AddLink(string pHtml)
        {
            // Regex.Match takes the first Add link in the rendered list view, so each call adds
            // the first list shown.
            return Regex.Match(pHtml, "__doPostBack\\(&#39;(mLstViewDocList\\$[^&]*mLnkAdd)&#39;").Groups[1].Value;
        }

        [Fact]
        public void ListsOfAWebAreCollectedOnceAndSentAsXml()
        {
            var site = new WebSite();
            string html = site.Get(Choose);
            Assert.Contains("<option value=\"DocumentLibrary\">Document Library</option>", html);
            Assert.Contains(">Proyectos</a>", html);
            Assert.Contains(">Interno</a>", html);
            // Before any list is chosen, the callback answers Error.
            Assert.Equal("Error", Callback(site, html));

            // sel|0 selects the tree's first node. Only lists of the chosen type appear, so Oculta
            // and Puntos are absent.
            html = Event(site, html, "mTrvWebs", "sel|0");
            Assert.Contains("<td>Documentos</td>", html);
            Assert.DoesNotContain("<td>Oculta</td>", html);
            Assert.DoesNotContain("<td>Puntos</td>", html);

            html = Event(site, html, AddLink(html), "");
            Assert.Contains("AddNotificationStatusLog('Item Documentos was added correctly!!')", html);
            // sel|0_0 selects the first child web, whose first list is Informes. Adding it a
            // second time gives the duplicate error.
            html = Event(site, html, "mTrvWebs", "sel|0_0");
            html = Event(site, html, AddLink(html), "");
            // The reply is kept in again, so html still holds the state with two items.
            string again = Event(site, html, AddLink(html), "");
            Assert.Contains("AddErrorStatusLog('The selected item \\u0027Informes\\u0027 exists in the list to be configured.')", again);

            // The GuidList values come back in the order the lists were added.
            var chosen = XDocument.Parse(Callback(site, html)).Root.Elements("ItemSelected");
            Assert.Equal(new[] { Documentos, Informes }, new List<string>(System.Linq.Enumerable.Select(chosen, e => e.Element("GuidList").Value)));

            // Takes the first Remove link in the list to configure, which removes Documentos.
            string removed = Event(site, html, Regex.Match(html, "(mLstViewListsToConfigured\\$[^&]*mLnkRemove)&#39;").Groups[1].Value, "");
            Assert.Contains("AddNotificationStatusLog('Item Documentos was deleted correctly!!')", removed);
            // With one entry left, no second remove link is rendered.
            Assert.DoesNotContain("mLnkRemove_1", removed);

            // Switching the type to GenericList leaves neither add nor remove links.
            string generic = site.Post(Choose, removed, new Dictionary<string, string> { { "onetidMngFieldTB$mCmbLst", "GenericList" }, { "__EVENTTARGET", "onetidMngFieldTB$mCmbLst" } });
            Assert.DoesNotContain("mLnkRemove", generic);
            Assert.DoesNotContain("mLnkAdd", generic);
        }

        private static string Callback(WebSite pSite, string pHtml)
        {
            // The text before '|' is a prefix; the rest is the callback result.
            string reply = pSite.Post(Choose, pHtml, new Dictionary<string, string> { { "__CALLBACKID", "__Page" }, { "__CALLBACKPARAM", "VerConf" } });
            return reply.Substring(reply.IndexOf('|') + 1);
        }

        private static string Items(params string[] pLists)
        {
            var list = new List<ItemSelected>();
            foreach (string l in pLists) list.Add(new ItemSelected { GuidSite = Site, GuidWeb = l == Informes ? "7e0f1c2d-2222-4a2b-8c3d-000000000002" : Web, GuidList = l });
            // Serializing a List<ItemSelected> produces the XML that the page reads from
            // mhdItemSelected.
            var ser = new System.Xml.Serialization.XmlSerializer(list.GetType());
            var w = new System.IO.StringWriter();
            ser.Serialize(w, list);
            return w.ToString();
        }

        /// <summary>Opens the versioning page as the first page does, then saves it with the choices.</summary>
        private static string Save(WebSite pSite, string pType, string pItems, Dictionary<string, string> pChoices)
        {
            string page = Folder + "TalnevanConfDocVersion.aspx?Type=" + pType;
            // The first post sends no earlier HTML, as when arriving from the first page, and
            // carries only the chosen items.
            string html = pSite.Post(page, "", new Dictionary<string, string> { { "mhdItemSelected", pItems } });
            // Adds the OK button to the caller's dictionary, which is changed in place.
            pChoices["mbtnOk"] = "OK";
            return pSite.Post(page, html, pChoices);
        }

        private static XElement List(WebSite pSite, string pId)
        {
            // Matches on the id attribute and returns null when no list has that id.
            foreach (XElement l in XDocument.Parse(pSite.FarmText).Descendants("List"))
                if ((string)l.Attribute("id") == pId) return l;
            return null;
        }

        [Fact]
        public void VersioningIsSavedOnEveryChosenLibrary()
        {
            var site = new WebSite();
            string html = Save(site, "DocumentLibrary", Items(Documentos, Informes), new Dictionary<string, string> {
                { "mApprovalSection$docApproval", "Yes" }, { "mVersionSection$docVersion", "Create major and minor (draft) versions" },
                { "mVersionSection$chkMajorVersion", "on" }, { "mVersionSection$txtNumberMajorVs", "5" },
                { "mVersionSection$chkDraftVersion", "on" }, { "mVersionSection$txtNumberDraftVs", "3" },
                { "mSecuritySection$docSecurity", "Only users who can edit items" }, { "mCheckOutSection$docCheckOut", "Yes" } });
            Assert.Contains("OklVersioningConfiguration();", html);
            foreach (string id in new[] { Documentos, Informes })
            {
                XElement l = List(site, id);
                Assert.Equal("true", (string)l.Attribute("enableModeration"));
                Assert.Equal("true", (string)l.Attribute("enableMinorVersions"));
                Assert.Equal("5", (string)l.Attribute("majorVersionLimit"));
                Assert.Equal("3", (string)l.Attribute("majorWithMinorVersionsLimit"));
                // The choice "Only users who can edit items" is stored as Author.
                Assert.Equal("Author", (string)l.Attribute("draftVersionVisibility"));
                Assert.Equal("true", (string)l.Attribute("forceCheckout"));
            }
        }

        [Fact]
        public void AGenericListGetsApprovalAndMajorVersionsOnly()
        {
            var site = new WebSite();
            string html = Save(site, "GenericList", Items(Puntos), new Dictionary<string, string> {
                { "mApprovalSection$docApproval", "Yes" }, { "mVersionSection$docVersion", "Create major versions" },
                { "mSecuritySection$docSecurity", "Only users who can approve items (and the author of the item)" } });
            // The generic list page has no checkout section, so forceCheckout is never written.
            Assert.DoesNotContain("mCheckOutSection", html);
            XElement l = List(site, Puntos);
            Assert.Equal("true", (string)l.Attribute("enableModeration"));
            Assert.Equal("true", (string)l.Attribute("enableVersioning"));
            Assert.Equal("false", (string)l.Attribute("enableMinorVersions"));
            // With no limit ticked, the major limit is stored as 0.
            Assert.Equal("0", (string)l.Attribute("majorVersionLimit"));
            // Approval keeps the approvers' security without minor versions too.
            Assert.Equal("Approver", (string)l.Attribute("draftVersionVisibility"));
            Assert.Null(l.Attribute("forceCheckout"));
        }

        [Fact]
        public void NoVersioningResetsTheListAndANonNumericLimitIsRefused()
        {
            var site = new WebSite();
            Save(site, "DocumentLibrary", Items(Documentos), new Dictionary<string, string> {
                { "mApprovalSection$docApproval", "No" }, { "mVersionSection$docVersion", "No versioning" }, { "mCheckOutSection$docCheckOut", "No" } });
            XElement l = List(site, Documentos);
            Assert.Equal("false", (string)l.Attribute("enableModeration"));
            Assert.Equal("false", (string)l.Attribute("enableVersioning"));
            Assert.Equal("false", (string)l.Attribute("forceCheckout"));

            // A fresh WebSite keeps the reset from the first save out of this check.
            string refused = Save(new WebSite(), "DocumentLibrary", Items(Documentos), new Dictionary<string, string> {
                { "mVersionSection$docVersion", "Create major versions" }, { "mVersionSection$chkMajorVersion", "on" }, { "mVersionSection$txtNumberMajorVs", "cinco" } });
            Assert.Contains("Enter a whole number.", refused);

            // A limit ticked but left empty is refused before any list is reset.
            site = new WebSite();
            // Seeds versioning and checkout on Documentos, so any reset would show in the farm
            // file.
            System.IO.File.WriteAllText(WebSite.FarmPath, site.FarmText.Replace("title=\"Documentos\" type=\"DocumentLibrary\"", "title=\"Documentos\" type=\"DocumentLibrary\" enableVersioning=\"true\" forceCheckout=\"true\""));
            refused = Save(site, "DocumentLibrary", Items(Documentos), new Dictionary<string, string> {
                { "mVersionSection$docVersion", "Create major versions" }, { "mVersionSection$chkMajorVersion", "on" }, { "mVersionSection$txtNumberMajorVs", "" } });
            Assert.Contains("Input string was not in a correct format.", refused);
            // forceCheckout still true shows that the failed save wrote nothing.
            Assert.Equal("true", (string)List(site, Documentos).Attribute("forceCheckout"));
        }
    }
}
