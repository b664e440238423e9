using Talnevan.Blog.VirtualEarth.DataMap;
using Xunit;

namespace Talnevan.Tests
{
    public class MapDataTests
    {
        [Fact]
        public void ReadsThePointsOfTheListAndOneById()
        {
            using (new FarmFile(string.Empty))
            {
                var puntos = Fachada.GetPuntosMapa("Puntos");
                Assert.Equal(2, puntos.Count);
                Assert.Equal("Sol", puntos[0].Nombre);
                Assert.Equal("-3.7038", puntos[0].Longitud);

                var cibeles = Fachada.GetHPuntoMapaPorId("2", "Puntos");
                Assert.Equal("Plaza de Cibeles", cibeles.Direccion1);
                Assert.Equal(string.Empty, cibeles.Telefono);

                Assert.Null(Fachada.GetPuntosMapa("Vacia"));
            }
        }
    }
}
