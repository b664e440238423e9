/*
 * Struct holding four plain strings that describe a map point: Latitud, Longitud, Zoom and a
 * marker image URL.
 */
using Microsoft.SharePoint;
using System.Web.UI;

namespace Talnevan.GeoLocation.FieldType
{
    struct GeoLocationData
    {
        /// <summary>
        /// Kept as text; nothing here parses or range-checks them.
        /// </summary>
        public string Latitud;
        public string Longitud;
        public string Zoom;
        public string ImageMarkerUrl;
    }
}
