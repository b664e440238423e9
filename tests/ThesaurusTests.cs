/*
 * Tests the thesaurus settings page through postbacks and the TalnevanThesaurus DOM directly, over
 * a thesaurus XML file written into the folder that the registry names. The page test edits
 * synonym groups and replacements on two tabs, saves, and then checks the written file and the
 * search service status in the farm. The DOM tests each build a thesaurus from a freshly written
 * English file through English, inside a FarmFile scope, and check it by persisting it, editing it
 * with invalid input, or emptying it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.Win32;
using Talnevan.Search.Thesaurus.Generation.Dom;
using Xunit;

namespace Talnevan.Tests
{
    /// <summary>019's thesaurus page and 020's DOM, over the thesaurus files of the test site's search application.</summary>
    public class ThesaurusTests
    {
        private const string Page = "/_layouts/Talnevan/Thesaurus/ThesaurusSettings.aspx";

        /// <summary>The folder the registry names for the search application's thesaurus files.</summary>
        private static string ConfigFolder
        {
            get
            {
                // The folder comes from the DefaultApplicationsPath value under the gathering
                // manager key, with SharedServices1\config appended.
                string apps = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office Server\12.0\Search\Global\Gathering Manager", "DefaultApplicationsPath", "");
                return Path.Combine(apps, "SharedServices1", "config");
            }
        }

        /// <summary>A fresh English thesaurus: one group and one replacement.</summary>
        private static string EnglishFile()
        {
            // CreateDirectory does nothing if the folder exists. WriteAllText overwrites the file,
            // so each test starts from the same run/jog group and the NT5 replacement.
            Directory.CreateDirectory(ConfigFolder);
            string file = Path.Combine(ConfigFolder, "tsenu.xml");
            File.WriteAllText(file, "<XML ID=\"Microsoft Search Thesaurus\"><thesaurus xmlns=\"x-schema:tsSchema.xml\"><diacritics_sensitive>0</diacritics_sensitive>" +
                "<expansion><sub>run</sub><sub>jog</sub></expansion><replacement><pat>NT5</pat><sub>Windows 2000</sub></replacement></thesaurus></XML>");
            return file;
        }

        private static TalnevanThesaurus English()
        {
            EnglishFile();
            // IdLanguage 1033 matches the web language in the farm, which is why the page opens
            // with English selected.
            return new TalnevanThesaurus(0, new tsFile { IdLanguage = 1033, Language = "English", File = "tsenu.xml" });
        }

        [Fact]
        public void EditingAndSavingWritesTheThesaurusAndRecyclesTheSearchService()
        {
            var site = new WebSite();
            string file = EnglishFile();
            string html = site.Get(Page);
            Assert.Contains("<option selected=\"selected\" value=\"tsenu.xml\">English</option>", html);
            // Each post replaces html with the reply, so the next postback carries the latest view
            // state and the current selections.
            Func<Dictionary<string, string>, string> post = f => html = site.Post(Page, html, f);

            // Ticking cbSensitive is what makes the saved diacritics_sensitive value 1.
            post(new Dictionary<string, string> { { "cbSensitive", "on" }, { "__EVENTTARGET", "cbSensitive" } });
            post(new Dictionary<string, string> { { "lstSynonyms", "run" }, { "__EVENTTARGET", "lstSynonyms" } });
            Assert.Contains("<option value=\"jog\">jog</option>", html);
            // Image buttons are clicked by posting their .x and .y coordinates.
            Assert.Contains("You must enter the name of the synonym", post(new Dictionary<string, string> { { "cmdNewSynonymName.x", "1" }, { "cmdNewSynonymName.y", "1" } }));
            Assert.Contains("The synonym exist", post(new Dictionary<string, string> { { "txtNewSynonymName", "run" }, { "cmdNewSynonymName.x", "1" }, { "cmdNewSynonymName.y", "1" } }));
            post(new Dictionary<string, string> { { "txtNewSynonymName", "car" }, { "cmdNewSynonymName.x", "1" }, { "cmdNewSynonymName.y", "1" } });
            post(new Dictionary<string, string> { { "lstSynonyms", "car" }, { "__EVENTTARGET", "lstSynonyms" } });
            post(new Dictionary<string, string> { { "lstSynonyms", "car" }, { "txtNewSynonym", "automobile" }, { "cmdNewSynonym.x", "1" }, { "cmdNewSynonym.y", "1" } });
            // Deleting the run group is why the saved expansion holds only car and automobile.
            post(new Dictionary<string, string> { { "lstSynonyms", "run" }, { "cmdDelteSynonymName.x", "1" }, { "cmdDelteSynonymName.y", "1" } });

            // Tab 1 of mnuTabs shows the replacements.
            post(new Dictionary<string, string> { { "__EVENTTARGET", "mnuTabs" }, { "__EVENTARGUMENT", "1" } });
            Assert.Contains("You must select the name of the Replacemnt", post(new Dictionary<string, string> { { "cmdDeleteReplacemntName.x", "1" }, { "cmdDeleteReplacemntName.y", "1" } }));
            post(new Dictionary<string, string> { { "txtNewReplacemntName", "MOSS" }, { "cmdNewReplacemntName.x", "1" }, { "cmdNewReplacemntName.y", "1" } });
            post(new Dictionary<string, string> { { "lstReplacement", "NT5" }, { "__EVENTTARGET", "lstReplacement" } });
            post(new Dictionary<string, string> { { "txtNewPattern", "W2K" }, { "cmdNewPattern.x", "1" }, { "cmdNewPattern.y", "1" } });
            // The chosen replacement stays selected, so the next pattern and substitution go to it too.
            post(new Dictionary<string, string> { { "txtNewPattern", "NT 5.0" }, { "cmdNewPattern.x", "1" }, { "cmdNewPattern.y", "1" } });
            post(new Dictionary<string, string> { { "txtNewSubstitution", "Windows NT 5" }, { "cmdNewSubstitution.x", "1" }, { "cmdNewSubstitution.y", "1" } });
            // MOSS gets no patterns and is deleted, so it is absent from the saved file.
            post(new Dictionary<string, string> { { "lstReplacement", "MOSS" }, { "cmdDeleteReplacemntName.x", "1" }, { "cmdDeleteReplacemntName.y", "1" } });
            Assert.DoesNotContain("value=\"MOSS\"", html);

            post(new Dictionary<string, string> { { "cmdSave", "Save" } });
            string saved = File.ReadAllText(file);
            // New patterns and substitutions are appended after the existing ones, giving NT5,
            // W2K, NT 5.0 and then Windows 2000, Windows NT 5.
            Assert.Contains("<diacritics_sensitive>1</diacritics_sensitive><expansion><sub>car</sub><sub>automobile</sub></expansion>" +
                "<replacement><pat>NT5</pat><pat>W2K</pat><pat>NT 5.0</pat><sub>Windows 2000</sub><sub>Windows NT 5</sub></replacement></thesaurus>", saved);
            // Saving recycles the search service, which the farm shows as running.
            Assert.Contains("<Service name=\"OSearch\" status=\"Running\" />", site.FarmText);

            // A web whose language has no thesaurus file opens on the first one.
            File.WriteAllText(WebSite.FarmPath, site.FarmText.Replace("language=\"1033\"", "language=\"1031\""));
            Assert.Contains("<option selected=\"selected\" value=\"tsenu.xml\">English</option>", site.Get(Page));
        }

        [Fact]
        public void APersistedThesaurusReadsBackTheSame()
        {
            using (new FarmFile(string.Empty))
            {
                TalnevanThesaurus thesaurus = English();
                // Adding sprint to the run group changes the thesaurus so that the round trip has
                // an edit to carry.
                thesaurus.GetSynonymByName("run").AddSynonyms("sprint");
                // Only loading needs the request; Mono's XmlSerializer would look for its web configuration.
                System.Web.HttpContext.Current = null;
                var persisted = new TalnevanThesaurusPersisted("thesaurus-en", SPFarm.Local);
                persisted.PersistTalnevanThesaurus(thesaurus);

                // The persisted object is looked up again in the farm by its Id, and the thesaurus
                // is rebuilt from it.
                var read = ((TalnevanThesaurusPersisted)SPFarm.Local.GetObject(persisted.Id)).GetTalnevanThesaurusPersisted();
                // Synonyms come back in their original order, with the added one last.
                Assert.Equal(new[] { "run", "jog", "sprint" }, read.GetSynonymByName("run").Synonyms);
                Assert.Equal(new[] { "NT5" }, read.GetReplacementByName("NT5").PatternTs);
                Assert.Equal(thesaurus.PathTsServer, read.PathTsServer);
                // Comparing the generated XML checks every group and replacement at once.
                Assert.Equal(thesaurus.GetXmlThesaurus().OuterXml, read.GetXmlThesaurus().OuterXml);
            }
        }

        [Fact]
        public void DuplicatesAbsentTermsAndEmptyGroupsAreRefused()
        {
            using (new FarmFile(string.Empty))
            {
                TalnevanThesaurus thesaurus = English();
                // Creating a group or replacement whose name already exists returns null instead
                // of a new entry.
                Assert.Null(thesaurus.CreateNewSynonym("run"));
                Assert.Null(thesaurus.CreateNewReplacement("NT5"));
                // Adding a synonym the group already has throws, and so does deleting one it
                // lacks.
                Assert.Throws<Talnevan.Search.Thesaurus.Generation.Dom.Exception.ExceptioinSynonymTs>(() => thesaurus.GetSynonymByName("run").AddSynonyms("jog"));
                Assert.Throws<Talnevan.Search.Thesaurus.Generation.Dom.Exception.ExceptioinSynonymTs>(() => thesaurus.GetSynonymByName("run").DeleteSynonyms("walk"));
                // Deleting an absent group or replacement returns false.
                Assert.False(thesaurus.DeletepSynonymsByName("walk"));
                Assert.False(thesaurus.DeleteReplacementByName("NT4"));

                Assert.True(thesaurus.IsSynonymsValid());
                // A group left with no synonyms makes the whole thesaurus invalid.
                thesaurus.CreateNewSynonym("empty").Synonyms.Clear();
                Assert.False(thesaurus.IsSynonymsValid());
            }
        }

        [Fact]
        public void DeletingEveryEntryRemovesItFromTheWrittenXml()
        {
            using (new FarmFile(string.Empty))
            {
                TalnevanThesaurus thesaurus = English();
                Assert.True(thesaurus.DeletepSynonymsByName("run"));
                Assert.True(thesaurus.DeleteReplacementByName("NT5"));
                // Once every group and replacement is deleted, the generated XML has no expansion
                // or replacement elements.
                string xml = thesaurus.GetXmlThesaurus().OuterXml;
                Assert.DoesNotContain("<expansion>", xml);
                Assert.DoesNotContain("<replacement>", xml);
            }
        }
    }
}
