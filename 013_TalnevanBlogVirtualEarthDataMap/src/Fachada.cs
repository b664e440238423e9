/*
 * Reads map points from a SharePoint list in the current web, looked up by list title, and turns
 * each item into an ElementoMapa. GetPuntosMapa loads every item, while GetPuntoMapaPorId filters
 * on the ID counter. Both request the same six view fields and copy each non-null field as text,
 * so a missing field keeps the point's empty-string default. Both use SPContext.Current, so they
 * work only inside a SharePoint request, and both return null rather than an empty result when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Microsoft.SharePoint;

namespace Talnevan.Blog.VirtualEarth.DataMap
{
    public class Fachada
    {
        /// <summary>
        /// Returns null, not an empty list, when the list has no items, so callers must check
        /// before iterating.
        /// </summary>
        public static List<ElementoMapa> GetPuntosMapa(string pNombreLista)
        {
            List<ElementoMapa> lResult = null;
            ElementoMapa elemento = null;

			SPListItemCollection lista = null;
            SPQuery query = null;
			SPList almacen = SPContext.Current.Web.Lists[pNombreLista];

			query = new SPQuery();
			// An empty CAML query has no Where clause, so every item in the list is read.
			query.Query = "";
            query.ViewFields = "<FieldRef Name='ID' />" +
                               "<FieldRef Name='NamePoint' />" +
                               "<FieldRef Name='Latitude' />" +
                               "<FieldRef Name='Longitude' />" +
                               "<FieldRef Name='AddressPoint' />" +
                               "<FieldRef Name='PhonePoint' />";

			lista = almacen.GetItems(query);

			if (lista.Count > 0)
			{
                lResult = new List<ElementoMapa>();
                foreach (SPListItem item in lista)
				{
                    // A new point for each item keeps a field that is absent on one item at its
                    // empty default instead of carrying over the previous item's value.
                    elemento = new ElementoMapa();

                    if (item["ID"] != null)
                    {
                        // ID is converted through its string form; a non-numeric value would make
                        // Convert.ToInt32 throw.
                        elemento.Id = Convert.ToInt32(item["ID"].ToString());
                    }

                    if (item["NamePoint"] != null)
                    {
                        elemento.Nombre = item["NamePoint"].ToString();
                    }

                    if (item["Latitude"] != null)
                    {
                        elemento.Latitud = item["Latitude"].ToString();
                    }

                    if (item["Longitude"] != null)
                    {
                        elemento.Longitud = item["Longitude"].ToString();
                    }

                    if (item["AddressPoint"] != null)
                    {
                        elemento.Direccion1 = item["AddressPoint"].ToString();
                    }

                    if (item["PhonePoint"] != null)
                    {
                        elemento.Telefono = item["PhonePoint"].ToString();
                    }

                    lResult.Add(elemento);
				}
			}

			return lResult;
        }

        public static ElementoMapa GetPuntoMapaPorId(string pIdPuntoMapa, string pNombreLista)
        {
            ElementoMapa lResult = null;

            SPListItemCollection lista = null;
            SPListItem item = null;
            SPQuery query = null;
            SPList almacen = SPContext.Current.Web.Lists[pNombreLista];

            query = new SPQuery();
            // The id is escaped so characters such as < or & cannot break the CAML XML; an input
            // of 7 yields <Value Type='Counter'>7</Value>.
            query.Query = "<Where><Eq><FieldRef Name='ID' /><Value Type='Counter'>" + SecurityElement.Escape(pIdPuntoMapa) + "</Value></Eq></Where>";
            query.ViewFields = "<FieldRef Name='ID' />" +
                               "<FieldRef Name='NamePoint' />" +
                               "<FieldRef Name='Latitude' />" +
                               "<FieldRef Name='Longitude' />" +
                               "<FieldRef Name='AddressPoint' />" +
                               "<FieldRef Name='PhonePoint' />";

            lista = almacen.GetItems(query);

            // Only the first match is read, and since the ID filter matches at most one item, none
            // is skipped; with no match the result stays null.
            if (lista.Count > 0)
            {
                item = lista[0];
                lResult = new ElementoMapa();

                if (item["ID"] != null)
                {
                    lResult.Id = Convert.ToInt32(item["ID"].ToString());
                }

                if (item["NamePoint"] != null)
                {
                    lResult.Nombre = item["NamePoint"].ToString();
                }

                if (item["Latitude"] != null)
                {
                    lResult.Latitud  = item["Latitude"].ToString();
                }

                if (item["Longitude"] != null)
                {
                    lResult.Longitud = item["Longitude"].ToString();
                }

                if (item["AddressPoint"] != null)
                {
                    lResult.Direccion1 = item["AddressPoint"].ToString();
                }

                if (item["PhonePoint"] != null)
                {
                    lResult.Telefono = item["PhonePoint"].ToString();
                }
            }

            return lResult;
        }
    }
}
