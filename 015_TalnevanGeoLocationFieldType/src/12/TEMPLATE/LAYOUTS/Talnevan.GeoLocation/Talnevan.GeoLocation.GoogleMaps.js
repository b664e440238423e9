// Client side of the GeoLocation field in New and Edit: keeps the latitude and longitude boxes,
// the hidden fields the control reads (marker, latitude, longitude, zoom, icon) and the map in
// step. The map is drawn with Google Maps (API v2) when its script could be loaded.
var Talnevan = Talnevan || {};
Talnevan.GeoLocation = Talnevan.GeoLocation || {};

// Filled by the control's script with its controls and settings.
Talnevan.GeoLocation.Contexto = {};

Talnevan.GeoLocation.f = (function () {
    var mMap = null;
    var mMarker = null;

    function Ctx() { return Talnevan.GeoLocation.Contexto; }

    // A box's number in the page's culture to the invariant form kept in the hidden fields.
    function Invariante(pTexto) { return pTexto.split(Ctx().decimalSeparator).join('.'); }
    function Local(pValor) { return String(pValor).split('.').join(Ctx().decimalSeparator); }

    function HayMapa() { return typeof GMap2 !== 'undefined' && typeof GBrowserIsCompatible !== 'undefined' && GBrowserIsCompatible(); }

    function PonerMarcador(pLat, pLng) {
        var c = Ctx();
        c.hdnLatitud.value = pLat;
        c.hdnLongitud.value = pLng;
        c.latitud.value = Local(pLat);
        c.longitud.value = Local(pLng);
        c.hdnMarker.value = 'true';
        if (mMap) {
            if (mMarker) mMap.removeOverlay(mMarker);
            var lPunto = new GLatLng(parseFloat(pLat), parseFloat(pLng));
            var lIcono = new GIcon(G_DEFAULT_ICON);
            if (c.hdnIconUrl.value) lIcono.image = c.hdnIconUrl.value;
            mMarker = new GMarker(lPunto, { icon: lIcono, draggable: true });
            GEvent.addListener(mMarker, 'dragend', function (p) { PonerMarcador(String(p.lat()), String(p.lng())); });
            mMap.addOverlay(mMarker);
        }
    }

    return {
        Inicializar: function () {
            var c = Ctx();
            if (HayMapa()) {
                mMap = new GMap2(c.mapContainer);
                mMap.addControl(new GLargeMapControl());
                mMap.setCenter(new GLatLng(parseFloat(Invariante(c.latitud.value)), parseFloat(Invariante(c.longitud.value))), parseInt(c.zoom.value, 10));
                GEvent.addListener(mMap, 'click', function (o, p) { if (p) PonerMarcador(String(p.lat()), String(p.lng())); });
                GEvent.addListener(mMap, 'zoomend', function (a, b) { c.zoom.value = b; });
            }
            if (c.hdnLatitud.value !== '' && c.hdnLongitud.value !== '') {
                PonerMarcador(c.hdnLatitud.value, c.hdnLongitud.value);
            }
            c.latitud.onchange = c.longitud.onchange = Talnevan.GeoLocation.f.CentrarLatLng;
        },

        BorrarMarcador: function () {
            var c = Ctx();
            if (mMap && mMarker) mMap.removeOverlay(mMarker);
            mMarker = null;
            c.hdnMarker.value = '';
            c.hdnLatitud.value = '';
            c.hdnLongitud.value = '';
        },

        // Places the marker at the boxes' latitude and longitude and centres the map there.
        CentrarLatLng: function () {
            var c = Ctx();
            var lLat = Invariante(c.latitud.value), lLng = Invariante(c.longitud.value);
            if (isNaN(parseFloat(lLat)) || isNaN(parseFloat(lLng))) return;
            PonerMarcador(lLat, lLng);
            if (mMap) mMap.setCenter(new GLatLng(parseFloat(lLat), parseFloat(lLng)));
        },

        SeleccionarMarcador: function (pSpan) {
            var c = Ctx();
            var lUrl = pSpan.style.backgroundImage.replace(/^url\(["']?/, '').replace(/["']?\)$/, '');
            c.hdnIconUrl.value = lUrl;
            if (c.hdnMarker.value !== '') PonerMarcador(c.hdnLatitud.value, c.hdnLongitud.value);
            Talnevan.GeoLocation.f.OcultarElegirImagen();
        },

        MostrarElegirImagen: function () {
            var d = Ctx().divElegirImagen;
            d.style.display = 'block';
            d.style.opacity = '1';
            d.style.filter = 'alpha(opacity=100)';
        },

        OcultarElegirImagen: function () {
            var d = Ctx().divElegirImagen;
            d.style.opacity = '0';
            d.style.filter = 'alpha(opacity=0)';
            d.style.display = 'none';
        }
    };
})();
