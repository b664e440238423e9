/*
 * Static helpers used by the configuration pages. They resolve localized resource strings, and
 * convert a List<T> to and from XML text with XmlSerializer. They keep the selected ItemSelected
 * entries in a page's ViewState under one key, and map the list-type strings the pages use to
 * SPBaseType.
 */
using System;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint;
using System.Collections.Generic;
using Talnevan.Configuration.DocLib.SP.Dom;
using System.Xml.Serialization;
using System.IO;
using Talnevan.Configuration.DocLib.SP.Operations;

namespace Talnevan.Configuration.DocLib.SP {
    class ConfigUtility {
        internal static String GetStrLocalizedString(String pNameKey) {
            // This needs a SharePoint request context, because the culture comes from
            // SPContext.Current.Web.
            return SPUtility.GetLocalizedString("$Resources:" + pNameKey, "TalnevanConfigDocLib", (uint)SPContext.Current.Web.UICulture.LCID);
        }
        internal static String SerialazerList<T>(List<T> pLista) {
            StringWriter lSw = new StringWriter();
            // The serializer is built from the list's runtime type, so DeserailazeList must be
            // called with the same T to read the text back.
            XmlSerializer ser = new XmlSerializer(pLista.GetType());
            ser.Serialize(lSw, pLista);
            return lSw.ToString();
        }
        internal static List<T> DeserailazeList<T>(String pStringSerializado) {
            List<T> lLista = new List<T>();
            // The empty list only supplies the type for the serializer and is then replaced by the
            // deserialized list. Text that is not matching XML makes Deserialize throw.
            XmlSerializer deserializer = new XmlSerializer(lLista.GetType());
            TextReader reader = new StringReader(pStringSerializado);
            lLista = (List<T>)deserializer.Deserialize(reader);
            return lLista;
        }
        internal static Operation GetOperationFromArgument(String pArg) {
            return new Operation(pArg);
        }
        /// <summary>
        /// Action final que guda la lista en el ViewState de la página
        /// </summary>
        internal static void SaveListItemToConfigure(List<ItemSelected> pList, System.Web.UI.StateBag pViewState) {
            pViewState["ListItemToConfigured"] = pList;
        }
        internal static List<Dom.ItemSelected> GetListItemToConfigued(System.Web.UI.StateBag pViewStat) {
            List<Dom.ItemSelected> lList = null;
            lList = (List<Dom.ItemSelected>)pViewStat["ListItemToConfigured"];
            // A missing key and a stored null both give a fresh empty list. Callers can therefore
            // add to the result directly, and saving null acts as clearing the selection.
            if (lList == null)
                lList = new List<ItemSelected>();
            return lList;
        }
        internal static SPBaseType GetTypeList(String pTypeList) {
            SPBaseType lListType = SPBaseType.DocumentLibrary;
            // Any other value, null included, falls through and keeps DocumentLibrary:
            // "GenericList" gives GenericList, while "Survey" gives DocumentLibrary.
            switch (pTypeList) {
                case "DocumentLibrary":
                    lListType = SPBaseType.DocumentLibrary;
                    break;
                case "GenericList":
                    lListType = SPBaseType.GenericList;
                    break;

            }
            return lListType;

        }
    }
}
