/*
 * Defines a SharePoint text field whose map settings are read from the field's custom properties.
 * Each setting is returned as a string, and a property that is not set gives an empty string
 * rather than null. The field draws itself through a GeoLocationFieldType control that is built
 * for this field and bound to it by internal name.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace Talnevan.GeoLocation.FieldType
{
  /// <summary>
  /// Location field: a text field whose map settings (key, centre, zoom and marker) are the
  /// custom properties declared in its fldtypes XML.
  /// </summary>
  public class GeoLocation : SPFieldText
  {
    public GeoLocation(SPFieldCollection pFields, string pFieldName)
      : base(pFields, pFieldName)
    { }

    public GeoLocation(SPFieldCollection pFields, string pTypeName, string pDisplayName)
      : base(pFields, pTypeName, pDisplayName)
    { }

    public string MapKey
    {
      get { return this.ObtenerPropiedad("MapKey"); }
    }

    public string Latitud
    {
      get { return this.ObtenerPropiedad("Latitud"); }
    }

    public string Longitud
    {
      get { return this.ObtenerPropiedad("Longitud"); }
    }

    public string ZoomLevel
    {
      get { return this.ObtenerPropiedad("ZoomLevel"); }
    }

    public string MarkerUrl
    {
      get { return this.ObtenerPropiedad("MarkerUrl"); }
    }

    public override BaseFieldControl FieldRenderingControl
    {
      get
      {
        // A new control is made on each read. Setting FieldName to the internal name is what binds
        // the control to this field's value in the list item.
        BaseFieldControl control = new GeoLocationFieldType(this);
        control.FieldName = this.InternalName;
        return control;
      }
    }

    private string ObtenerPropiedad(string pNombre)
    {
      object valor = this.GetCustomProperty(pNombre);
      return valor == null ? string.Empty : valor.ToString();
    }
  }
}
