using System;
using System.Collections.Generic;
using Microsoft.SharePoint;

namespace Talnevan.GeoLocation.CommunLibrary
{
  /// <summary>
  /// Access to the SharePoint data that the field type uses.
  /// </summary>
  public class SharepointUtility
  {
    /// <summary>
    /// Urls of the images in the picture library of that name in the current web.
    /// </summary>
    public static List<string> ObtenerImagenes(string pNombreBiblioteca)
    {
      List<string> imagenes = new List<string>();
      SPList biblioteca = SPContext.Current.Web.Lists[pNombreBiblioteca];
      foreach (SPListItem imagen in biblioteca.Items)
      {
        imagenes.Add(imagen["FileRef"].ToString());
      }
      return imagenes;
    }
  }
}
