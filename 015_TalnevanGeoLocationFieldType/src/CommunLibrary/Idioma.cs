using System;
using System.Globalization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace Talnevan.GeoLocation.CommunLibrary
{
  /// <summary>
  /// Textos localizados del tipo de campo y formato numerico de la cultura actual.
  /// </summary>
  public class Idioma
  {
    /// <summary>
    /// Texto de la clave en el fichero de recursos Talnevan.GeoLocation para la cultura de la web.
    /// </summary>
    public static string GetString(string pClave)
    {
      return SPUtility.GetLocalizedString("$Resources:" + pClave, "Talnevan.GeoLocation", (uint)SPContext.Current.Web.UICulture.LCID);
    }

    /// <summary>
    /// Separador decimal de la cultura actual.
    /// </summary>
    public static string GetDecimalSeparator()
    {
      return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
    }
  }
}
