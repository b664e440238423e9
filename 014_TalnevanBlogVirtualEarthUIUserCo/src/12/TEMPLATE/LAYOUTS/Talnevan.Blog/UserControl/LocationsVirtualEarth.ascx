<%@ Control Language="C#" AutoEventWireup="true" Inherits="Talnevan.Blog.VirtualEarth.UI.UserControl.LocationsVirtualEarth, Talnevan.Blog.VirtualEarth.UI.UserControl" %>
<div class="ms-vb">
    <asp:DropDownList ID="ddlPuntos" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlPuntosMapas_SelectedIndexChanged" />
    <asp:Label ID="lblDireccion" runat="server" />
</div>
<div id="mapaVirtualEarth" style="position: relative; width: 600px; height: 400px;"></div>
<script type="text/javascript">
    var mMapaVirtualEarth = null;

    // Centra el mapa en el punto con el zoom indicado (Virtual Earth 6.2).
    function GetMap(pLatLong, pZoom) {
        mMapaVirtualEarth = new VEMap('mapaVirtualEarth');
        mMapaVirtualEarth.LoadMap(pLatLong, pZoom);
    }

    // Agrega la chincheta del punto con su titulo y su descripcion.
    function AddPushpin(pLatLong, pTitulo, pDescripcion) {
        var lPin = new VEShape(VEShapeType.Pushpin, pLatLong);
        lPin.SetTitle(pTitulo);
        lPin.SetDescription(pDescripcion);
        mMapaVirtualEarth.AddShape(lPin);
    }

    // LoadMapa existe cuando se ha elegido un punto; sin el control de Virtual Earth no se dibuja.
    window.onload = function () {
        if (typeof LoadMapa === 'function' && typeof VEMap !== 'undefined') {
            LoadMapa();
        }
    };
</script>
