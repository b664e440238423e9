// Client side of the GeoLocation field in Display: a read-only map centred on the stored location,
// with its marker, drawn with Google Maps (API v2) when its script could be loaded.
var Talnevan = Talnevan || {};
Talnevan.GeoLocation = Talnevan.GeoLocation || {};
Talnevan.GeoLocation.Contexto = {};

Talnevan.GeoLocation.f = {
    Inicializar: function () {
        var c = Talnevan.GeoLocation.Contexto;
        if (typeof GMap2 === 'undefined') {
            c.mapContainer.innerText = 'lat: ' + c.latitud + ', lng: ' + c.longitud;
            return;
        }
        var lPunto = new GLatLng(parseFloat(c.latitud), parseFloat(c.longitud));
        var lMapa = new GMap2(c.mapContainer);
        lMapa.setCenter(lPunto, parseInt(c.zoom, 10));
        var lIcono = new GIcon(G_DEFAULT_ICON);
        if (c.markerIconUrl) lIcono.image = c.markerIconUrl;
        lMapa.addOverlay(new GMarker(lPunto, { icon: lIcono }));
    }
};
