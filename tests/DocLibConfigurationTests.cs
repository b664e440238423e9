/*
 * Exercises a feature receiver that copies resource files into a site's App_GlobalResources
 * folder, and a document library configuration page served through WebSite. The receiver test
 * works in a private FarmFile folder. It fills a Resources folder from the build output and
 * activates the feature. It then deactivates twice, editing farm.xml in between, to show that the
 * files stay while another site collection still has the feature. The page tests share
 * SelectInformes, which posts back through the web tree, the library list and the move button in
 * that order, and Choices, which builds the save form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.SharePoint;
using Talnevan.Blog.Sharepoint.Configuration.DocLibConfigurations;
using Xunit;

namespace Talnevan.Tests
{
    /// <summary>012's feature receiver over 010's resources, and its document library page.</summary>
    public class DocLibConfigurationTests
    {
        [Fact]
        public void ActivationCopiesBothResourceFilesAndDeactivationRemovesThem()
        {
            // FarmFile points SP_FARM_FILE and SP_HIVE at a new temporary folder and deletes that
            // folder on dispose, so every file written below lives and dies with this test.
            using (var farm = new FarmFile())
            {
                // Activation reads the resource files from hive and writes them to target. The
                // last step, which deletes a file from hive and expects activation to fail,
                // depends on that link.
                string hive = Path.Combine(farm.Folder, "Resources");
                string target = Path.Combine(farm.Folder, "site", "App_GlobalResources");
                Directory.CreateDirectory(target);
                Directory.CreateDirectory(hive);
                // Copies every file the build placed in Resources, which must include both the
                // neutral and the es resource files checked below.
                foreach (string f in Directory.GetFiles(Path.Combine(FarmFile.Bin, "Resources")))
                    File.Copy(f, Path.Combine(hive, Path.GetFileName(f)));
                // Plants a read-only copy of the neutral file, so the first assertion after
                // activation passes only if the receiver replaces this content despite the
                // ReadOnly attribute.
                File.WriteAllText(Path.Combine(target, "Talnevan.Blog.Configuration.resx"), "old");
                File.SetAttributes(Path.Combine(target, "Talnevan.Blog.Configuration.resx"), FileAttributes.ReadOnly);
                Guid feature = new Guid("6f1d2c3b-4a5e-4b7c-9d8e-0a1b2c3d4e5f");
                // Made anew for each call, as each stsadm run reads the farm anew.
                Func<SPFeatureReceiverProperties> properties = () => new SPFeatureReceiverProperties { Feature = new SPFeature { Parent = new SPSite("http://127.0.0.1:8080"), DefinitionId = feature } };

                new DocLibConfigutarionFeatureHandle().FeatureActivated(properties());
                // The "old" content must be gone, replaced by the real neutral file carrying the
                // error key.
                Assert.Contains("DocLibConfiguration_MajorLimitError", File.ReadAllText(Path.Combine(target, "Talnevan.Blog.Configuration.resx")));
                // The es file is identified by its Spanish message, which shows the
                // culture-specific file was copied as well as the neutral one.
                Assert.Contains("Solo se permiten números", File.ReadAllText(Path.Combine(target, "Talnevan.Blog.Configuration.es.resx")));

                // Another site collection of the web application still has the feature: the files stay.
                File.WriteAllText(farm.Path, farm.Text.Replace("</Site>", "</Site><Site id=\"7e0f1c2d-1111-4a2b-8c3d-000000000002\" url=\"http://127.0.0.1:8080/sites/equipo\"><Feature id=\"" + feature + "\" /></Site>"));
                // The added /sites/equipo site carries the same feature id, so this deactivation
                // must leave both files in target.
                new DocLibConfigutarionFeatureHandle().FeatureDeactivating(properties());
                Assert.Equal(2, Directory.GetFiles(target).Length);
                // Replace removes every Feature element with this id, including the one just
                // added, so no site keeps the feature and the next deactivation deletes the files.
                File.WriteAllText(farm.Path, farm.Text.Replace("<Feature id=\"" + feature + "\" />", ""));
                new DocLibConfigutarionFeatureHandle().FeatureDeactivating(properties());
                Assert.Empty(Directory.GetFiles(target));

                // With the es file missing from hive, activation throws a plain Exception whose
                // message names that file. Assert.Throws requires exactly that type, not a
                // subclass.
                File.Delete(Path.Combine(hive, "Talnevan.Blog.Configuration.es.resx"));
                var ex = Assert.Throws<Exception>(() => new DocLibConfigutarionFeatureHandle().FeatureActivated(properties()));
                Assert.Equal("The resource file Talnevan.Blog.Configuration.es.resx not exist", ex.Message);
            }
        }

        private const string Page = "/_layouts/Talnevan.Blog/DocumentLibrariesConfigurations.aspx";

        /// <summary>Chooses the web Proyectos, moves Informes to the right and selects it alone.</summary>
        private static string SelectInformes(WebSite pSite, out string pValue)
        {
            // Finds the postback argument of the Proyectos tree node. &#39; is the HTML-encoded
            // quote, and [^&]* stops at the closing one.
            string html = pSite.Get(Page);
            string node = Regex.Match(html, "__doPostBack\\(&#39;trvWebs&#39;,&#39;([^&]*)&#39;\\)\">Proyectos").Groups[1].Value;
            // Posting that argument with trvWebs as the event target selects the web, which fills
            // lstDocsLib with its libraries.
            html = pSite.Post(Page, html, new Dictionary<string, string> { { "__EVENTTARGET", "trvWebs" }, { "__EVENTARGUMENT", node } });
            // pValue is the option value of Informes, which callers reuse to address the library
            // in later posts.
            pValue = Regex.Match(html, "<option value=\"([^\"]*)\">Informes").Groups[1].Value;
            // Pressing btnLoadDoc with Informes selected moves it into lstDocsToConfig.
            html = pSite.Post(Page, html, new Dictionary<string, string> { { "lstDocsLib", pValue }, { "btnLoadDoc", ">>" } });
            // Selecting it alone in lstDocsToConfig posts back and loads its current settings into
            // the form. Later posts must start from the HTML returned here.
            return pSite.Post(Page, html, new Dictionary<string, string> { { "lstDocsToConfig", pValue }, { "__EVENTTARGET", "lstDocsToConfig" } });
        }

        /// <summary>
        /// Builds a complete save post with approval on, checkout Yes, security Author and the
        /// major limit ticked. The draft limit is ticked only when pDraft is not null, so a null
        /// pDraft sends no chkDraftVersion at all.
        /// </summary>
        private static Dictionary<string, string> Choices(string pList, string pVersion, string pMajor, string pDraft)
        {
            var c = new Dictionary<string, string> { { "lstDocsToConfig", pList }, { "docApproval", "Yes" }, { "docVersion", pVersion },
                { "chkMajorVersion", "on" }, { "txtNumberMajorVs", pMajor }, { "docSecurity", "Author" }, { "docCheckOut", "Yes" }, { "btnOk", "Save" } };
            if (pDraft != null) { c["chkDraftVersion"] = "on"; c["txtNumberDraftVs"] = pDraft; }
            return c;
        }

        [Fact]
        public void TheChosenSettingsAreSavedAndThePageGoesToSettings()
        {
            var site = new WebSite();
            string value;
            string html = SelectInformes(site, out value);
            // Informes must not appear as an option before lstDocsToConfig, which shows it left
            // the source list when it was moved.
            Assert.DoesNotContain("<option value=\"" + value + "\">Informes</option>", html.Substring(0, html.IndexOf("lstDocsToConfig")));
            // A library with no stored settings shows checkout No as the checked choice.
            Assert.Matches("value=\"No\" checked=\"checked\"[^<]*<label for=\"docCheckOut_1\"", html);
            Assert.DoesNotMatch("value=\"Yes\" checked=\"checked\"[^<]*<label for=\"docCheckOut_0\"", html);
            // Saving Minor with limits 8 and 2 must redirect to settings.aspx and write every
            // chosen attribute onto the Informes list in the farm file.
            site.Post(Page, html, Choices(value, "Minor", "8", "2"));
            Assert.Equal("/_layouts/settings.aspx", site.LastUrl);
            Assert.Contains("title=\"Informes\" type=\"DocumentLibrary\" enableModeration=\"true\" enableMinorVersions=\"true\" enableVersioning=\"true\" draftVersionVisibility=\"Author\" forceCheckout=\"true\" majorVersionLimit=\"8\" majorWithMinorVersionsLimit=\"2\"", site.FarmText);

            // With approval, the chosen draft security is kept without minor versions too.
            site.Post(Page, SelectInformes(site, out value), Choices(value, "Major", "8", null));
            Assert.Contains("enableMinorVersions=\"false\" enableVersioning=\"true\" draftVersionVisibility=\"Author\"", site.FarmText);
        }

        [Fact]
        public void ALibraryChosenAloneShowsItsCurrentSettings()
        {
            var site = new WebSite();
            // Seeds Informes with stored settings directly in the farm file before the page loads,
            // so the form values below can only come from reading the list.
            File.WriteAllText(WebSite.FarmPath, site.FarmText.Replace("title=\"Informes\" type=\"DocumentLibrary\"",
                "title=\"Informes\" type=\"DocumentLibrary\" enableModeration=\"true\" enableVersioning=\"true\" enableMinorVersions=\"true\" majorVersionLimit=\"4\" majorWithMinorVersionsLimit=\"6\" draftVersionVisibility=\"Approver\" forceCheckout=\"true\""));
            string value;
            string html = SelectInformes(site, out value);
            Assert.Matches("value=\"Yes\" checked=\"checked\"[^<]*<label for=\"docApproval_0\"", html);
            // Each stored setting maps to one control: 4 to the major box, 6 to the draft box,
            // minor versions to docVersion_2, Approver to docSecurity_2 and forceCheckout to
            // docCheckOut_0.
            Assert.Contains("value=\"4\"", Regex.Match(html, "<input[^>]*id=\"txtNumberMajorVs\"[^>]*>").Value);
            Assert.Contains("value=\"6\"", Regex.Match(html, "<input[^>]*id=\"txtNumberDraftVs\"[^>]*>").Value);
            Assert.Matches("id=\"docVersion_2\" type=\"radio\" name=\"docVersion\" value=\"Minor\" checked=\"checked\"", html);
            Assert.Matches("id=\"docSecurity_2\" type=\"radio\" name=\"docSecurity\" value=\"Approver\" checked=\"checked\"", html);
            Assert.Matches("id=\"docCheckOut_0\" type=\"radio\" name=\"docCheckOut\" value=\"Yes\" checked=\"checked\"", html);
            // The No radio must lose its default checked state once Yes is loaded.
            Assert.DoesNotMatch("value=\"No\" checked=\"checked\"[^<]*<label for=\"docCheckOut_1\"", html);
        }

        [Fact]
        public void ANonNumericLimitShowsItsError()
        {
            var site = new WebSite();
            string value;
            string html = SelectInformes(site, out value);
            // All three posts reuse the same html, so they are independent attempts from one form.
            // A bad major limit gives one message under Major versioning and a different one under
            // Minor, and a valid major limit with a bad draft limit gives a third text.
            Assert.Contains("You must enter a numbre", site.Post(Page, html, Choices(value, "Major", "x", null)));
            Assert.Contains("Only numbers allowed. Maximum allowed is 255.", site.Post(Page, html, Choices(value, "Minor", "x", null)));
            Assert.Contains("The setting determines if a new version is created each time you edit a Document.", site.Post(Page, html, Choices(value, "Minor", "3", "y")));
        }
    }
}
