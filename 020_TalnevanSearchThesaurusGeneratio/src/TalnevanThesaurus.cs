using System;
using System.Collections.Generic;
using System.Text;
using Talnevan.Search.Utility;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.Office.Server.Search.Administration;
using System.ServiceProcess;

namespace Talnevan.Search.Thesaurus.Generation.Dom
{
    /// <summary>
    /// Loads a thesaurus file from the search application's config folder, keeps editable synonym
    /// and replacement lists, and writes them back and restarts OSearch.
    /// </summary>
    public class TalnevanThesaurus
    {

        #region Variables

        /// <summary>
        /// Set during construction and then readable through SearchContextThesaurus.
        /// </summary>
        SearchContext msearchContext;
        private List<ReplacementTs> mReplacements = null;
        private List<SynonymTs> mSynonyms = null;
        private int mDiacriticsSensitive = 0;
        private XmlDocument mXmlTsOriginal = null;
        /// <summary>
        /// A second copy of the file with comments removed; save rebuilds this copy, so the
        /// original stays untouched.
        /// </summary>
        private XmlDocument mXmlTsToModify = null;
        private string mOfficeServerPath = string.Empty;        
        private string mPathTsServer = string.Empty;
        private tsFile mTsFileSelected = null;

        #endregion

        #region Properties Internal

        internal XmlDocument IxmlTsFileOrginal
        {
            get { return mXmlTsOriginal; }
            set { mXmlTsOriginal = value; }
        }

        internal XmlDocument IXmlTsToModify
        {
            get { return mXmlTsToModify; }
            set { mXmlTsToModify = value; }
        }

        internal List<ReplacementTs> IReplacements 
        {           
        get { return mReplacements; }
            set { mReplacements = value; }
        }

        internal List<SynonymTs> ISynonyms
        {
            get { return mSynonyms; }
            set { mSynonyms = value; }
        }

        internal int IDiacriticsSensitive
        {
            get { return mDiacriticsSensitive; }
            set { mDiacriticsSensitive = value; }
        }

        internal string IOfficeServerPath
        {
            get { return mOfficeServerPath; }
            set { mOfficeServerPath = value; }
        }

        internal string IPathTsServer
        {
            get { return mPathTsServer; }
            set { mPathTsServer = value; }
        }

        internal tsFile ITsFileSelected
        {
            get { return mTsFileSelected; }
            set { mTsFileSelected = value; }
        }

        internal SearchContext IsearchContext
        {
            // The assigned value is ignored; the context always comes from the current SPContext
            // site.
            set { msearchContext = SearchContext.GetContext(SPContext.Current.Site); }
        }

        #endregion

        #region Properties

        public XmlDocument XmlTsFileOrigianl
        {
            get { return mXmlTsOriginal; }
        }

        public SearchContext SearchContextThesaurus
        { 
            get { return msearchContext; }
        }

        public string PathTsServer
        {
            get { return mPathTsServer; }
        }

        public List<ReplacementTs> AllReplacemenTs
        {
            get { return mReplacements; }
        }

        public List<SynonymTs> AllSynonymsTs
        {
            get { return mSynonyms; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// An empty thesaurus, filled by TalnevanThesaurusPersisted from its persisted fields.
        /// </summary>
        internal TalnevanThesaurus()
        {
        }

        public TalnevanThesaurus(int pDiacriticsSensitive, tsFile pTsFileSelected)
        {

            mDiacriticsSensitive = pDiacriticsSensitive;
            mReplacements = new List<ReplacementTs>();
            mSynonyms = new List<SynonymTs>();
            mTsFileSelected = pTsFileSelected;

            // Loading goes through the current request's site.
            InitializateThesaurus();            
        }

        #endregion

        #region Methodes for load en iniciaile

        private void InitializateThesaurus()
        {
            msearchContext = SearchContext.GetContext(SPContext.Current.Site);
            mOfficeServerPath = Utilities.GetPathOfficeServerApplication();
            // Config folder path, e.g. office path + "SharedServices1" + "\config\"; the office
            // path must end with a separator for this to work.
            mPathTsServer = mOfficeServerPath + msearchContext.Name + @"\config\";

            // The file is read twice so the kept original and the editable copy are separate
            // documents.
            mXmlTsOriginal = tsUtility.GetTsFileSelected(mPathTsServer + mTsFileSelected.File);
            mXmlTsToModify = Utilities.RemoveCommentsXml(tsUtility.GetTsFileSelected(mPathTsServer + mTsFileSelected.File));

            LoadSynonyms(mXmlTsToModify.SelectNodes("/XML/thesaurus/expansion"));
            LoadReplacements(mXmlTsToModify.SelectNodes("/XML/thesaurus/replacement"));
        }

        private void InitializateThesaurusTest()
        {
            using (SPSite siteColl = new SPSite("http://sharepoint.example:970/ssp/admin/"))
            {
                msearchContext = SearchContext.GetContext(siteColl);
                mOfficeServerPath = Utilities.GetPathOfficeServerApplication();
                mPathTsServer = mOfficeServerPath + msearchContext.Name + @"\config\";

                mXmlTsOriginal = tsUtility.GetTsFileSelected(mPathTsServer + mTsFileSelected.File);
                mXmlTsToModify = Utilities.RemoveCommentsXml(tsUtility.GetTsFileSelected(mPathTsServer + mTsFileSelected.File));

                LoadSynonyms(mXmlTsToModify.SelectNodes("/XML/thesaurus/expansion"));
                LoadReplacements(mXmlTsToModify.SelectNodes("/XML/thesaurus/replacement"));
            }
        }
        /// <summary>
        /// Load Synonyms
        /// </summary>
        /// <param name="pDocSynonyms">Document of Synonyms</param>
        private void LoadSynonyms(XmlNodeList pDocSynonyms)
        {

            SynonymTs pSynonymTst = null;
            foreach (XmlNode syn in pDocSynonyms)
            {
                // An expansion with no child nodes is skipped.
                if (syn.ChildNodes.Count > 0)
                {
                    // Every child node is taken as a term, whatever its element name; the first
                    // term becomes the key value.
                    pSynonymTst = new SynonymTs("Name: " + syn.ChildNodes[0].InnerText, syn.ChildNodes[0].InnerText);
                    foreach (XmlNode subSyn in syn.ChildNodes)
                    {
                        // A term that appears twice in one expansion throws and aborts the whole
                        // load.
                        pSynonymTst.AddSynonyms(subSyn.InnerText);
                    }
                    mSynonyms.Add(pSynonymTst);
                }
            }
        }

        /// <summary>
        /// Load Replacements
        /// </summary>
        /// <param name="pDocReplacements">Document of Replacements</param>
        private void LoadReplacements(XmlNodeList pDocReplacements)
        {
            ReplacementTs pReplacementTst =null;
            XmlNodeList pPattern;
            XmlNodeList pSubstitution;
            foreach (XmlNode rep in pDocReplacements)
            {
                pPattern = rep.SelectNodes("pat");
                // Replacements with no pat are dropped, which keeps every loaded entry valid.
                if (pPattern.Count > 0)
                {
                    // The first pattern becomes the key used by GetReplacementByName and
                    // DeleteReplacementByName.
                    pReplacementTst = new ReplacementTs("Name: " + pPattern[0].InnerText, pPattern[0].InnerText);
                    
                    foreach (XmlNode patSyn in pPattern)
                    {                        
                        pReplacementTst.AddPatternWord(patSyn.InnerText);
                    }

                    pSubstitution = rep.SelectNodes("sub");

                    foreach (XmlNode subSyn in pSubstitution)
                    {                        
                        pReplacementTst.AddSubstitutionWord(subSyn.InnerText);
                    }
                    mReplacements.Add(pReplacementTst);
                }
            }
        }

        #endregion

        #region Welcome Methods to client

        /// <summary>
        /// Create new replacement
        /// </summary>
        /// <param name="pValueReplacement">Name to Replacement</param>
        /// <returns>Return the new replacement, null if it already exists</returns>
        public ReplacementTs CreateNewReplacement(string pValueReplacement)
        {
            ReplacementTs pNewReplacement = null;

            // Matching is exact and case-sensitive on ReplacementValue; a value that already
            // exists returns null and adds nothing.
            if (!mReplacements.Exists(delegate(ReplacementTs rp) { return rp.ReplacementValue.Equals(pValueReplacement); }))
            {
                pNewReplacement = new ReplacementTs(pValueReplacement, pValueReplacement);
                mReplacements.Add(pNewReplacement);
            }

            return pNewReplacement;
        }

        /// <summary>
        /// Create new sysnonym
        /// </summary>
        /// <param name="pValueSynonym">Name to Synonym</param>
        /// <returns>Return the new synonym, null if it already exists</returns>
        public SynonymTs CreateNewSynonym(string pValueSynonym)
        {
            SynonymTs pNewSynonym = null;

            // Returns null if the value already exists, so callers must check before adding terms.
            if (!mSynonyms.Exists(delegate(SynonymTs sy) { return sy.SynonymValue.Equals(pValueSynonym); }))
            {
                pNewSynonym = new SynonymTs(pValueSynonym, pValueSynonym);
                mSynonyms.Add(pNewSynonym);
            }

            return pNewSynonym;
        }

        /// <summary>
        /// Get replacemnet by name
        /// </summary>
        /// <param name="pValueReplacement">Name to replacement</param>
        /// <returns>Return replacement buscado</returns>
        public ReplacementTs GetReplacementByName(string pValueReplacement)
        {
            ReplacementTs pFindReplacement = null;
            // Gives null when nothing matches; the entry found is the live one, so edits to it are
            // what gets saved.
            if (mReplacements.Exists(delegate(ReplacementTs rp) { return rp.ReplacementValue.Equals(pValueReplacement); }))
            {
                pFindReplacement = mReplacements.Find(delegate(ReplacementTs rp) { return rp.ReplacementValue.Equals(pValueReplacement); });
            }
            return pFindReplacement;
        }

        /// <summary>
        /// Get synonym by name
        /// </summary>
        /// <param name="pValueSynonym">Name to synonym</param>
        /// <returns>Return synonym buscado</returns>
        public SynonymTs GetSynonymByName(string pValueSynonym)
        {
            SynonymTs pFindSynonym = null;
            if (mSynonyms.Exists(delegate(SynonymTs sy) { return sy.SynonymValue.Equals(pValueSynonym); }))
            {
                pFindSynonym = mSynonyms.Find(delegate(SynonymTs sy) { return sy.SynonymValue.Equals(pValueSynonym); });
            }
            return pFindSynonym;
        }

        /// <summary>
        /// Delete replacement by name
        /// </summary>
        /// <param name="pValueReplacement">Name to replacement</param>
        /// <returns>True if the operation finish corret false not</returns>
        public bool DeleteReplacementByName(string pValueReplacement)
        {
            bool isRemoveCorret = true;
            ReplacementTs pFindReplacement = null;
            if (mReplacements.Exists(delegate(ReplacementTs rp) { return rp.ReplacementValue.Equals(pValueReplacement); }))
            {
                pFindReplacement = mReplacements.Find(delegate(ReplacementTs rp) { return rp.ReplacementValue.Equals(pValueReplacement); });
                // Only the first matching entry is removed, which is enough because the create
                // methods never add duplicates.
                mReplacements.Remove(pFindReplacement);
            }
            else
            {
                isRemoveCorret = false;
            }
            return isRemoveCorret;
        }

        /// <summary>
        /// Delete Synonym by name
        /// </summary>
        /// <param name="pValueSynonym">Name to synonym</param>
        /// <returns>True if the operation finish corret false not</returns>
        public bool DeletepSynonymsByName(string pValueSynonym)
        {
            bool isRemoveCorret = true;
            SynonymTs pFindSynonym = null;
            if (mSynonyms.Exists(delegate(SynonymTs sy) { return sy.SynonymValue.Equals(pValueSynonym); }))
            {
                pFindSynonym = mSynonyms.Find(delegate(SynonymTs sy) { return sy.SynonymValue.Equals(pValueSynonym); });
                mSynonyms.Remove(pFindSynonym);
            }
            else
            {
                isRemoveCorret = false;
            }
            return isRemoveCorret;
        }

        #endregion

        #region Save

        /// <summary>
        /// Save the thesaurus in the xml
        /// </summary>
        /// <param name="pThesauroToSave">Thesaurus to save</param>
        public void SaveXmlDocument(XmlDocument pThesauroToSave)
        {
            // Rethrowing with "throw ex" resets the stack trace to this method.
            XmlWriterSettings settings = new XmlWriterSettings();
            try
            {
                // Filtar la creación del XMLDocument. No puede incluir un nodo de tipo elemento declaration a nivel del nodo 0
                settings.OmitXmlDeclaration = true;

                // Setear codificación del XmlDocument. De no existir el nodo declaration no es necesario
                settings.Encoding = System.Text.Encoding.Unicode;

                // Crear un nuevo Writter a partir del fichero. En caso de que el fichero no exista tratará de crearlo 
                XmlWriter writer = XmlWriter.Create(mPathTsServer + mTsFileSelected.File, settings);

                // Guardar la instancia del XMLDocument en un fichero
                pThesauroToSave.Save(writer);

                // Cerrar el Writter
                writer.Close();

                // Parar el OSearch
                StopServiceSearch();

                // Iniciar el OSearch
                StarServiceSearch();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            
            
        }
        #endregion

        #region Manage Service Search

        /// <summary>
        /// Stop the service OSearch
        /// </summary>
        private void StopServiceSearch()
        {
            // Waits on the local OSearch service. A service that is already stopped makes Stop
            // throw.
            ServiceController service = new ServiceController();
            service.ServiceName = "OSearch";

            string serviceStatus = service.Status.ToString();
            service.Stop();

            // Busy-polls with no delay or timeout, so the call hangs if the service never reaches
            // Stopped.
            while (serviceStatus != "Stopped")
            {
                service.Refresh();
                serviceStatus = service.Status.ToString();
            }
        }

        /// <summary>
        /// Start the services OSearch
        /// </summary>
        private void StarServiceSearch()
        {
            ServiceController service = new ServiceController();
            service.ServiceName = "OSearch";

            string serviceStatus = service.Status.ToString();
            // Polls in the same way until Running, with no timeout.
            service.Start();

            while (serviceStatus != "Running")
            {
                service.Refresh();
                serviceStatus = service.Status.ToString();
            }
        }
        #endregion

        #region Organize Document for save

        /// <summary>
        /// Get xmldocument to save
        /// </summary>        
        /// <returns>Thesaurus to save</returns>
        public XmlDocument GetXmlThesaurus()
        {

            // Changes mXmlTsToModify in place, so calling this again rebuilds the same document
            // instead of adding more.
            XmlNode pRoot = mXmlTsToModify.SelectSingleNode("//XML/thesaurus");

            // Throws a NullReferenceException if the file has no diacritics_sensitive element.
            LoadDiacriticsSensitive(pRoot.SelectSingleNode("diacritics_sensitive"));
            LoadExpansion(pRoot);
            LoadReplacement(pRoot);

            return mXmlTsToModify;
        }

        /// <summary>
        /// Organazing thesaurus to xml
        /// </summary>
        private void LoadDiacriticsSensitive(XmlNode pDiacriticsSensitive)
        {
            pDiacriticsSensitive.InnerText = mDiacriticsSensitive.ToString();
        }

        /// <summary>
        /// Organazing expasntions to xml
        /// </summary>
        /// <param name="pRoot">root doc to insert parent</param>
        private void LoadExpansion(XmlNode pRoot)
        {
            XmlNode pExpansion = null;
            // The old expansions are removed even when the list is empty, so deleting every
            // synonym is saved too. "//expansion" searches the whole document, not only pRoot.
            RemoveNodesExpansion(pRoot.SelectNodes("//expansion"));
            if (mSynonyms.Count > 0)
            {
                foreach (SynonymTs pSynonym in mSynonyms)
                {
                    // Each expansion is written only as sub elements, so the SynonymName label is
                    // not saved.
                    pExpansion = pRoot.OwnerDocument.CreateElement("expansion");

                    XmlNode pSub;
                    foreach (string strSub in pSynonym.Synonyms)
                    {
                        pSub = pRoot.OwnerDocument.CreateElement("sub");
                        pSub.InnerText = strSub;
                        pExpansion.AppendChild(pSub);
                    }
                    pRoot.AppendChild(pExpansion);
                }
            }
        }

        /// <summary>
        /// Remove All expansion
        /// </summary>
        /// <param name="pNodesToRemove">NODES to remove</param>
        private void RemoveNodesExpansion(XmlNodeList pNodesToRemove)
        {
            foreach (XmlNode pNode in pNodesToRemove)
            {
                pNode.ParentNode.RemoveChild(pNode);
            }
        }

        /// <summary>
        /// Organazing replacements to xml
        /// </summary>
        /// <param name="pRoot">root doc to insert parent</param>
        private void LoadReplacement(XmlNode pRoot)
        {
            XmlNode pReplacement = null;
            // As with expansions, the old replacements are removed even when the list is empty.
            RemoveNodesReplacemnets(pRoot.SelectNodes("//replacement"));
            if (mReplacements.Count > 0)
            {
                foreach (ReplacementTs pReplacements in mReplacements)
                {
                    pReplacement = pRoot.OwnerDocument.CreateElement("replacement");
                    LoadPatternTs(pReplacements.PatternTs, pReplacement);

                    // An empty sub is written so a replacement with no substitution keeps a sub
                    // element.
                    if (pReplacements.SubstitutionTs.Count > 0)
                    {
                        LoadSubstitutionTs(pReplacements.SubstitutionTs, pReplacement);
                    }
                    else
                    {
                        XmlNode pEmpySub;
                        pEmpySub = pRoot.OwnerDocument.CreateElement("sub");
                        pEmpySub.InnerText = string.Empty;
                        pReplacement.AppendChild(pEmpySub);
                    }
                    pRoot.AppendChild(pReplacement);
                }
            }
        }

        /// <summary>
        /// Organazing replacements substitution to xml
        /// </summary>
        /// <param name="pSubstitutions">List of substitution</param>
        /// <param name="pRoot">Parent reoot</param>
        private void LoadSubstitutionTs(List<string> pSubstitutions, XmlNode pRoot)
        {
            XmlNode pSub = null;

            foreach (string pStrSub in pSubstitutions)
            {
                pSub = pRoot.OwnerDocument.CreateElement("sub");
                pSub.InnerText = pStrSub;
                pRoot.AppendChild(pSub);
            }
        }

        /// <summary>
        /// Organazing replacements pattern to xml
        /// </summary>
        /// <param name="pPatterns">List of pattern</param>
        /// <param name="pRoot">Parent reoot</param>
        private void LoadPatternTs(List<string> pPatterns, XmlNode pRoot)
        {
            XmlNode pPat = null;

            foreach (string pStrPat in pPatterns)
            {
                pPat = pRoot.OwnerDocument.CreateElement("pat");
                pPat.InnerText = pStrPat;
                pRoot.AppendChild(pPat);
            }
        }

        /// <summary>
        /// Remove All replacementes
        /// </summary>
        /// <param name="pNodesToRemove">NODES to remove</param>
        private void RemoveNodesReplacemnets(XmlNodeList pNodesToRemove)
        {
            foreach (XmlNode pNode in pNodesToRemove)
            {
                pNode.ParentNode.RemoveChild(pNode);
            }
        }
        #endregion

        #region Validate

        /// <summary>
        /// Validate the thesaurus before save the thesaurus
        /// </summary>
        /// <returns>True if the Thesaurus is valid</returns>
        public bool IsReplacementsValid()
        {
            // Scans every entry with no early exit; any replacement without a pattern makes the
            // result false.
            bool isValid = true;

            foreach (ReplacementTs pReplacements in mReplacements)
            {
                if (!pReplacements.IsReplacementValid())
                {
                    isValid = false;
                }
            }

            return isValid;
        }



        /// <summary>
        /// Validate the Synonyms before save the thesaurus
        /// </summary>
        /// <returns>True if the Thesaurus is valid</returns>
        public bool IsSynonymsValid()
        {
            // False if any expansion has no terms.
            bool isValid = true;
            foreach (SynonymTs pSynonym in mSynonyms)
            {
                if (!pSynonym.IsSynonymValid())
                {
                    isValid = false;
                }
            }
            return isValid;
        }

        #endregion
    }
}
