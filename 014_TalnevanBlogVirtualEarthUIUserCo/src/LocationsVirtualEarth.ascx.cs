using System;
using System.Web;
using System.Web.UI.WebControls;
using Talnevan.Blog.VirtualEarth.DataMap;

namespace Talnevan.Blog.VirtualEarth.UI.UserControl
{
    /// <summary>
    /// This control lists the points of the list named by NombreLista. Picking one centres the map
    /// on it and shows its address beside the list.
    /// </summary>
    public class LocationsVirtualEarth : System.Web.UI.UserControl
    {
        #region Controles

        protected DropDownList ddlPuntos;
        protected Label lblDireccion;

        #endregion Controles

        #region Atributos

        /// <summary>
        ///     Define el script de configuración del centro del mapa y el punto que se mostrará en el  mapa.
        /// </summary>
        private string mScriptMapa =
            "function LoadMapa(){var lVeLatLOng = new VELatLong(parseFloat('{0}'), parseFloat('{1}'));GetMap(lVeLatLOng,{2});AddPushpin(lVeLatLOng,'{3}','{4}');};";

        private string mNombreLista = string.Empty;

        /// <summary>
        ///     Define el nombre de la lista que se leerá de la base de datos.
        /// </summary>
        public string NombreLista
        {
            get { return mNombreLista; }
            set { mNombreLista = value; }
        }

        #endregion Atributos

        #region Eventos de la página

        /// <summary>
        ///     Carga los metodos del js de Virtual Earth de la página y rellena el combo con los puntos del mapa.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">EventArgs.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            Page.ClientScript.RegisterClientScriptInclude(GetType(), "VirtualEarth",
                "http://dev.virtualearth.net/mapcontrol/mapcontrol.ashx?v=6.2");

            // The list is filled only on the first load. On postbacks the items come back from
            // view state, so the current selection is kept.
            if (!IsPostBack)
                CargarDatosMapas();
        }

        /// <summary>
        ///     Se ejecuta cuando se cambia el punto del mapa.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">EventArgs.</param>
        protected void ddlPuntosMapas_SelectedIndexChanged(object sender, EventArgs e)
        {
            //Revisa cuando se opción se selecciona.
            if (!ddlPuntos.SelectedItem.Text.Equals("Select a point"))
            {
                //Extrae el punto de la lista, con el IdMapa.
                var lIdMapa = Convert.ToInt32(ddlPuntos.SelectedItem.Value);
                // The id goes back out as a string because it is looked up inside the list named
                // by NombreLista.
                var lElemento = Fachada.GetPuntoMapaPorId(lIdMapa.ToString(), mNombreLista);

                // A point deleted since the list was filled is not found: it gets no map script.
                if (lElemento != null)
                {
                    //Le pasa el punto a la función que arma el punto.
                    Page.ClientScript.RegisterClientScriptBlock(GetType(), "MapaVirtualEarth", ArmarPuntoParaMapa(lElemento),
                        true);
                }

                // A point without an address, or not found, clears the previous point's address.
                if (lElemento != null && !lElemento.Direccion1.Equals(string.Empty))
                {
                    lblDireccion.Text = HttpUtility.HtmlEncode(lElemento.Direccion1);
                }
                else
                {
                    lblDireccion.Text = string.Empty;
                }
            }
            else
            {
                lblDireccion.Text = string.Empty;
            }
        }

        #endregion Eventos de la página

        #region Metodos Privados

        /// <summary>
        ///     Carga los datos (puntos) en el combo de puntos del mapa.
        /// </summary>
        private void CargarDatosMapas()
        {
            // Extrae los puntos del mapa.
            var lLista = Fachada.GetPuntosMapa(mNombreLista);

            // Limpia el combo.
            ddlPuntos.Items.Clear();

            //Llena el combo.
            ddlPuntos.Items.Add("Select a point");
            // A null result leaves only the "Select a point" entry in the list.
            if (lLista != null)
            {
                foreach (var lPunto in lLista)
                {
                    ddlPuntos.Items.Add(new ListItem(lPunto.Nombre, lPunto.Id.ToString()));
                }
            }
        }

        /// <summary>
        ///     Crea la cadena completa del mapa para generar el HTML del  mapa con un punto en el que va a realizar el zoom.
        /// </summary>
        /// <param name="pElemento">Datos del elemento que se quiere utilizar para el marco.</param>
        /// <returns>Cadena completa con el HTML necesario para generar el HTML del mapa.</returns>
        private string ArmarPuntoParaMapa(ElementoMapa pElemento)
        {
            // The placeholders are filled with Replace rather than string.Format. With Format, the
            // literal braces of the JavaScript function body would be read as format items.
            var lCadenaParaScript = mScriptMapa;

            // When pElemento is null, the template goes back with its placeholders still in it.
            if (pElemento != null)
            {
                // The coordinates are the list's text. JavaScript-encoded inside quoted literals
                // they can't end the script, and parseFloat turns them into numbers.
                lCadenaParaScript = lCadenaParaScript.Replace("{0}", HttpUtility.JavaScriptStringEncode(pElemento.Latitud));
                lCadenaParaScript = lCadenaParaScript.Replace("{1}", HttpUtility.JavaScriptStringEncode(pElemento.Longitud));
                // This is the fixed zoom level passed to GetMap for every point.
                lCadenaParaScript = lCadenaParaScript.Replace("{2}", "5");
                // The name is HTML-encoded because the pin shows it as markup. The result is then
                // JavaScript-encoded because it lands inside a single-quoted literal, where a
                // quote in the name would otherwise end the string.
                lCadenaParaScript = lCadenaParaScript.Replace("{3}",
                    HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(pElemento.Nombre)));
                // This text keeps its own <b> and <br/> tags, so it gets only JavaScript encoding.
                // Each field was already HTML-encoded while the text was being built.
                lCadenaParaScript = lCadenaParaScript.Replace("{4}",
                    HttpUtility.JavaScriptStringEncode(ArmarTextoDescripcionPunto(pElemento)));
            }

            return lCadenaParaScript;
        }

        /// <summary>
        ///     Arma el texto que se muestra en el marco del punto que aparece en el mapa.
        /// </summary>
        /// <param name="pElemento">Datos del punto que  se tomarán para armar el mensaje.</param>
        /// <returns>Texto que se mostrará en el marco.</returns>
        private string ArmarTextoDescripcionPunto(ElementoMapa pElemento)
        {
            // Empty fields are left out of the text. If both are empty, the result is an empty
            // string.
            var lTexto = string.Empty;

            if (!pElemento.Direccion1.Equals(string.Empty))
            {
                lTexto += "<b>Dirección 1: </b>" + HttpUtility.HtmlEncode(pElemento.Direccion1) + "<br/>";
            }
            if (!pElemento.Telefono.Equals(string.Empty))
            {
                lTexto += "<b>Telefono: </b>" + HttpUtility.HtmlEncode(pElemento.Telefono) + "<br/>";
            }

            return lTexto;
        }

        #endregion Metodos Privados
    }
}
