/*
 * Exception type for importation failures that can also hold a list of XML nodes. Its constructors
 * only pass the message and inner exception on to Exception.
 */
using System;
using System.Collections.Generic;
using System.Xml;


namespace Talnevan.Search.Managed.Metadata.Dom.ExceptionSearch {
    public class ExceptionImportationSearch : Exception {

        #region private members

        private List<XmlNode> mXmlNodesWithErros = null;

        #endregion

        #region Constructor

        public ExceptionImportationSearch(): base() {}

        public ExceptionImportationSearch(string pErrorMsg)
            : base(pErrorMsg) {}

        public ExceptionImportationSearch(string pErrorMsg, Exception pInner)
            : base(pErrorMsg, pInner) { }
        #endregion

        #region Accessor

        /// <summary>
        /// Write-only: a non-null list replaces the stored one rather than adding to it, and null
        /// keeps the previous value.
        /// </summary>
        public List<XmlNode> AddNodeWithError {
            set {
                if (value != null) {
                    mXmlNodesWithErros = value;
                }
            }
        }

        #endregion
    }
}
