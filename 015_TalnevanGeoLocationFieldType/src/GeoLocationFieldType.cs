/*
 * Renders a map-based location picker for a custom SharePoint field and turns the chosen point
 * into the stored field value. In edit mode, CreateChildControls builds controls in a fixed order:
 * marker image list, container table, map div, toolbar and hidden fields, then the client script
 * with control IDs filled in. After that the scripts are registered on the page. Browser script
 * reads and writes the hidden fields. On postback, Value turns them into an HTML fragment whose
 * hidden span carries the raw values. In display mode, GetFieldValue reads that span back, and
 * RenderFieldForDisplay writes a read-only map inline.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Talnevan.GeoLocation.CommunLibrary;
using System.Text.RegularExpressions;

namespace Talnevan.GeoLocation.FieldType
{
  public class GeoLocationFieldType : BaseFieldControl
  {
    /// <summary>
    /// The field whose settings supply the map key, default coordinates, zoom level, marker URL and
    /// Required flag; when it is null, CreateChildControls builds nothing.
    /// </summary>
    private GeoLocation mField;

    // Controles principales
    protected HtmlGenericControl mDiv;
    protected TextBox txtLatitud;
    protected TextBox txtLongitud;
    protected HiddenField hdnZoom;
    protected HiddenField hdnMarker;
    protected HiddenField hdnIconUrl;
    protected HiddenField hdnLatitud;
    protected HiddenField hdnLongitud;

    // Controles del panel de control
    protected Table tblPanelDeControl;

    // Tablas contenedoras de todo
    protected Table tblPanelDeControlDerecho;
    protected Table tblContenedor;

    // Controles de marcadores
    protected HtmlGenericControl divElegirImagen;
    protected HtmlGenericControl lnkElegirImagen;

    /// <summary>
    /// Filled by CrearImagenesDeMarcadores and read by both the marker picker in
    /// CrearPanelDeControl and CreatePreLoadingImageScript, so it must be built before either of
    /// them runs.
    /// </summary>
    private List<string> mMarkersImgUrls;
    
    /// <summary>
    /// The base control loads the rendering template with this name, and its TemplateContainer is
    /// where the edit-mode tables and hidden fields are added.
    /// </summary>
    protected override string DefaultTemplateName
    {
      get
      {
        return "GeoLocation";
      }
    }

    public GeoLocationFieldType(GeoLocation pParentField)
    {
      mField = pParentField;
    }

    /// <summary>
    /// The edit-mode steps depend on their order: CrearContenedorPrincipal must run before
    /// CrearContenedorMapa and CrearPanelDeControl, which index its rows. InicializarContexto needs
    /// every control created so it can read their ClientIDs.
    /// </summary>
    protected override void CreateChildControls()
    {
      if (this.mField == null)
        return;

      base.CreateChildControls();
      
      // Display mode builds a map only when a stored value exists; with a null or empty value no
      // map div is created, and RenderFieldForDisplay falls back to the base rendering.
      if (base.ControlMode == SPControlMode.Display)
      {
        if (this.ItemFieldValue != null && !string.IsNullOrEmpty(this.ItemFieldValue.ToString()))
        {
          GeoLocationData fieldData = this.GetFieldValue(this.ItemFieldValue.ToString());
                    
          this.CrearContenedorMapaDisplayMode();
          this.InicializarContextoDisplayMode(fieldData);
        }
        return;
      }
      
      this.CrearImagenesDeMarcadores();
      this.CrearContenedorPrincipal();
      this.CrearContenedorMapa();
      this.CrearPanelDeControl();
      
      this.InicializarContexto();
      this.RegistrarScripts();
    }

    
    

    #region Scripts

    /// <summary>
    /// Template whose key placeholder is replaced from the field's MapKey, in InicializarContexto
    /// or InicializarContextoDisplayMode, before it is registered or written out; it already
    /// carries its own script tags.
    /// </summary>
    private string mGoogleKeyScript = @"<script src=""http://maps.google.com/maps?file=api&amp;v=2&amp;key=GOOGLE_API_KEY&sensor=false"" type=""text/javascript""></script>";
    /// <summary>
    /// Edit-mode startup script. It keeps any existing window.onload handler and runs it first,
    /// then points the client context at each control by ID and calls Inicializar. The uppercase
    /// tokens are replaced with real ClientIDs before registration.
    /// </summary>
    private string mGeoLocationScript = @"
(function(){
var old_load = window.onload;
window.onload = function() {
if (typeof old_load !== 'undefined' && old_load != null)
    old_load();
var contexto = Talnevan.GeoLocation.Contexto;
contexto.mapContainer = document.getElementById('DIV_ID');
contexto.latitud = document.getElementById('TXT_LATITUD_ID');
contexto.longitud = document.getElementById('TXT_LONGITUD_ID');
contexto.hdnLatitud = document.getElementById('HDN_LATITUD_ID');
contexto.hdnLongitud = document.getElementById('HDN_LONGITUD_ID');
contexto.zoom = document.getElementById('HDN_ZOOM_ID');
contexto.hdnMarker = document.getElementById('HDN_MARKER_ID');
contexto.hdnIconUrl = document.getElementById('HDN_ICON_URL_ID');
contexto.decimalSeparator = 'DECIMAL_SEPARATOR';
contexto.divElegirImagen = document.getElementById('DIV_ELEJIR_IMAGEN_ID');
contexto.linkElegirImagen = document.getElementById('LINK_ELEJIR_IMAGEN_ID');
contexto.panelDeControl = document.getElementById('TBL_PANEL_DE_CONTROL_ID');
contexto.icon = null;
contexto.centerText = 'Centrar';
Talnevan.GeoLocation.f.Inicializar();
}
})();";

    /// <summary>
    /// Display-mode counterpart that passes stored values instead of control IDs; each value goes
    /// into a single-quoted literal and is escaped by EncodeJsString first.
    /// </summary>
    private string mGeoLocationDisplayModeScript = @"
(function(){
var old_load = window.onload;
window.onload = function() {
if (typeof old_load !== 'undefined' && old_load != null)
    old_load();
var contexto = Talnevan.GeoLocation.Contexto;
contexto.mapContainer = document.getElementById('DIV_ID');
contexto.latitud = 'LATITUD_VALUE';
contexto.longitud = 'LONGITUD_VALUE';
contexto.zoom = 'ZOOM_VALUE';
contexto.markerIconUrl = 'MARKER_ICON_URL';
Talnevan.GeoLocation.f.Inicializar();
}
})();";

    /// <summary>
    /// Places a 600 by 400 pixel map div in the left cell of the container's second row, which
    /// exists only after CrearContenedorPrincipal has run.
    /// </summary>
    private void CrearContenedorMapa()
    {
      this.mDiv = new HtmlGenericControl("div");
      this.mDiv.ID = "map_canvas";

      this.mDiv.Style.Add("width", "600px");
      this.mDiv.Style.Add("height", "400px");

      this.tblContenedor.Rows[1].Cells[0].Controls.Add(this.mDiv);
    }

    /// <summary>
    /// Each Replace swaps one placeholder for the rendered ID of a control created earlier in
    /// CreateChildControls; a control that was not yet built would cause a null reference here.
    /// </summary>
    private void InicializarContexto()
    {
      this.mGeoLocationScript = this.mGeoLocationScript.Replace("DIV_ID", this.mDiv.ClientID);
      this.mGeoLocationScript = this.mGeoLocationScript.Replace("TXT_LATITUD_ID", this.txtLatitud.ClientID);
      this.mGeoLocationScript = this.mGeoLocationScript.Replace("TXT_LONGITUD_ID", this.txtLongitud.ClientID);
      this.mGeoLocationScript = this.mGeoLocationScript.Replace("HDN_ZOOM_ID", this.hdnZoom.ClientID);
      this.mGeoLocationScript = this.mGeoLocationScript.Replace("HDN_MARKER_ID", this.hdnMarker.ClientID);
      this.mGeoLocationScript = this.mGeoLocationScript.Replace("HDN_ICON_URL_ID", this.hdnIconUrl.ClientID);
      this.mGeoLocationScript = this.mGeoLocationScript.Replace("DIV_ELEJIR_IMAGEN_ID", this.divElegirImagen.ClientID);
      this.mGeoLocationScript = this.mGeoLocationScript.Replace("LINK_ELEJIR_IMAGEN_ID", this.lnkElegirImagen.ClientID);
      this.mGeoLocationScript = this.mGeoLocationScript.Replace("TBL_PANEL_DE_CONTROL_ID", this.tblPanelDeControl.ClientID);
      this.mGeoLocationScript = this.mGeoLocationScript.Replace("HDN_LATITUD_ID", this.hdnLatitud.ClientID);
      this.mGeoLocationScript = this.mGeoLocationScript.Replace("HDN_LONGITUD_ID", this.hdnLongitud.ClientID);
      // The client receives the same decimal separator the server uses for the text boxes, so both
      // sides format coordinates alike.
      this.mGeoLocationScript = this.mGeoLocationScript.Replace("DECIMAL_SEPARATOR", Idioma.GetDecimalSeparator());

      this.mGoogleKeyScript = this.mGoogleKeyScript.Replace("GOOGLE_API_KEY", this.mField.MapKey);
      
    }

    /// <summary>
    /// Each block is keyed by this type plus a fixed name, so ASP.NET keeps only the first
    /// registration of a key on a page. The boolean false is used for strings that already contain
    /// their own tags; true makes ASP.NET wrap plain script in script tags.
    /// </summary>
    private void RegistrarScripts()
    {
      this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "GeoLocationMapKey", this.mGoogleKeyScript, false);
      this.Page.ClientScript.RegisterClientScriptInclude(this.GetType(), "GeoLocationGoogleMaps", "/_layouts/Talnevan.GeoLocation/Talnevan.GeoLocation.GoogleMaps.js");
      this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "GeoLocationCss", @"<link href=""/_layouts/Talnevan.GeoLocation/Talnevan.GeoLocation.css"" type=""text/css"" rel=""stylesheet""/>", false);
      this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "GeoLocationMap", this.mGeoLocationScript, true);
      this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "GeoLocationPreLoadImg", this.CreatePreLoadingImageScript(), true);

    }

    #endregion Scripts

    /// <summary>
    /// Builds the one-row toolbar in the container's first row: delete-marker icon and link,
    /// latitude and longitude boxes, locate icon and link, marker-image picker, and a filler cell.
    /// It then adds the hidden fields that the client script and Value exchange data through.
    /// </summary>
    private void CrearPanelDeControl()
    {
      this.tblPanelDeControl = new Table();
      this.tblPanelDeControl.CssClass = "ms-toolbar";
      this.tblPanelDeControl.CellPadding = 2;
      this.tblPanelDeControl.CellSpacing = 0;
      this.tblPanelDeControl.BorderWidth = 1;
      this.tblPanelDeControl.Width = Unit.Percentage(100);

      this.tblContenedor.Rows[0].Cells[0].Controls.Add(this.tblPanelDeControl);

      // - Creando fila. Botón borrar marcador y controles de latitud y longitud
      TableRow newRow = new TableRow();
     
      // - Controles de borrar marcador
      TableCell newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      newCell.Style.Add("padding-left", "7px");
      // An empty nowrap attribute keeps the icon and its text on one line within the toolbar cell.
      newCell.Attributes.Add("nowrap", "");
      HtmlGenericControl img = new HtmlGenericControl("img");
      img.Attributes.Add("height", "18");
      img.Attributes.Add("width", "16");
      img.Attributes.Add("align", "absmiddle");
      img.Attributes.Add("alt", Idioma.GetString("GeoLocationFieldType_DeleteMarker"));
      img.Style.Add("border-width", "0px");
      img.Attributes.Add("src", "/_layouts/images/delitem.gif");
      img.Style.Add("cursor", "pointer");
      img.Attributes.Add("onclick", "javascript:Talnevan.GeoLocation.f.BorrarMarcador();");
      newCell.Controls.Add(img);
      newRow.Cells.Add(newCell);

      newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      newCell.Attributes.Add("nowrap", "");
      newCell.Style.Add("padding-left", "1px");
      HtmlGenericControl anchor = new HtmlGenericControl("a");
      anchor.Attributes.Add("class", "ms-toolbar");
      // Returning false stops the browser from following the link's empty javascript href after
      // the handler runs.
      anchor.Attributes.Add("onclick", "javascript:Talnevan.GeoLocation.f.BorrarMarcador();return false;");
      anchor.Attributes.Add("onfocus", "javascript:this.blur();");
      anchor.Attributes.Add("href", "javascript:;");
      anchor.InnerText = Idioma.GetString("GeoLocationFieldType_DeleteMarker");
      newCell.Controls.Add(anchor);
      newRow.Cells.Add(newCell);
      

      newCell = new TableCell();
      newCell.CssClass = "ms-separator";
      newCell.Text = "|";
      newRow.Cells.Add(newCell);
      

      newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      newCell.Attributes.Add("nowrap", "");
      Label label = new Label();
      label.Text = Idioma.GetString("GeoLocationFieldType_Latitude");
      newCell.Controls.Add(label);
      newRow.Cells.Add(newCell);

      this.txtLatitud = new TextBox();
      // Field settings hold coordinates with a dot; for display the dot becomes the locale
      // separator, so a default of 40.41 shows as 40,41 when the separator is a comma.
      this.txtLatitud.Text = this.mField.Latitud.Replace(".", Idioma.GetDecimalSeparator());
      this.txtLatitud.CssClass = "ms-long";
      this.txtLatitud.Width = Unit.Pixel(49);

      newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      newCell.Style.Add("padding-left", "3px");
      newCell.Controls.Add(this.txtLatitud);
      newRow.Cells.Add(newCell);

      newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      newCell.Attributes.Add("nowrap", "");
      newCell.Style.Add("padding-left", "5px");
      label = new Label();
      label.Text = Idioma.GetString("GeoLocationFieldType_Longitude");
      newCell.Controls.Add(label);
      newRow.Cells.Add(newCell);

      this.txtLongitud = new TextBox();
      this.txtLongitud.Text = this.mField.Longitud.Replace(".", Idioma.GetDecimalSeparator());
      this.txtLongitud.CssClass = "ms-long";
      this.txtLongitud.Width = Unit.Pixel(49);
      
      newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      newCell.Style.Add("padding-left", "3px");
      newCell.Controls.Add(this.txtLongitud);
      newRow.Cells.Add(newCell);


      newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      newCell.Style.Add("padding-left", "8px");
      HtmlGenericControl locateImg = new HtmlGenericControl("img");
      locateImg.Attributes.Add("height", "18");
      locateImg.Attributes.Add("width", "16");
      locateImg.Attributes.Add("align", "absmiddle");
      locateImg.Attributes.Add("alt", Idioma.GetString("GeoLocationFieldType_Locate"));
      locateImg.Style.Add("border-width", "0px");
      locateImg.Attributes.Add("src", "/_layouts/images/RTE2FIND.GIF");
      locateImg.Style.Add("cursor", "pointer");
      locateImg.Attributes.Add("onclick", "javascript:Talnevan.GeoLocation.f.CentrarLatLng();");
      newCell.Controls.Add(locateImg);
      newRow.Cells.Add(newCell);

      newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      newCell.Attributes.Add("nowrap", "");
      newCell.Style.Add("padding-left", "1px");
      anchor = new HtmlGenericControl("a");
      anchor.Attributes.Add("class", "ms-toolbar");
      anchor.Attributes.Add("onclick", "javascript:Talnevan.GeoLocation.f.CentrarLatLng();");
      anchor.Attributes.Add("onfocus", "javascript:this.blur();");
      anchor.Attributes.Add("href", "javascript:;");
      anchor.InnerText = Idioma.GetString("GeoLocationFieldType_Locate");
      newCell.Controls.Add(anchor);
      newRow.Cells.Add(newCell);

      newCell = new TableCell();
      newCell.CssClass = "ms-separator";
      newCell.Text = "|";
      newRow.Cells.Add(newCell);

      newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      newCell.Style.Add("padding-left", "2px");

      // Relative positioning here gives the absolutely positioned picker below an anchor, so top
      // 100% places it just under this toolbar cell instead of relative to the page.
      HtmlGenericControl tempDiv = new HtmlGenericControl("div");
      tempDiv.Style.Add("position", "relative");
      tempDiv.Style.Add("z-index", "10000");
      tempDiv.Style.Add("height", "25px");

      // The picker starts hidden both through display none and through zero opacity, written in
      // the standard form and in the older filter form; the picker icon and link call
      // MostrarElegirImagen and the close row calls OcultarElegirImagen.
      this.divElegirImagen = new HtmlGenericControl("div");
      this.divElegirImagen.Style.Add("display", "none");
      this.divElegirImagen.Style.Add("position", "absolute");
      this.divElegirImagen.Style.Add("top", "100%");
      this.divElegirImagen.Style.Add("left", "-45px");
      this.divElegirImagen.Style.Add("z-index", "10002");
      this.divElegirImagen.Style.Add("opacity", "0");
      this.divElegirImagen.Style.Add("filter", "alpha(opacity=0)");
      this.divElegirImagen.Attributes.Add("height", "230px");
      this.divElegirImagen.Attributes.Add("width", "233px");

      Table tableContenedor = new Table();
      tableContenedor.CssClass = "ms-toolbar";
      tableContenedor.CellPadding = 2;
      tableContenedor.CellSpacing = 0;
      tableContenedor.BorderWidth = 1;
      tableContenedor.Height = Unit.Pixel(230);
      tableContenedor.Width = Unit.Pixel(233);

      TableRow tableContenedorRow = new TableRow();
      tableContenedorRow.Height = Unit.Percentage(100);

      TableCell tableContenedorCell = new TableCell();
      tableContenedorCell.Attributes.Add("nowrap", "");
      tableContenedorCell.VerticalAlign = VerticalAlign.Top;

      HtmlGenericControl minitabla = new HtmlGenericControl("div");
      minitabla.Style.Add("border-collapse", "separate");
      minitabla.Style.Add("border-spacing", "2px");
      minitabla.Style.Add("text-indent", "0");
      minitabla.Style.Add("text-align", "inherit");
      minitabla.Style.Add("width", "100%");
      minitabla.Style.Add("height", "230px");
      minitabla.Style.Add("overflow", "auto");

      // One clickable span per URL, shown as its background image; the click hands the span itself
      // to SeleccionarMarcador, so the chosen image is identified from the element.
      foreach (var imgUrl in this.mMarkersImgUrls)
      {
        HtmlGenericControl markerImg = new HtmlGenericControl("span");
        markerImg.Attributes.Add("class", "gl-span");
        markerImg.Style.Add("background-image", "url(" + imgUrl + ")");
        markerImg.Attributes.Add("onclick", "javascript:Talnevan.GeoLocation.f.SeleccionarMarcador(this);");

        minitabla.Controls.Add(markerImg);
      }

      tableContenedorCell.Controls.Add(minitabla);
      tableContenedorRow.Cells.Add(tableContenedorCell);
      tableContenedor.Rows.Add(tableContenedorRow);
      this.divElegirImagen.Controls.Add(tableContenedor);

      Table tablaCerrar = new Table();
      tablaCerrar.CssClass = "ms-toolbar";
      tablaCerrar.CellPadding = 2;
      tablaCerrar.CellSpacing = 0;
      tablaCerrar.BorderWidth = 1;
      tablaCerrar.Style.Add("border-top", "0px");
      tablaCerrar.Width = Unit.Pixel(233);
      TableRow tableRow = new TableRow();
      TableCell tableCell = new TableCell();
      tableCell.Attributes.Add("nowrap", "");
      tableCell.Attributes.Add("class", "ms-toolbar");
      tableCell.Width = Unit.Percentage(100);
      tableCell.HorizontalAlign = HorizontalAlign.Center;
      tableCell.Text = Idioma.GetString("GeoLocationFieldType_CloseImagePicker");
      tableCell.Style.Add("cursor", "pointer");
      tableCell.Style.Add("line-height", "20px");
      tableCell.Attributes.Add("onclick", "javascript:Talnevan.GeoLocation.f.OcultarElegirImagen();");
      tableRow.Cells.Add(tableCell);
      tablaCerrar.Rows.Add(tableRow);
      this.divElegirImagen.Controls.Add(tablaCerrar);

      tempDiv.Controls.Add(divElegirImagen);
      newCell.Controls.Add(tempDiv);
      newRow.Cells.Add(newCell);

      newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      HtmlGenericControl selectImg = new HtmlGenericControl("img");
      selectImg.Attributes.Add("height", "22");
      selectImg.Attributes.Add("width", "23");
      selectImg.Attributes.Add("align", "absmiddle");
      selectImg.Attributes.Add("alt", Idioma.GetString("GeoLocationFieldType_SelectImage"));
      selectImg.Style.Add("border-width", "0px");
      selectImg.Attributes.Add("src", "/_layouts/images/IMAGE.GIF");
      selectImg.Style.Add("cursor", "pointer");
      selectImg.Attributes.Add("onclick", "javascript:Talnevan.GeoLocation.f.MostrarElegirImagen();");
      newCell.Controls.Add(selectImg);
      newRow.Cells.Add(newCell);


      newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      newCell.Attributes.Add("nowrap", "");
      newCell.Style.Add("padding-left", "1px");
      this.lnkElegirImagen = new HtmlGenericControl("a");
      this.lnkElegirImagen.Attributes.Add("class", "ms-toolbar");
      this.lnkElegirImagen.Attributes.Add("onclick", "javascript:Talnevan.GeoLocation.f.MostrarElegirImagen();");
      this.lnkElegirImagen.Attributes.Add("href", "javascript:;");
      this.lnkElegirImagen.Attributes.Add("tab", "24");
      this.lnkElegirImagen.InnerText = Idioma.GetString("GeoLocationFieldType_SelectImage");
      newCell.Controls.Add(lnkElegirImagen);
      newRow.Cells.Add(newCell);


      // A 99 percent wide cell holding a one-pixel blank image takes up the remaining width, which
      // keeps the toolbar items packed to the left.
      newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      newCell.Width = Unit.Percentage(99);
      HtmlGenericControl contenedor = new HtmlGenericControl("img");
      contenedor.Attributes.Add("height", "18");
      contenedor.Attributes.Add("width", "1");
      contenedor.Attributes.Add("alt", "");
      contenedor.Attributes.Add("src", "/_layouts/images/blank.gif");
      newCell.Controls.Add(contenedor);
      newRow.Cells.Add(newCell);

      this.tblPanelDeControl.Rows.Add(newRow);

      // - Creando campos ocultos
      this.hdnZoom = new HiddenField();
      // Zoom and icon start from the field defaults. Marker, latitude and longitude start empty,
      // and the Value setter fills latitude and longitude when a stored value is loaded.
      this.hdnZoom.Value = mField.ZoomLevel;
      this.TemplateContainer.Controls.Add(this.hdnZoom);

      this.hdnMarker = new HiddenField();
      // An empty marker value is what Value and Validate treat as no point chosen.
      this.hdnMarker.Value = String.Empty;
      this.TemplateContainer.Controls.Add(this.hdnMarker);

      this.hdnIconUrl = new HiddenField();
      this.hdnIconUrl.Value = this.mField.MarkerUrl;
      this.TemplateContainer.Controls.Add(this.hdnIconUrl);

      this.hdnLatitud = new HiddenField();
      this.hdnLatitud.Value = string.Empty;
      this.TemplateContainer.Controls.Add(this.hdnLatitud);

      this.hdnLongitud = new HiddenField();
      this.hdnLongitud.Value = string.Empty;
      this.TemplateContainer.Controls.Add(this.hdnLongitud);
    }

    private void CrearPanelDeControlDerecho()
    {
      this.tblPanelDeControlDerecho = new Table();

      this.tblContenedor.Rows[1].Cells[1].Controls.Add(this.tblPanelDeControlDerecho);

      this.tblPanelDeControlDerecho.CssClass = "ms-toolbar";
      this.tblPanelDeControlDerecho.CellPadding = 2;
      this.tblPanelDeControlDerecho.CellSpacing = 0;
      this.tblPanelDeControlDerecho.BorderWidth = 1;
      this.tblPanelDeControlDerecho.Height = Unit.Percentage(100);

      TableRow newRow = new TableRow();
      newRow.Height = Unit.Percentage(100);

      // - Creando controles del panel de control
      TableCell newCell = new TableCell();
      newCell.CssClass = "ms-toolbar";
      newCell.Attributes.Add("nowrap", "");
      Label label = new Label();
      label.Text = "Test Panel.";
      newCell.Controls.Add(label);
      newRow.Cells.Add(newCell);

      this.tblPanelDeControlDerecho.Rows.Add(newRow);
    }

    /// <summary>
    /// Builds a two-row table: row 0 is one cell spanning both columns for the toolbar, and row 1
    /// has a left cell for the map and a right cell. Other builders reach these cells by index, so
    /// the layout here must not change without them.
    /// </summary>
    private void CrearContenedorPrincipal()
    {
      this.tblContenedor = new Table();

      TableRow newRow = new TableRow();
      TableCell newCell = new TableCell();
      newCell.VerticalAlign = VerticalAlign.Top;
      newCell.ColumnSpan = 2;
      newRow.Cells.Add(newCell);

      TableRow controlesRow = new TableRow();
      TableCell controlesIzquierdoCell = new TableCell();
      controlesIzquierdoCell.VerticalAlign = VerticalAlign.Top;
      controlesRow.Cells.Add(controlesIzquierdoCell);

      TableCell controlesDerechoCell = new TableCell();
      controlesDerechoCell.VerticalAlign = VerticalAlign.Top;
      controlesDerechoCell.Height = Unit.Percentage(100);
      controlesRow.Cells.Add(controlesDerechoCell);
      

      this.tblContenedor.Rows.Add(newRow);
      this.tblContenedor.Rows.Add(controlesRow);

      this.TemplateContainer.Controls.Add(tblContenedor);
    }

    /// <summary>
    /// The list starts with any images returned by ObtenerImagenes. A default marker is inserted at
    /// index 0, then 26 lettered markers A to Z, 26 green lettered icons A to Z and two final ones.
    /// With N returned images the list holds N plus 55 URLs, in the same order the picker shows
    /// them.
    /// </summary>
    private void CrearImagenesDeMarcadores()
    {
      this.mMarkersImgUrls = SharepointUtility.ObtenerImagenes("testimg");
      
      
      this.mMarkersImgUrls.Insert(0, "http://maps.gstatic.com/intl/es_ALL/mapfiles/marker.png");
      for (char c = 'A'; c <= 'Z'; c++)
      {
        this.mMarkersImgUrls.Add("http://www.google.com/mapfiles/marker" + c + ".png");
      }

      for (char c = 'A'; c <= 'Z'; c++)
      {
        this.mMarkersImgUrls.Add("http://maps.gstatic.com/intl/es_ALL/mapfiles/icon_green" + c + ".png");
      }

      this.mMarkersImgUrls.Add("http://maps.google.com/mapfiles/dd-start.png");
      this.mMarkersImgUrls.Add("http://maps.google.com/mapfiles/dd-end.png");
    }

    /* *************************************************
     * *************************************************
     * *********** Display Mode ************************
     * *************************************************
     * ************************************************* */

    private string SetFieldValue()
    {
      // attribute for editor/client script
      StringBuilder stringData = new StringBuilder();
      // Produces the stored value as an HTML fragment. The visible spans show coordinates with the
      // locale separator, while the hidden span keeps the raw hidden-field values that
      // GetFieldValue parses later. For example, latitude 40.4168 with a comma separator displays
      // 40,4168, but the attribute keeps 40.4168. Every value is HTML-encoded so it cannot break
      // out of the markup.
      stringData.AppendFormat("<span><b>lat:</b> {0}</span>", HttpUtility.HtmlEncode(this.hdnLatitud.Value.Replace(".", Idioma.GetDecimalSeparator())));
      stringData.AppendFormat(@"<span style=""padding-left:10px"" nowrap=""nowrap""><b>lng:</b> {0}</span>", HttpUtility.HtmlEncode(this.hdnLongitud.Value.Replace(".", Idioma.GetDecimalSeparator())));
      stringData.AppendFormat(@"<span style=""display:none"" latitud=""{0}"" longitud=""{1}"" zoom=""{2}"" markerImg=""{3}""></span>",
        HttpUtility.HtmlEncode(this.hdnLatitud.Value), HttpUtility.HtmlEncode(this.hdnLongitud.Value),
        HttpUtility.HtmlEncode(this.hdnZoom.Value), HttpUtility.HtmlEncode(this.hdnIconUrl.Value));

      return stringData.ToString();
    }

    private GeoLocationData GetFieldValue(string pStringData)
    {
      // The four capture groups read the hidden span's attributes in the order SetFieldValue
      // writes them. With no match every group is empty, so all four properties come back as empty
      // strings rather than null.
      string patronValueRegex = @"latitud=""(.*)""\slongitud=""(.*)""\szoom=""(.*)""\smarkerImg=""(.*)""";
      Regex rx = new Regex(patronValueRegex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
      Match m = rx.Match(pStringData);

      return new GeoLocationData
      {
        Latitud = HttpUtility.HtmlDecode(m.Groups[1].Value),
        Longitud = HttpUtility.HtmlDecode(m.Groups[2].Value),
        Zoom = HttpUtility.HtmlDecode(m.Groups[3].Value),
        ImageMarkerUrl = HttpUtility.HtmlDecode(m.Groups[4].Value),
      };
    }

    private static string EncodeJsString(string pValue)
    {
      if (string.IsNullOrEmpty(pValue))
        return string.Empty;

      StringBuilder sb = new StringBuilder(pValue.Length);
      foreach (char c in pValue)
      {
        if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '.' || c == ',' || c == '-' || c == '_' || c == ':' || c == '/')
          sb.Append(c);
        else
          sb.AppendFormat("\\u{0:x4}", (int)c);
      }
      return sb.ToString();
    }

    /// <summary>
    /// Must run after CrearContenedorMapaDisplayMode, since it reads the map div's ClientID; the
    /// stored values come from the parsed field value.
    /// </summary>
    private void InicializarContextoDisplayMode(GeoLocationData pData)
    {
      this.mGoogleKeyScript = this.mGoogleKeyScript.Replace("GOOGLE_API_KEY", this.mField.MapKey);
      this.mGeoLocationDisplayModeScript = this.mGeoLocationDisplayModeScript.Replace("DIV_ID", this.mDiv.ClientID);
      this.mGeoLocationDisplayModeScript = this.mGeoLocationDisplayModeScript.Replace("LATITUD_VALUE", EncodeJsString(pData.Latitud));
      this.mGeoLocationDisplayModeScript = this.mGeoLocationDisplayModeScript.Replace("LONGITUD_VALUE", EncodeJsString(pData.Longitud));
      this.mGeoLocationDisplayModeScript = this.mGeoLocationDisplayModeScript.Replace("ZOOM_VALUE", EncodeJsString(pData.Zoom));
      this.mGeoLocationDisplayModeScript = this.mGeoLocationDisplayModeScript.Replace("MARKER_ICON_URL", EncodeJsString(pData.ImageMarkerUrl));
    }

    /// <summary>
    /// Same map div as in edit mode, but it is added to this control's own collection, because
    /// display mode builds no container table.
    /// </summary>
    private void CrearContenedorMapaDisplayMode()
    {
      this.mDiv = new HtmlGenericControl("div");
      this.mDiv.ID = "map_canvas";

      this.mDiv.Style.Add("width", "600px");
      this.mDiv.Style.Add("height", "400px");

      this.Controls.Add(this.mDiv);
    }

    protected override void RenderFieldForDisplay(HtmlTextWriter output)
    {
      // The map script and container are written inline here instead of registered, so they appear
      // where the field renders. Without a stored value (null or empty) CreateChildControls built
      // no map container, and the base control renders the field.
      if (this.mDiv != null)
      {
        // The key script and display library are written before the inline script, which only
        // assigns window.onload; the map div rendered after it therefore exists by the time
        // Inicializar runs.
        output.Write(this.mGoogleKeyScript);
        output.Write(@"<script src=""/_layouts/Talnevan.GeoLocation/Talnevan.GeoLocation.GoogleMaps.DisplayMode.js"" type=""text/javascript""></script>");
        output.Write(@"<script type=""text/javascript"">" + this.mGeoLocationDisplayModeScript + "</script>");

        this.mDiv.RenderControl(output);
      }
      else
      {
        base.RenderFieldForDisplay(output);
      }
    }

    /// <summary>
    /// Emits script that creates one Image object per marker URL and keeps it in an array. With N
    /// plus 55 URLs it writes that many statements, all inside a check for document.images.
    /// </summary>
    private string CreatePreLoadingImageScript()
    {
      StringBuilder scriptBuilder = new StringBuilder();
      scriptBuilder.Append(@"if (document.images) { var arrPic=new Array();");
      for (int i = 0; i < mMarkersImgUrls.Count; i++)
      {
        // URLs are inserted as written inside single quotes without escaping, so they must not
        // contain a single quote.
        scriptBuilder.AppendFormat("var pic=new Image();pic.src='{0}';arrPic.push(pic);", mMarkersImgUrls[i]);
      }

      scriptBuilder.Append("}");
      return scriptBuilder.ToString();
    }

    /// <summary>
    /// Gets or sets the value of the field.
    /// </summary>
    public override object Value
    {
      get
      {
        // A value is produced only when the hidden marker field is non-empty, and it is set empty
        // each time the controls are built. Without a marker, the getter returns null.
        if (!String.IsNullOrEmpty(this.hdnMarker.Value))
        {
          return this.SetFieldValue();
        }

        return null;
      }
      set
      {
        // Makes sure the hidden fields and text boxes exist before they are assigned. A null or
        // empty value leaves the field defaults set by CrearPanelDeControl in place.
        this.EnsureChildControls();
        if (value != null && !String.IsNullOrEmpty(value.ToString()))
        {
          // Hidden fields take the raw parsed values, and text boxes take them with the locale
          // separator. The marker field is left untouched, so loading a value alone does not make
          // Value return it.
          GeoLocationData fieldData = this.GetFieldValue(value.ToString());
          this.hdnLatitud.Value = fieldData.Latitud;
          this.txtLatitud.Text = fieldData.Latitud.Replace(".", Idioma.GetDecimalSeparator());
          this.hdnLongitud.Value = fieldData.Longitud;
          this.txtLongitud.Text = fieldData.Longitud.Replace(".", Idioma.GetDecimalSeparator());
          this.hdnZoom.Value = fieldData.Zoom;
          this.hdnIconUrl.Value = fieldData.ImageMarkerUrl;
        }
      }
    }

    /// <summary>
    /// Updates the field value in the item.
    /// </summary>
    public override void UpdateFieldValueInItem()
    {
      try
      {
        // Any exception from reading Value or storing it is swallowed here, so the item keeps its
        // previous field value when that happens.
        this.ItemFieldValue = this.Value;
      }
      catch (Exception)
      {
        // this is to prevent the exception in the UI level
      }
    }

    /// <summary>
    /// Performs field validation.
    /// </summary>
    public override void Validate()
    {
      base.Validate();
      // The marker check runs only after base validation passes and only for a required field, so
      // an optional field with no marker stays valid.
      if (this.IsValid && this.mField != null && this.mField.Required && String.IsNullOrEmpty(this.hdnMarker.Value))
      {
        this.IsValid = false;
        this.ErrorMessage = Idioma.GetString("GeoLocationFieldType_Requiered");
      }
    }
  }
}
