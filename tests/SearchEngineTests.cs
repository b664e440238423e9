/*
 * Checks two search result web parts, which render results for the query string k and an optional
 * scope s, and checks that ConsultaDOM returns a keyword query as XML. Part cuts each web part's
 * output out of the whole page, so the assertions for one part cannot be satisfied by the other.
 */
using Talnevan.Blog.Search.Engine;
using Xunit;

namespace Talnevan.Tests
{
    public class SearchEngineTests
    {
        /// <summary>The part of the web part page that one web part rendered.</summary>
        private static string Part(string pHtml, string pId)
        {
            // If no div has the id, IndexOf returns -1 and Substring throws, which fails the test.
            int start = pHtml.IndexOf("<div id=\"" + pId + "\"");
            // The cut ends at the first closing div after the start, so only the text before any
            // nested closing div is searched.
            return pHtml.Substring(start, pHtml.IndexOf("</div>", start) - start);
        }

        [Fact]
        public void BothWebPartsListTheResultsOfTheQueryString()
        {
            var site = new WebSite();
            string html = site.Get("/?k=ventas");
            // Without a scope, both parts list the same document with its link, description and
            // author.
            foreach (string part in new[] { "WebPartResultadoSearch", "WebPartResultadoSearchSql" })
            {
                Assert.Contains("<a href=\"http://127.0.0.1:8080/Documentos/enero.docx\" target=\"blank\">Ventas de enero</a>", Part(html, part));
                Assert.Contains("<td class=\"srch-Description\">Informe de ventas</td>", Part(html, part));
                Assert.Contains("Brien</a>", Part(html, part));
            }
            string blogs = site.Get("/?k=ventas&s=Blogs");
            // With s=Blogs, the first part drops the document, while the SQL part lists the blog
            // entry.
            Assert.DoesNotContain("Ventas de enero", Part(blogs, "WebPartResultadoSearch"));
            Assert.Contains("Ventas y clientes", Part(blogs, "WebPartResultadoSearchSql"));
            // A query containing an apostrophe, sent URL-encoded as %27, still finds the entry in
            // the SQL part.
            Assert.Contains("Ventas y clientes", Part(site.Get("/?k=O%27Brien"), "WebPartResultadoSearchSql"));
        }

        [Fact]
        public void WebPartsAskForATextAndSayWhenNothingMatches()
        {
            var site = new WebSite();
            Assert.Contains("Debe Ingresar un texto para buscar", Part(site.Get("/"), "WebPartResultadoSearchSql"));
            string none = site.Get("/?k=inexistente");
            Assert.Contains("No hay resultados para su búsqueda", Part(none, "WebPartResultadoSearch"));
            Assert.Contains("No hay resultados para su búsqueda", Part(none, "WebPartResultadoSearchSql"));
        }

        [Fact]
        public void KeywordQueryAsXmlHasOneRowPerResult()
        {
            using (new FarmFile())
            {
                var xml = new ConsultaDOM("ventas", "Documentos").GetResultadoBusqueda();
                Assert.Equal("Ventas de enero", xml.SelectSingleNode("/Results/RelevantResults/Title").InnerText);
                // A query that matches nothing gives a document with no child at all.
                Assert.Null(new ConsultaDOM("nada", string.Empty).GetResultadoBusqueda().FirstChild);
            }
        }
    }
}
