/*
 * Describes the thesaurus files an administrator can pick and reads them from disk. GetListTsFiles
 * turns each tsFile element of an admin catalogue into a tsFile with language id, language name
 * and file name. GetTsFileSelected loads the chosen file once its config path has been prefixed.
 */
using System;
using System.Collections.Generic;
using Talnevan.Search.Utility;
using System.Xml;

namespace Talnevan.Search.Thesaurus.Generation.Dom
{
    [Serializable]
    public class tsFile
    {

        #region Atribute

        private string mLanguage = string.Empty;
        private string mFile = string.Empty;
        /// <summary>
        /// Stays 0 when the catalogue's lic attribute is empty.
        /// </summary>
        private uint mIdLanguage = 0;

        #endregion

        #region Properties
        public uint IdLanguage
        {
            get { return mIdLanguage; }
            set { mIdLanguage = value; }
        }
        public string Language
        {
            get { return mLanguage; }
            set { mLanguage = value; }
        }
        public string File
        {
            get { return mFile; }
            set { mFile = value; }
        }
        #endregion

        #region Constructors
        
        public tsFile()
        { 
        }

        #endregion
    }

    public class tsUtility
        {

        #region Getter List Ts files

        /// <summary>
        /// Get list of files of Thesaurus
        /// </summary>
        /// <returns>List of tsFiles</returns>
        public static List<tsFile> GetListTsFiles()
        {
            // The catalogue lives under the admin path returned by the Utility library, in a fixed
            // Thesaurus subfolder.
            string path = Utilities.GetPathAdminTalnevan() + @"\Thesaurus\tsFiles.xml";
            List<tsFile> ltsFiles = null;
            tsFile ts = null;

            XmlDocument tsFiles = new XmlDocument();
            // With no resolver, loading fetches no external DTDs or entities.
            tsFiles.XmlResolver = null;
            tsFiles.Load(path);

            XmlNodeList tsFilesXml = tsFiles.SelectNodes("/tsFiles/tsFile");

            // An empty catalogue returns null, not an empty list.
            if (tsFilesXml.Count > 0)
            {
                ltsFiles = new  List<tsFile>();

                foreach (XmlNode node in tsFilesXml)
                {
                    ts = new tsFile();
                    // Every tsFile node must carry lic, language and file attributes. A missing
                    // one makes the indexer return null and throws here, and a non-numeric lic
                    // throws in Convert.
                    if (!node.Attributes["lic"].Value.Equals(string.Empty))
                    {
                        ts.IdLanguage = Convert.ToUInt32(node.Attributes["lic"].Value);
                    }                    
                    ts.Language = node.Attributes["language"].Value;
                    // The extension is appended, so file="abc" becomes "abc.xml".
                    ts.File = node.Attributes["file"].Value + ".xml";                    

                    ltsFiles.Add(ts);
                }
            }
            return ltsFiles;
        }

        /// <summary>
        /// Get File tsFile select by user
        /// </summary>
        /// <param name="pPathTsFile">Path plus file ts</param>
        /// <returns>Document to file ts</returns>
        public static XmlDocument GetTsFileSelected(string pPathTsFile)
        {
            XmlDocument pTsFile = new XmlDocument();
            // Same external-resource setting as the catalogue. A missing or malformed file throws
            // from Load.
            pTsFile.XmlResolver = null;
            pTsFile.Load(pPathTsFile);
            return pTsFile;
        }

        #endregion
    }
}
