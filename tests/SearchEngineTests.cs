using System.Linq;
using Microsoft.Office.Server.Search.Query;
using Talnevan.Blog.Search.Engine;
using Xunit;

namespace Talnevan.Tests
{
    public class SearchEngineTests
    {
        /// <summary>The part of the web part page that one web part rendered.</summary>
        private static string Part(string pHtml, string pId)
        {
            int start = pHtml.IndexOf("<div id=\"" + pId + "\"");
            return pHtml.Substring(start, pHtml.IndexOf("</div>", start) - start);
        }

        [Fact]
        public void BothWebPartsListTheResultsOfTheQueryString()
        {
            var site = new WebSite();
            string html = site.Get("/?k=ventas");
            foreach (string part in new[] { "WebPartResultadoSearch", "WebPartResultadoSearchSql" })
            {
                Assert.Contains("<a href=\"http://127.0.0.1:8080/Documentos/enero.docx\" target=\"blank\">Ventas de enero</a>", Part(html, part));
                Assert.Contains("<td class=\"srch-Description\">Informe de ventas</td>", Part(html, part));
                Assert.Contains("Brien</a>", Part(html, part));
            }
            string blogs = site.Get("/?k=ventas&s=Blogs");
            Assert.DoesNotContain("Ventas de enero", Part(blogs, "WebPartResultadoSearch"));
            Assert.Contains("Ventas y clientes", Part(blogs, "WebPartResultadoSearchSql"));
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
        public void KeywordQueryFindsTheWordsWithinTheScope()
        {
            using (new FarmFile())
            {
                var all = new ConsultaDOM("ventas", string.Empty).GetResultadoBusquedaCol();
                Assert.Equal(new[] { "Ventas de enero", "Blog de O'Brien" }, all.Select(r => r.Title).OrderByDescending(t => t.Length).ToArray());

                var blogs = new ConsultaDOM("ventas", "Blogs").GetResultadoBusquedaCol();
                Assert.Equal("Blog de O'Brien", Assert.Single(blogs).Title);
                Assert.Equal(300, blogs[0].Size);

                Assert.Null(new ConsultaDOM("inexistente", string.Empty).GetResultadoBusquedaCol());
            }
        }

        [Fact]
        public void KeywordQueryAsXmlHasOneRowPerResult()
        {
            using (new FarmFile())
            {
                var xml = new ConsultaDOM("ventas", "Documentos").GetResultadoBusqueda();
                Assert.Equal("Ventas de enero", xml.SelectSingleNode("/Results/RelevantResults/Title").InnerText);
                Assert.Null(new ConsultaDOM("nada", string.Empty).GetResultadoBusqueda().FirstChild);
            }
        }

        [Fact]
        public void SqlQueryEscapesQuotesAndFiltersScope()
        {
            using (new FarmFile())
            {
                Assert.Equal(2, new ConsultaSQL("ventas", string.Empty).GetResultadoBusquedaCol().Count);
                var r = new ConsultaSQL("O'Brien", "Blogs").GetResultadoBusquedaCol();
                Assert.Equal("http://127.0.0.1:8080/blog/1", Assert.Single(r).Path);
                Assert.Null(new ConsultaSQL("O'Brien", "Documentos").GetResultadoBusquedaCol());
            }
        }

        [Fact]
        public void UnknownProviderOrMalformedSqlThrows()
        {
            using (new FarmFile())
            {
                var q = new FullTextSqlQuery(Microsoft.Office.Server.ServerContext.GetContext("SSPSidmossfa"));
                q.QueryText = "SELECT Title FROM Scope() WHERE FREETEXT('x'";
                Assert.Throws<QueryMalformedException>(() => q.Execute());
                Assert.Throws<System.ArgumentException>(() => Microsoft.Office.Server.ServerContext.GetContext("Otro"));
            }
        }
    }
}
