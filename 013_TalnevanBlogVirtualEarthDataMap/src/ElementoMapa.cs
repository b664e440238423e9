/*
 * Holds one map point as text fields (name, two address lines, phone, latitude, longitude) plus an
 * integer id, each exposed through a get/set property.
 */
namespace Talnevan.Blog.VirtualEarth.DataMap
{
    public class ElementoMapa
    {
        /// <summary>
        /// Every field starts at zero or an empty string, so a property reads null only if a caller
        /// assigns null.
        /// </summary>
        private int lId = 0;
        private string mNombre = string.Empty;
        private string mDireccion1 = string.Empty;
        private string mDireccion2 = string.Empty;
        private string mTelefono = string.Empty;
        private string mLatitud = string.Empty;
        private string mLongitud = string.Empty;

        public int Id { get { return lId; } set { lId = value; } }
        public string Nombre { get { return mNombre; } set { mNombre = value; } }
        public string Direccion1 { get { return mDireccion1; } set { mDireccion1 = value; } }
        public string Direccion2 { get { return mDireccion2; } set { mDireccion2 = value; } }
        public string Telefono { get { return mTelefono; } set { mTelefono = value; } }
        public string Latitud { get { return mLatitud; } set { mLatitud = value; } }
        public string Longitud { get { return mLongitud; } set { mLongitud = value; } }

        public ElementoMapa()
        {
        }

        /// <summary>
        /// Sets only the id, name and coordinates; both address lines and the phone stay empty.
        /// </summary>
        public ElementoMapa(int pId, string pNombre, string pLatitud, string pLongitud)
        {
            lId = pId; 
            mNombre = pNombre;
            mLatitud = pLatitud;
            mLongitud = pLongitud;
        }
    }
}
