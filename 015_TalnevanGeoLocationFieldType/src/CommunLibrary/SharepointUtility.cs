using System;
using System.Collections.Generic;
using Microsoft.SharePoint;

namespace Talnevan.GeoLocation.CommunLibrary
{
  /// <summary>
  /// Acceso a los datos de SharePoint que usa el tipo de campo.
  /// </summary>
  public class SharepointUtility
  {
    /// <summary>
    /// Urls de las imagenes de la biblioteca de imagenes de la web actual con ese nombre.
    /// </summary>
    public static List<string> ObtenerImagenes(string pNombreBiblioteca)
    {
      List<string> lImagenes = new List<string>();
      SPList lBiblioteca = SPContext.Current.Web.Lists[pNombreBiblioteca];
      foreach (SPListItem lImagen in lBiblioteca.Items)
      {
        lImagenes.Add(lImagen["FileRef"].ToString());
      }
      return lImagenes;
    }
  }
}
