/*
 * Stores a TalnevanThesaurus as text fields of a SharePoint persisted object and rebuilds it from
 * them. PersistTalnevanThesaurus reads the thesaurus through its internal properties, turns the
 * lists and the tsFile into XmlSerializer output and the documents into OuterXml, then saves.
 * GetTalnevanThesaurusPersisted reverses each step into a thesaurus made with the empty
 * constructor. The two methods must stay in step field by field, and a rebuild only works after a
 * persist has stored both documents.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace Talnevan.Search.Thesaurus.Generation.Dom
{
    [System.Runtime.InteropServices.Guid("13440332-CE03-4bfd-ADC5-01AE89E9F342")]     
    public class TalnevanThesaurusPersisted:SPPersistedObject
    {

        #region Parameters

        /// <summary>
        /// Persisted fields hold only strings and an int, so each object-valued part of the
        /// thesaurus is flattened to XML text before it is stored.
        /// </summary>
        [Persisted]
        private string mReplacements = string.Empty;

        [Persisted]
        private string mSynonyms = string.Empty;

        [Persisted]
        private int mDiacriticsSensitive = 0;

        [Persisted]
        private string mXmlTsOriginal = string.Empty;

        [Persisted]
        private string mXmlTsToModify = string.Empty;

        [Persisted]
        private string mOfficeServerPath = string.Empty;

        [Persisted]
        private string mPathTsServer = string.Empty;

        [Persisted]
        private string mTsFileSelected = string.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// SharePoint needs this parameterless constructor to rehydrate the object from the
        /// configuration store.
        /// </summary>
        public TalnevanThesaurusPersisted()
        { }

        /// <summary>
        /// pKeyName names this object under its parent persisted object.
        /// </summary>
        public TalnevanThesaurusPersisted(string pKeyName, SPPersistedObject pParentPersistedObjec)
            :base(pKeyName, pParentPersistedObjec)
        { }

        public TalnevanThesaurusPersisted(string pKeyName, SPPersistedObject pParentPersistedObjec, Guid pGuid)
            :base(pKeyName, pParentPersistedObjec, pGuid)
        { }

        #endregion

        #region Methods

        #region Persist/Get Sidery Thesaurus

        /// <summary>
        /// Stores the thesaurus (its lists, flag, documents, paths and file) in the persisted fields
        /// and saves them in the farm.
        /// </summary>
        public  void PersistTalnevanThesaurus(TalnevanThesaurus pSidThesaurus)
        {
            mReplacements = SerializeList(pSidThesaurus.IReplacements);
            mSynonyms = SerializeList(pSidThesaurus.ISynonyms);
            mDiacriticsSensitive = pSidThesaurus.IDiacriticsSensitive;
            // Both documents must be non-null here. The original keeps its comments, while the
            // modify copy had them stripped on load.
            mXmlTsOriginal = pSidThesaurus.IxmlTsFileOrginal.OuterXml;
            mXmlTsToModify = pSidThesaurus.IXmlTsToModify.OuterXml;
            mOfficeServerPath = pSidThesaurus.IOfficeServerPath;
            mPathTsServer = pSidThesaurus.IPathTsServer;
            mTsFileSelected = SerializeTsFile(pSidThesaurus.ITsFileSelected);
            // Update writes the persisted fields to the farm configuration store. Until it runs,
            // the assignments above exist only in memory.
            this.Update();
        }

        /// <summary>
        /// Rebuilds the thesaurus from the persisted fields, without reading its file again.
        /// </summary>
        public TalnevanThesaurus GetTalnevanThesaurusPersisted()
        {
            // The internal constructor skips InitializateThesaurus, so rebuilding reads no file
            // and needs no current SharePoint context.
            TalnevanThesaurus talnevanThesaurus = new TalnevanThesaurus();
            talnevanThesaurus.IReplacements = DeserializeReplacements(mReplacements);
            talnevanThesaurus.ISynonyms = DeserializeSynonyms(mSynonyms);
            talnevanThesaurus.IDiacriticsSensitive = mDiacriticsSensitive;
            talnevanThesaurus.IxmlTsFileOrginal = new XmlDocument();
            // LoadXml throws on the initial empty string, so this fails for an object that was
            // never persisted.
            talnevanThesaurus.IxmlTsFileOrginal.LoadXml(mXmlTsOriginal);
            talnevanThesaurus.IXmlTsToModify = new XmlDocument();
            talnevanThesaurus.IXmlTsToModify.LoadXml(mXmlTsToModify);
            talnevanThesaurus.IOfficeServerPath = mOfficeServerPath;
            talnevanThesaurus.IPathTsServer = mPathTsServer;
            talnevanThesaurus.ITsFileSelected = DeserializeTsFile(mTsFileSelected);
            return talnevanThesaurus;
        }
        #endregion

        #region Serialize to architecture Persisted
        
        public string SerializeTsFile(tsFile pTsFile)
        {
            StringWriter textWriter = new StringWriter();
            XmlSerializer xmlSer = new XmlSerializer(typeof(tsFile));
            xmlSer.Serialize(textWriter, pTsFile);
            return textWriter.ToString();
        }

        public tsFile DeserializeTsFile(string pStrTsFile)
        {
            tsFile tsFileSerialize = null;
            StringReader strReader = new StringReader(pStrTsFile);
            XmlSerializer xmlSer = new XmlSerializer(typeof(tsFile));
            tsFileSerialize = (tsFile)xmlSer.Deserialize(strReader);
            return tsFileSerialize;
        }
        
        /// <summary>
        /// Serialize of syynonym to persisted SPPersisted
        /// </summary>
        /// <param name="lSynonyms">List</param>
        /// <returns>String of xml serialized</returns>
        public string SerializeList(List<SynonymTs> lSynonyms)
        {
            StringWriter textWriter = new StringWriter();
            // Declares string and List<string> to the serializer alongside the list type. The same
            // two types appear in the matching deserializer.
            Type[] extraTypes = new Type[2];
            extraTypes[0] = typeof(string);
            extraTypes[1] = typeof(List<string>);
            XmlSerializer xmlSer = new XmlSerializer(typeof(List<SynonymTs>), extraTypes);
            
            xmlSer.Serialize(textWriter, lSynonyms);

            return textWriter.ToString();
        }

        /// <summary>
        /// Serialize of Replacement to persisted SPPersisted
        /// </summary>
        /// <param name="lReplacements">List</param>
        /// <returns>String of xml serialized</returns>
        public string SerializeList(List<ReplacementTs> lReplacements)
        {
            StringWriter textWriter = new StringWriter();
            Type[] extraTypes = new Type[2];
            extraTypes[0] = typeof(string);
            extraTypes[1] = typeof(List<string>);
            XmlSerializer xmlSer = new XmlSerializer(typeof(List<ReplacementTs>), extraTypes);

            xmlSer.Serialize(textWriter, lReplacements);

            return textWriter.ToString();
        }

        /// <summary>
        /// Deserialize the Synonyms persisted
        /// </summary>
        public List<SynonymTs> DeserializeSynonyms(string pStrSynonyms)
        {
            List<SynonymTs> lSynonyms = null;
            StringReader strReader = new StringReader(pStrSynonyms);
            Type[] extraTypes = new Type[2];
            extraTypes[0] = typeof(string);
            extraTypes[1] = typeof(List<string>);
            XmlSerializer xmlSer = new XmlSerializer(typeof(List<SynonymTs>), extraTypes);
            // The serializer builds each item through its parameterless constructor and fills the
            // lists through the public setters, so the rebuilt items have non-null lists.
            lSynonyms = (List<SynonymTs>)xmlSer.Deserialize(strReader);

            return lSynonyms;
        }

        /// <summary>
        /// Deserialize the Replacements persisted
        /// </summary>
        public List<ReplacementTs> DeserializeReplacements(string pStrReplacements)
        {
            List<ReplacementTs> lReplacements = null;
            StringReader strReader = new StringReader(pStrReplacements);
            Type[] extraTypes = new Type[2];
            extraTypes[0] = typeof(string);
            extraTypes[1] = typeof(List<string>);
            XmlSerializer xmlSer = new XmlSerializer(typeof(List<ReplacementTs>), extraTypes);
            lReplacements = (List<ReplacementTs>)xmlSer.Deserialize(strReader);

            return lReplacements;
        }
        #endregion

        #endregion
    }
}
