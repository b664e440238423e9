/*
 * Tests the managed properties admin page end to end through WebSite, and the DOM and utility
 * classes directly. Page tests fetch the page with Get, then post the returned HTML back with form
 * fields such as __EVENTTARGET to drive its controls, and assert on the reply or on the farm text.
 * Several tests rewrite the farm file through WebSite.FarmPath between requests, so that a
 * provider or a crawled property disappears or extra properties appear. DOM tests run inside a
 * FarmFile scope, feed the DOM documents built by Doc and Property, and check the farm text
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Talnevan.Search.Managed.Metadata.Dom;
using Talnevan.Search.Utility;
using Xunit;

namespace Talnevan.Tests
{
    /// <summary>017's managed properties page over 018's DOM and 021's utilities.</summary>
    public class ManagedPropertiesTests
    {
        private const string Page = "/_admin/Talnevan/ManagedPropertiesManager/MangedPropertiesManager.aspx";

        /// <summary>
        /// The schemas are read from a Schemas folder under FarmFile.Bin. The DOM takes two of
        /// them: one for the properties document and one for its error document.
        /// </summary>
        private static string Schema(string pName) { return Path.Combine(FarmFile.Bin, "Schemas", pName); }

        /// <summary>The DOM with handlers on its two events, as the page's controls subscribe them.</summary>
        private static DomMetadataProperty Dom(string pProvider)
        {
            var dom = new DomMetadataProperty(pProvider, Schema("MetadataPropertySchema.xsd"), Schema("ManagedPropertiesErrors.xsd"));
            // The handlers are empty, so these tests see results only through the farm text, the
            // thrown exceptions and XmlDocWithWErrors.
            dom.mImpExpCopyOkEvent += (s, e) => { };
            dom.mImpExpCopyErrorEvent += (s, e) => { };
            return dom;
        }

        private static XmlDocument Doc(string pXml)
        {
            var d = new XmlDocument();
            // Fragments are wrapped in a ManagedProperties root so that XPath such as
            // /ManagedProperties/MetadataProperty finds them. Malformed fragments make LoadXml
            // throw.
            d.LoadXml("<ManagedProperties>" + pXml + "</ManagedProperties>");
            return d;
        }

        private static string Property(string pName, string pType, string pMapping)
        {
            // Values are pasted in unescaped, so they must not contain quotes or angle brackets.
            // MayBeDeleted and UseInScope are fixed. For example, Property("Cliente", "Text",
            // "ows_Title") gives one MetadataProperty whose single Mapping text is ows_Title.
            return "<MetadataProperty PropertyName=\"" + pName + "\" Type=\"" + pType + "\" MayBeDeleted=\"False\" UseInScope=\"True\"><PropertiesMappings><Mapping>" + pMapping + "</Mapping></PropertiesMappings></MetadataProperty>";
        }

        [Fact]
        public void TheTickedPropertiesOfTheChosenProviderAreExported()
        {
            var site = new WebSite();
            string html = site.Get(Page);
            Assert.Contains("<option value=\"SSPOtro\">SSPOtro</option>", html);
            Assert.Contains("<td>Size</td>", html);
            // Choosing SSPOtro in ddlShared and naming it as the event target posts the change,
            // and the grid then lists that provider's properties.
            string other = site.Post(Page, html, new Dictionary<string, string> { { "ddlShared", "SSPOtro" }, { "__EVENTTARGET", "ddlShared" } });
            Assert.Contains("<td>Otra</td>", other);

            // The export posts the first reply, not the one for SSPOtro, so the ticked rows come
            // from the first provider. propSelected holds grid row indexes separated by
            // semicolons: two indexes give two exported properties.
            string xml = site.Post(Page, html, new Dictionary<string, string> { { "propSelected", "0;2" }, { "__EVENTTARGET", "lkbExpImp" } });
            var exported = new XmlDocument();
            exported.LoadXml(xml);
            Assert.Equal(2, exported.SelectNodes("/ManagedProperties/MetadataProperty").Count);
            // The export carries each property's mapping with its category, and its type and
            // MayBeDeleted attributes as the farm holds them.
            Assert.Equal("ows_Title", exported.SelectSingleNode("//MetadataProperty[@PropertyName='Title']/PropertiesMappings/Mapping[@Category='SharePoint']").InnerText);
            Assert.NotNull(exported.SelectSingleNode("//MetadataProperty[@PropertyName='Size'][@Type='Integer']"));
            Assert.NotNull(exported.SelectSingleNode("//MetadataProperty[@PropertyName='Title'][@MayBeDeleted='True']"));

            // The chosen provider is gone on the next request: the page says so.
            File.WriteAllText(WebSite.FarmPath, Regex.Replace(site.FarmText, "<Provider name=\"SSPOtro\".*?</Provider>", "", RegexOptions.Singleline));
            // The message is HTML-encoded in the page, hence the &quot; entities around the
            // provider name.
            Assert.Contains("The shared services provider &quot;SSPOtro&quot; does not exist.", site.Post(Page, other, new Dictionary<string, string> { { "__EVENTTARGET", "mnuTabs" }, { "__EVENTARGUMENT", "1" } }));
        }

        [Fact]
        public void TicksOnTwoGridPagesAreExportedAndExportOnTheErrorViewShowsTheErrors()
        {
            var site = new WebSite();
            string more = "";
            for (int i = 1; i <= 10; i++)
                more += "<ManagedProperty name=\"Extra" + i + "\" pid=\"" + (10 + i) + "\" type=\"Text\"><Mapping propset=\"00130329-0000-0130-c000-000000131346\" name=\"ows_Title\" variantType=\"31\" /></ManagedProperty>";
            string farm = site.FarmText;
            // The unmodified farm text stays in farm, so the later edit starts again from the
            // original properties.
            File.WriteAllText(WebSite.FarmPath, farm.Replace("<ManagedProperty name=\"Size\" pid=\"4\" type=\"Integer\" />", more));
            // Title ticked on page 1, then page 2, where Extra10 is ticked beside what the hidden field kept.
            string html = site.Post(Page, site.Get(Page), new Dictionary<string, string> { { "propSelected", "0" }, { "__EVENTTARGET", "mList$mSpGridProperties" }, { "__EVENTARGUMENT", "Page$2" } });
            Assert.Contains("<td>Extra10</td>", html);
            // The page writes the ticks it has kept into a hidden field with single-quoted
            // attributes. This reads its value back so the next post can keep it.
            string kept = Regex.Match(html, "name='propSelected'\\s+value='([^']*)'").Groups[1].Value;
            var exported = new XmlDocument();
            // Appending ;11 ticks a row on page 2. Two exported properties, Title and Extra10,
            // show that the tick from page 1 survived the paging.
            exported.LoadXml(site.Post(Page, html, new Dictionary<string, string> { { "propSelected", kept + ";11" }, { "__EVENTTARGET", "lkbExpImp" } }));
            Assert.Equal(2, exported.SelectNodes("/ManagedProperties/MetadataProperty").Count);
            Assert.NotNull(exported.SelectSingleNode("//MetadataProperty[@PropertyName='Title']"));
            Assert.NotNull(exported.SelectSingleNode("//MetadataProperty[@PropertyName='Extra10']"));

            // Author is mapped to a crawled property that the provider lacks: the error view, and Export there shows it again.
            File.WriteAllText(WebSite.FarmPath, farm.Replace("<CrawledProperty category=\"Office\" propset=\"f29f85e0-4ff9-1068-ab91-08002b27b3d9\" name=\"Office:4\" variantType=\"31\" />", ""));
            html = site.Get(Page);
            Assert.Contains("<th>Crawled property</th>", html);
            // With errors present, Export answers with the error view again instead of XML.
            Assert.Contains("<th>Crawled property</th>", site.Post(Page, html, new Dictionary<string, string> { { "__EVENTTARGET", "lkbExpImp" } }));
        }

        [Fact]
        public void AFileOfNewPropertiesIsImportedAndProblemsAreListed()
        {
            var site = new WebSite();
            // Tab 1 of mnuTabs is the import view.
            string html = site.Post(Page, site.Get(Page), new Dictionary<string, string> { { "__EVENTTARGET", "mnuTabs" }, { "__EVENTARGUMENT", "1" } });
            var import = new Dictionary<string, string> { { "__EVENTTARGET", "lkbExpImp" } };
            Assert.Contains("You must load a file", site.Post(Page, html, import));
            // Upload arrays give the form field, file name, content type and content. Here a .txt
            // file is refused before its content is read.
            Assert.Contains("You must load a XML file", site.Post(Page, html, import, new[] { "mImportProperties$mUploadXml", "p.txt", "text/plain", "x" }));
            // An unclosed root element is reported through the mError control with the parser's
            // message.
            Assert.Matches("mError\"[^>]*>[^<]*The following elements are not closed: ManagedProperties\\.", site.Post(Page, html, import, new[] { "mImportProperties$mUploadXml", "p.xml", "text/xml", "<ManagedProperties>" }));

            string file = "<ManagedProperties>" + Property("Cliente", "Text", "ows_Title") + "</ManagedProperties>";
            Assert.Contains("The properties was imported to the Shared Services Providers", site.Post(Page, html, import, new[] { "mImportProperties$mUploadXml", "p.xml", "text/xml", file }));
            // The imported property gets pid 5, after the farm's existing ones, and its mapping
            // name is stored with the crawled property's propset.
            Assert.Matches("<ManagedProperty name=\"Cliente\" pid=\"5\" type=\"Text\"[^>]*>\\s*<Mapping propset=\"00130329-0000-0130-c000-000000131346\" name=\"ows_Title\"", site.FarmText);

            file = "<ManagedProperties>" + Property("Title", "Text", "ows_Title") + Property("Nuevo", "Text", "ows_Nada") + "</ManagedProperties>";
            // Whitespace before tags is collapsed so that the assertions can match adjacent table
            // cells.
            string errors = Regex.Replace(site.Post(Page, html, import, new[] { "mImportProperties$mUploadXml", "p.xml", "text/xml", file }), "\\s+<", "<");
            Assert.Contains("<td>Title</td><td></td><td></td><td>The property exists in the SSP</td>", errors);
            // The error rows leave some cells empty: a property that already exists fills the name
            // cell, and a missing mapping fills the mapping cell.
            Assert.Contains("<td></td><td>ows_Nada</td><td></td><td>The mappings not exist in this SSP</td>", errors);
        }

        [Fact]
        public void DeletionRemovesThePropertiesOfTheDocument()
        {
            using (var farm = new FarmFile())
            {
                // With no handler on its events, as another caller may use it.
                new DomMetadataProperty("SSPSidmossfa", Schema("MetadataPropertySchema.xsd"), Schema("ManagedPropertiesErrors.xsd"))
                    .DeleteAllManagedProperty(Doc(Property("Title", "Text", "ows_Title") + Property("Size", "Integer", "")));
                // The trailing pid limits the match to the ManagedProperty element, so a mapping
                // that names a different property is not what is being checked here.
                Assert.DoesNotContain("name=\"Title\" pid", farm.Text);
                Assert.DoesNotContain("name=\"Size\"", farm.Text);
                // Author is not in the document, so deletion leaves it in place.
                Assert.Contains("name=\"Author\"", farm.Text);
            }
        }

        [Fact]
        public void EachTypeNameMakesItsTypeAndAnUnknownOneIsRefused()
        {
            using (var farm = new FarmFile())
            {
                string all = "";
                foreach (string type in new[] { "Binary", "DateTime", "Decimal", "Text", "Integer", "Unsupported", "YesNo" })
                    all += Property("P" + type, type, "ows_Title");
                // New pids are handed out in document order from 5, so the seven types get 5 to
                // 11: Binary is first and gets 5, YesNo is last and gets 11. UseInScope True is
                // written as enabledForScoping true.
                Dom("SSPSidmossfa").RunImportation(Doc(all));
                Assert.Contains("name=\"PYesNo\" pid=\"11\" type=\"YesNo\" enabledForScoping=\"true\"", farm.Text);
                Assert.Contains("name=\"PBinary\" pid=\"5\" type=\"Binary\"", farm.Text);

                // The DOM is kept in a variable so that its error document can be read after the
                // throw.
                var dom = Dom("SSPSidmossfa");
                var ex = Assert.Throws<Exception>(() => dom.RunImportation(Doc(Property("Raro", "Guid", "ows_Title"))));
                Assert.Equal("The value for the attribute Type is not supported", ex.Message);
                // An unsupported type both throws a plain Exception and records Type Not Exist in
                // the Error attribute of the error document's Error element.
                Assert.Equal("Type Not Exist", dom.XmlDocWithWErrors.SelectSingleNode("//Error").Attributes["Error"].Value);
            }
        }

        [Fact]
        public void OnlyTheTickedRowsAreSelected()
        {
            var export = Doc(Property("A", "Text", "x") + Property("B", "Text", "y") + Property("C", "Text", "z"));
            var set = new DataSet();
            // The DataSet is read from the same document, so row indexes match the order of its
            // MetadataProperty elements.
            set.ReadXml(new XmlNodeReader(export));
            // Empty entries in the selection string are skipped, and rows are taken in the order
            // the string lists them: ;2;;0 selects row 2 (C) and then row 0 (A).
            XmlDocument chosen = Utilities.GetPropertiesSelectedByUser(set.Tables[0], export, ";2;;0", new System.Xml.Schema.XmlSchema());
            var names = new List<string>();
            foreach (XmlNode n in chosen.SelectNodes("/ManagedProperties/MetadataProperty")) names.Add(n.Attributes["PropertyName"].Value);
            Assert.Equal(new[] { "C", "A" }, names);
        }
    }
}
