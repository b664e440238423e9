using System.Linq;
using Microsoft.Office.Server.Search.Query;
using Talnevan.Blog.Search.Engine;
using Xunit;

namespace Talnevan.Tests
{
    public class SearchEngineTests
    {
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
