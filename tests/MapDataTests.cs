/*
 * Tests the map web part's data facade directly, and the map page through WebSite postbacks.
 * Choosing an entry in the points dropdown posts back, and the reply carries a LoadMapa script
 * with the point's coordinates and pushpin text, plus the address in lblDireccion. Posting the
 * tool pane fields MapList and ApplyMapList changes the list the part reads, and that setting
 * carries over to later Get requests. The farm file is edited during a test to delete a point
 * after the dropdown was filled.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Talnevan.Blog.VirtualEarth.DataMap;
using Xunit;

namespace Talnevan.Tests
{
    public class MapDataTests
    {
        [Fact]
        public void AListWithoutPointsAndAnUnknownIdGiveNull()
        {
            using (new FarmFile(string.Empty))
            {
                // A list with no points gives null rather than an empty result, and so does an id
                // the list lacks.
                Assert.Null(Fachada.GetPuntosMapa("Vacia"));
                Assert.Null(Fachada.GetPuntoMapaPorId("9", "Puntos"));
            }
        }

        /// <summary>
        /// The dropdown's full form name. It is sent both as the field holding the chosen value and
        /// as __EVENTTARGET, so that the selection change fires.
        /// </summary>
        private const string List = "ctl02$ddlPuntos";

        [Fact]
        public void ChoosingAPointEmitsItsMapScriptAndShowsItsAddress()
        {
            var site = new WebSite();
            string page = site.Get("/");
            Assert.Contains("<option value=\"Select a point\">Select a point</option>", page);
            Assert.Contains("<option value=\"2\">Cibeles</option>", page);

            page = site.Post("/", page, new Dictionary<string, string> { { List, "1" }, { "__EVENTTARGET", List } });
            Assert.Contains("function LoadMapa(){var lVeLatLOng = new VELatLong(parseFloat('40.4168'), parseFloat('-3.7038'));GetMap(lVeLatLOng,5);AddPushpin(lVeLatLOng,'Sol','\\u003cb\\u003eDirección 1: \\u003c/b\\u003ePuerta del Sol\\u003cbr/\\u003e\\u003cb\\u003eTelefono: \\u003c/b\\u003e911\\u003cbr/\\u003e');};", page);
            Assert.Contains("lblDireccion\">Puerta del Sol</span>", page);

            // A latitude written in degrees stays inside its literal; a point without an address
            // clears the label, and so does "Select a point".
            page = site.Post("/", page, new Dictionary<string, string> { { List, "3" }, { "__EVENTTARGET", List } });
            Assert.Contains("new VELatLong(parseFloat('40°24\\u002755\\\"N'), parseFloat('-3.6844'))", page);
            Assert.Contains("AddPushpin(lVeLatLOng,'Retiro','')", page);
            Assert.Contains("lblDireccion\"></span>", page);
            page = site.Post("/", page, new Dictionary<string, string> { { List, "Select a point" }, { "__EVENTTARGET", List } });
            // The placeholder entry leaves the page with no LoadMapa function and an empty address
            // label.
            Assert.DoesNotContain("function LoadMapa", page);
            Assert.Contains("lblDireccion\"></span>", page);

            // A point deleted after the list was filled gets no map and no address.
            page = site.Post("/", page, new Dictionary<string, string> { { List, "1" }, { "__EVENTTARGET", List } });
            // Item 2 is removed from the farm after the dropdown was rendered, so its option is
            // still posted back.
            File.WriteAllText(WebSite.FarmPath, Regex.Replace(site.FarmText, "<Item id=\"2\">\\s*<Value name=\"NamePoint\">Cibeles.*?</Item>", "", RegexOptions.Singleline));
            page = site.Post("/", page, new Dictionary<string, string> { { List, "2" }, { "__EVENTTARGET", List } });
            Assert.DoesNotContain("function LoadMapa", page);
            Assert.Contains("lblDireccion\"></span>", page);
        }

        [Fact]
        public void TheListSetInTheToolPaneIsKeptAndOneWithoutTheContentTypeIsRefused()
        {
            var site = new WebSite();
            // Applying the tool pane with Miradores switches the dropdown to that list's points.
            string page = site.Post("/", site.Get("/"), new Dictionary<string, string> { { "MapList", "Miradores" }, { "ApplyMapList", "Apply" } });
            Assert.Contains("<option value=\"1\">Siete Picos</option>", page);
            Assert.DoesNotContain("Cibeles", page);

            page = site.Get("/");
            // The setting persists: a fresh Get still reads Miradores, and the accented name is
            // rendered as an HTML character reference.
            Assert.Contains("<option value=\"2\">Pe&#241;alara</option>", page);
            page = site.Post("/", page, new Dictionary<string, string> { { List, "1" }, { "__EVENTTARGET", List } });
            Assert.Contains("AddPushpin(lVeLatLOng,'Siete Picos',", page);
            Assert.Contains("lblDireccion\">Puerto de Navacerrada</span>", page);

            page = site.Post("/", site.Get("/"), new Dictionary<string, string> { { "MapList", "Vacia" }, { "ApplyMapList", "Apply" } });
            // A list without the content type is refused with a message, and the previous list
            // stays in use both in this reply and on the next Get.
            Assert.Contains("The list Vacia hasn't associated the content type TalnevanVirtualEarthMap", page);
            Assert.Contains("<option value=\"1\">Siete Picos</option>", page);
            Assert.Contains("<option value=\"1\">Siete Picos</option>", site.Get("/"));
        }
    }
}
