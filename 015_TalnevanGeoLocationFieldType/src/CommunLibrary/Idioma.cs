using System;
using System.Globalization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace Talnevan.GeoLocation.CommunLibrary
{
  /// <summary>
  /// Localized texts of the field type and the number format of the current culture.
  /// </summary>
  public class Idioma
  {
    /// <summary>
    /// Text of the key in the Talnevan.GeoLocation resource file, for the web's culture.
    /// </summary>
    public static string GetString(string pClave)
    {
      return SPUtility.GetLocalizedString("$Resources:" + pClave, "Talnevan.GeoLocation", (uint)SPContext.Current.Web.UICulture.LCID);
    }

    /// <summary>
    /// Decimal separator of the current culture.
    /// </summary>
    public static string GetDecimalSeparator()
    {
      return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
    }
  }
}
