using System.Collections.Generic;
using Xunit;

namespace Talnevan.Tests
{
    public class SiteTests
    {
        private const string Points = "7e0f1c2d-3333-4a2b-8c3d-000000000002";

        [Fact]
        public void ItemFormSavesTheItemAndRefusesAMissingRequiredValue()
        {
            var site = new WebSite();
            string form = "/_layouts/listform.aspx?List=" + Points + "&ID=1&Mode=Edit";
            string html = site.Get(form);
            Assert.Contains("value=\"Sol\"", html);

            string refused = site.Post(form, html, new Dictionary<string, string> { { "txt_NamePoint", "" }, { "SaveButton", "Save" } });
            Assert.Contains("You must specify a value for this required field.", refused);

            string shown = site.Post(form, html, new Dictionary<string, string> { { "txt_NamePoint", "Sol editado" }, { "SaveButton", "Save" } });
            Assert.Contains("Mode=Display", site.LastUrl);
            Assert.Contains("Sol editado", shown);
            Assert.Contains(">Sol editado</Value>", site.FarmText);
        }

        [Fact]
        public void SettingsPageListsTheWebsAndLists()
        {
            string html = new WebSite().Get("/_layouts/settings.aspx");
            Assert.Contains("Blog", html);
            Assert.Contains("Puntos [GenericList]", html);
        }
    }
}
