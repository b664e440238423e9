/*
 * Carries the outcome of a failed import, export or deletion to error-event subscribers as a flag
 * plus the error and property documents. The callers shown pass true and their own documents, so
 * handlers receive the same XmlDocument instances the operations keep writing to.
 */
using System;
using System.Xml;

namespace Talnevan.Search.Managed.Metadata.Dom.Events {
    public class ImportExportCopyErrorEvenArgs : EventArgs {

        #region Accessors

        public bool ProcessWithError {
            get { return mProcessWithError; }
        }

        public XmlDocument XmlWithErrors {
            get { return mXmlWithErrors; }
        }

        public XmlDocument XmlManagedProperties {
            get { return mXmlManagedProperties; }
        }

        #endregion

        #region Private members

        private bool mProcessWithError = false;
        private XmlDocument mXmlWithErrors = null;

        private XmlDocument mXmlManagedProperties = null;

        #endregion

        public ImportExportCopyErrorEvenArgs(bool pProcessWithError,
                                             XmlDocument pXmlWithErrors,
                                             XmlDocument pXmlManagedProperties) {

            mProcessWithError = pProcessWithError;
            mXmlWithErrors = pXmlWithErrors;
            mXmlManagedProperties = pXmlManagedProperties;
        }
    }
}
