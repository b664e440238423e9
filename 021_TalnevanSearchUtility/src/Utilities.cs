/*
 * Static helpers for a search administration tool, with no shared state. They read the names of
 * shared services providers through reflection on the default server context, and build a
 * managed-properties XML document from a user's selection. They also resolve install paths from
 * the registry and the setup folder, and uncomment XML blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using Microsoft.Office.Server;
using Microsoft.SharePoint.Utilities;
using Microsoft.Win32;

namespace Talnevan.Search.Utility
{
    public class Utilities
    {
        public static List<string> GetNameSSPFams()
        {
            List<string> lListadoSSPFams = new List<string>();
            var lServerContext = ServerContext.Default;
            // m_ServerFarm is non-public, so reflection reads it. If GetField or GetProperty finds
            // nothing, it returns null and the chained GetValue throws NullReferenceException.
            var lServerFarm = lServerContext.GetType()
                                            .GetField("m_ServerFarm", BindingFlags.NonPublic | BindingFlags.Instance)
                                            .GetValue(lServerContext);
            var lSharedResourceProviderCollection = lServerFarm.GetType()
                                                               .GetProperty("SharedResourceProviders")
                                                               .GetValue(lServerFarm, null);

            var lSharedResourceProviders = lSharedResourceProviderCollection as System.Collections.IEnumerable;

            // The collection is enumerated non-generically, so each provider's Name is also read
            // by reflection and turned into a string.
            foreach (var lSharedResourceProvider in lSharedResourceProviders)
                lListadoSSPFams.Add(lSharedResourceProvider.GetType()
                                                           .GetProperty("Name")
                                                           .GetValue(lSharedResourceProvider, null).ToString());

            return lListadoSSPFams;
        }

        /// <summary>
        /// For each selected id, the row in pDt gives the property name from column index 1. The
        /// matching MetadataProperty node of pXml is then copied under a new ManagedProperties
        /// root.
        /// </summary>
        public static XmlDocument GetPropertiesSelectedByUser(DataTable pDt, XmlDocument pXml,
                                                              string pPropertiesSelected, XmlSchema pSchemaManagedProperties)
        {
            XmlDocument lXmlDocProperties = new XmlDocument();
            lXmlDocProperties.Schemas.Add(pSchemaManagedProperties);
            lXmlDocProperties.AppendChild(lXmlDocProperties.CreateElement("ManagedProperties"));

            string[] listPropSelect = GetPropertiesSel(pPropertiesSelected);

            foreach (string lProppertiSelect in listPropSelect)
            {
                // Empty entries come only from a leading or trailing semicolon; for example,
                // "3;5;" splits into 3, 5 and an empty string.
                if (!lProppertiSelect.Equals(string.Empty))
                {
                    // The id goes into the filter expression unquoted. An id with no matching row
                    // makes indexing [0] throw.
                    string lManagedPropertyId = pDt.Select("MetadataProperty_Id=" + lProppertiSelect)[0][1].ToString();
                    XmlNode node =
                        pXml.SelectSingleNode("//ManagedProperties/MetadataProperty[@PropertyName='" +
                                              lManagedPropertyId + "']");

                    // ImportNode with deep set to true copies the node and its descendants,
                    // because a node owned by pXml can't be appended here directly.
                    lXmlDocProperties.FirstChild.AppendChild(lXmlDocProperties.ImportNode(node, true));
                }
            }
            return lXmlDocProperties;
        }

        private static string[] GetPropertiesSel(string pPropertiesSelected)
        {
            // The pattern treats a run of semicolons as one separator, so "1;;2" yields 1 and 2.
            string[] lPropertiesSel = Regex.Split(pPropertiesSelected,";+");
            return lPropertiesSel;
        }

        public static string GetPathOfficeServerApplication()
        {
            // If the key or value is absent the empty default (null for a missing key) yields just
            // a backslash.
            string Path =
                Convert.ToString(Registry.GetValue(
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office Server\12.0\Search\Global\Gathering Manager",
                        "DefaultApplicationsPath", string.Empty)) + @"\";
            return Path;
        }

        public static string GetPathAdminTalnevan()
        {
            return SPUtility.GetGenericSetupPath(@"TEMPLATE\LAYOUTS\Talnevan");
        }


        public static XmlDocument RemoveCommentsXml(XmlDocument pXmlDocument)
        {
            // The edits work on the serialized text and need exact matches, including the two
            // spaces and the CRLF line breaks. Removing the opening and closing markers exposes
            // the wrapped block, and the x-schema attribute is dropped before reparsing.
            var lXml = pXmlDocument.OuterXml;
            lXml = lXml.Replace("<!--  Commented out" + "\r\n\r\n", string.Empty);
            lXml = lXml.Replace("\r\n" + "-->", string.Empty);
            lXml = lXml.Replace("xmlns=\"x-schema:tsSchema.xml\"", string.Empty);
            // LoadXml replaces the content of the passed document, so the caller's instance is
            // changed and also returned.
            pXmlDocument.LoadXml(lXml);
            return pXmlDocument;
        }
    }

}
