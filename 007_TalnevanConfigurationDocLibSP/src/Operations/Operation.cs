/*
 * Holds a named operation and converts its selected items between a list and XML through
 * ConfigUtility, with each SaveList overload filling only one side.
 */
using System.Collections.Generic;
using Talnevan.Configuration.DocLib.SP.Dom;

namespace Talnevan.Configuration.DocLib.SP.Operations
{
    internal class Operation
    {
        internal string NameOperation { get { return mNameOperation; } }  
        internal string XmlList { get { return mListXml; } }
        internal List<ItemSelected> ListItem { get { return mList; } }

        private string mNameOperation = string.Empty;
        private string mListXml = string.Empty;
        private List<ItemSelected> mList = null;

        internal Operation(string pNameOperation)
        {
            mNameOperation = pNameOperation;
        }

        /// <summary>
        /// Only XmlList changes here, and ListItem keeps its earlier value.
        /// </summary>
        internal void SaveList(List<ItemSelected> pList)
        {
            mListXml = ConfigUtility.SerialazerList<ItemSelected>(pList);
        }  
        
        /// <summary>
        /// Only ListItem changes here, and it stays null until this overload runs.
        /// </summary>
        internal void SaveList(string pXmlList)
        {
            mList = ConfigUtility.DeserailazeList<ItemSelected>(pXmlList);
        }     
    }
}
