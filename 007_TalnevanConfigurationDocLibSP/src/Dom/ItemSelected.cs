using System;

namespace Talnevan.Configuration.DocLib.SP.Dom
{
    /// <summary>
    /// Serializable so instances can be kept in page ViewState. The public read/write properties
    /// are what XmlSerializer writes and reads.
    /// </summary>
    [System.Serializable]
    public class ItemSelected:IEquatable<ItemSelected>
    {
        private string mGuidSite = null;
        private string mGuidWeb = null;
        private string mGuidList = null;
        private string mTitleList = null;
        private string mTitleWeb = null;
        private Microsoft.SharePoint.SPBaseType mTypeList;

        /// <summary>
        /// Obtiene o establece el Identificado de la colección de sitios
        /// </summary>
        public string GuidSite
        {
            get { return mGuidSite; }
            set { mGuidSite = value; }
        }
        /// <summary>
        /// Obtiene o establece el identificador de la web
        /// </summary>
        public string GuidWeb
        {
            get { return mGuidWeb; }
            set { mGuidWeb = value; }
        }
        /// <summary>
        /// Obtiene o establece el identificador de la lista
        /// </summary>
        public string GuidList
        {
            get { return mGuidList; }
            set { mGuidList = value; }
        }
        /// <summary>
        /// Obtiene o establece el titulo de la lista
        /// </summary>
        public string TitleList
        {
            get { return mTitleList; }
            set { mTitleList = value; }
        }
        /// <summary>
        /// Obtiene o establece el titulo de la web
        /// </summary>
        public string TitleWeb
        {
            get { return mTitleWeb; }
            set { mTitleWeb = value; }
        }
        public Microsoft.SharePoint.SPBaseType TypeList
        {
            get { return mTypeList; }
            set { mTypeList = value; }
        }
        /// <summary>
        /// Sobreescribimos el método ToString.
        /// </summary>
        public override string ToString()
        {
            // Only the site and web ids, separated by '|'. The list id is not part of this text.
            return mGuidSite + "|" + mGuidWeb;
        }

        /// <summary>
        /// Sobreescribimos el método Equals para comparar item seleccionados.
        /// </summary>
        public bool Equals(ItemSelected pItem)
        {
            bool lEquals = false;
            if (mGuidSite == pItem.mGuidSite
                && mGuidWeb == pItem.mGuidWeb
                && mGuidList == pItem.mGuidList
                )
            {
                lEquals = true;
            }
            return lEquals;
        }
    }
}
