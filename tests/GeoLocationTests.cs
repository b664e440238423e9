/*
 * Checks a map location field on the item form: what a new item renders, saving a marker,
 * displaying it and reloading it for editing, and the required-marker rule. Name reads the element
 * ids that the field's script assigns to contexto members and turns '_' into '$' to get the posted
 * names. The tests can then set the hidden fields the map script would fill.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Talnevan.Tests
{
    /// <summary>015's GeoLocation field on the item form.</summary>
    public class GeoLocationTests
    {
        private const string Form = "/_layouts/listform.aspx?List=7e0f1c2d-3333-4a2b-8c3d-000000000007";

        /// <summary>The form name of the control the field's script binds to a context member.</summary>
        private static string Name(string pHtml, string pMember)
        {
            // Every '_' is replaced, so an id a_b_hdnLatitud is posted as a$b$hdnLatitud.
            return Regex.Match(pHtml, "contexto\\." + pMember + " = document.getElementById\\('([^']*)'\\)").Groups[1].Value.Replace('_', '$');
        }

        [Fact]
        public void ALocationIsSavedThenDisplayedAndLoadedForEditing()
        {
            var site = new WebSite();
            string html = site.Get(Form);
            Assert.Contains("Delete marker", html);
            Assert.Contains("key=CLAVE-DE-PRUEBA", html);
            Assert.Contains("value=\"40.4\"", html);
            // The icon choices are checked by order: /testimg/dos.png must come before
            // markerA.png.
            Assert.True(html.IndexOf("/testimg/dos.png") < html.IndexOf("markerA.png"));
            Assert.Contains("dd-end.png", html);
            // A window.onload the page already had is called before the map is set up.
            Assert.Contains("old_load();", html);

            // Sets the hidden fields directly, as if a marker had been placed at 41.38, 2.17 with
            // zoom 9.
            html = site.Post(Form, html, new Dictionary<string, string> {
                { Name(html, "hdnMarker"), "true" }, { Name(html, "hdnLatitud"), "41.38" }, { Name(html, "hdnLongitud"), "2.17" },
                { Name(html, "zoom"), "9" }, { Name(html, "hdnIconUrl"), "/testimg/uno.png" }, { "SaveButton", "Save" } });
            // HtmlDecode undoes any escaping in the farm file before the attributes are matched.
            Assert.Contains("latitud=\"41.38\" longitud=\"2.17\" zoom=\"9\" markerImg=\"/testimg/uno.png\"", System.Net.WebUtility.HtmlDecode(site.FarmText));
            Assert.Contains("contexto.latitud = '41.38';", html);
            Assert.Contains("contexto.markerIconUrl = '/testimg/uno.png';", html);
            Assert.Contains("map_canvas", html);

            string edit = site.Get(site.LastUrl.Replace("Mode=Display", "Mode=Edit"));
            Assert.Contains("value=\"41.38\"", edit);
            Assert.Contains("value=\"/testimg/uno.png\"", edit);
        }

        [Fact]
        public void ARequiredLocationNeedsAMarkerAndAnEmptyOneDisplaysPlainly()
        {
            var site = new WebSite();
            // A post with no hidden fields carries no marker, so the required field refuses it and
            // the page stays out of display mode.
            string refused = site.Post(Form, site.Get(Form), new Dictionary<string, string> { { "SaveButton", "Save" } });
            Assert.Contains("You must place a marker on the map.", refused);
            Assert.DoesNotContain("Mode=Display", site.LastUrl);

            // Items 1 and 2 hold no location: their display pages render without map_canvas.
            string empty = site.Get(Form + "&ID=1&Mode=Display");
            Assert.DoesNotContain("map_canvas", empty);
            string blank = site.Get(Form + "&ID=2&Mode=Display");
            Assert.Contains("Lugares: Display item 2", blank);
            Assert.DoesNotContain("map_canvas", blank);
        }
    }
}
