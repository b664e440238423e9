using System;
using System.Xml;
using Talnevan.Search.Managed.Metadata.Dom;

namespace Talnevan.Search.Managed.Metadata.Dom.Events {
    /// <summary>
    /// This class contains the state which will be transmitted by the event system
    /// </summary>
    public class ImportExportCopyOkEvenArgs : EventArgs {

        /// <summary>
        /// Returns the document loaded
        /// </summary>
        public XmlDocument XmlManagedProperties {
            get { return mXmlManagedProperties; }
        }

        /// <summary>
        /// Set once in the constructor; the class exposes no setter, so each event carries the
        /// document it was raised with.
        /// </summary>
        private XmlDocument mXmlManagedProperties = null;

        /// <summary>
        /// Construtor of the class
        /// </summary>
        /// <param name="pXmlManagedProperties">The document with the managed properties</param>
        public ImportExportCopyOkEvenArgs(XmlDocument pXmlManagedProperties) {
            // The reference is stored as given, so handlers see the same document that the raiser
            // still holds.
            mXmlManagedProperties = pXmlManagedProperties;
        }

    }
}
