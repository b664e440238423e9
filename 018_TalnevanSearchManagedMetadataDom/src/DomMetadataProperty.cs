/*
 * Copies search managed properties between a Shared Service Provider's search schema and XML.
 * Export writes every managed property and its crawled-property mappings into an in-memory
 * document. Import creates the properties listed in a supplied document, and deletion removes the
 * listed ones. The constructor must succeed first, because it binds the search schema and builds
 * both the property document and the error document that the operations write to. Problems are
 * added as Error elements to the error document and set a shared error flag. Outcomes reach
 * subscribers through the OK or error event, which carry those documents, but import rethrows
 * instead when a step throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

//References to SSP
using Microsoft.Office.Server;
using Microsoft.Office.Server.Search.Administration;

using System.Xml;
using Talnevan.Search.Managed.Metadata.Dom.Events;
using Talnevan.Search.Utility;
using System.Xml.Schema;


namespace Talnevan.Search.Managed.Metadata.Dom {
    public class DomMetadataProperty {

        #region Private Members

        #region SSP relative

        private string mNameSharedService = string.Empty;

        private ServerContext mServerContext = null;
        private SearchContext mSearchContext = null;
        /// <summary>
        /// The search schema that every lookup, creation and export goes through.
        /// InitializationSerachContext sets it once and nothing replaces it.
        /// </summary>
        private Schema mSchemaSearch = null;

        #endregion

        #region Xml infrastructure

        private List<XmlNode> mXmlNodesWithErrors = null;

        /// <summary>
        /// Export target whose ManagedProperties root is rebuilt on each export. The same instance
        /// is handed to event subscribers, so a later export changes a document that a handler may
        /// still hold.
        /// </summary>
        private XmlDocument mDocManagedProperty = null;
        /// <summary>
        /// Collects Error elements from every operation for the object's lifetime. Nothing clears
        /// it, so entries from earlier calls stay alongside new ones.
        /// </summary>
        private XmlDocument mDocErrors = null;
        /// <summary>
        /// Starts false and is only ever set to true. Once any failure sets it, every later
        /// RunImportation or ExportManagedProperties call on this instance raises the error event.
        /// </summary>
        private bool mHasError = false;
        private XmlSchema mSchemaManagedProperties = null;
        #endregion

        #region Events

        /// <summary>
        /// Backing delegate raised by the public methods when a handler is subscribed.
        /// </summary>
        private Talnevan.Search.Managed.Metadata.Dom.Events.ImportExportCopyOkEventHandler ImportExportCopyOkEvent;
        /// <summary>
        /// Delegate Method of type ImportExportCopyOKEvent
        /// </summary>
        public event Talnevan.Search.Managed.Metadata.Dom.Events.ImportExportCopyOkEventHandler mImpExpCopyOkEvent {
            // Synchronized locks the instance during add and remove, so concurrent subscriptions
            // cannot drop each other's handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { ImportExportCopyOkEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { ImportExportCopyOkEvent -= value; }
        }

        /// <summary>
        /// Same as the OK delegate: raised only when a handler is subscribed.
        /// </summary>
        private Talnevan.Search.Managed.Metadata.Dom.Events.ImportExportCopyErrorEventHandler ImportExportCopyErrorEvent;
        /// <summary>
        /// Delegate Method of type ImportExportCopyErrorEvent
        /// </summary>
        public event Talnevan.Search.Managed.Metadata.Dom.Events.ImportExportCopyErrorEventHandler mImpExpCopyErrorEvent {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { ImportExportCopyErrorEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { ImportExportCopyErrorEvent -= value; }
        }

        #endregion

        #endregion
        #region Constructors


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pNameSharedService">The name of the Shared Service Provider from where to work</param>
        public DomMetadataProperty(string pNameSharedService, string pPathXsdProperty, string pPathXsdError) {
            // A null name throws NullReferenceException on this Equals call instead of reaching
            // the else branch.
            if (!pNameSharedService.Equals(string.Empty)) {
                mNameSharedService = pNameSharedService;
                mXmlNodesWithErrors = new List<XmlNode>();
                // The search context is bound first, so if binding throws, neither XML document
                // gets built.
                InitializationSerachContext();
                InitizateXmlDocument(pPathXsdProperty);
                InitializateXmlError(pPathXsdError);
            } else {
                LogInfo.LogInfoError("Constructor -> You must enter the name of the Shared Service Provider");
                // mDocErrors is still null here, so this call records nothing; only the log and
                // the exception carry the message.
                LogErrorInXml(false,false,true, "Constructor","You must enter the name of the Shared Service Provider");
                throw new Exception("Constructor -> You must enter the name of the Shared Service Provider");
            }
        }

        #endregion        
        #region Accesors

        public XmlSchema SchemaManagedProperties {
            get { return mSchemaManagedProperties; }
        }

        
        /// <summary>
        /// Returns the document with the errors
        /// </summary>
        public XmlDocument XmlDocWithWErrors {
            get { return mDocErrors; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds the error document with the ManagedPropertiesErrors root that LogErrorInXml
        /// appends to, and registers the given XSD under the errors namespace. The schema returned
        /// by the Add call is what SchemaManagedProperties exposes.
        /// </summary>
        private void InitializateXmlError(string pPathXsd) {
            mDocErrors = new XmlDocument();
            mSchemaManagedProperties = mDocErrors.Schemas.Add("Talnevan.Search.ManagedPropertyErrors", pPathXsd);
            mDocErrors.AppendChild(mDocErrors.CreateElement("ManagedPropertiesErrors"));
        }

        /// <summary>
        /// Builds the empty export document whose ManagedProperties root
        /// ExportManagedPropertiesToXml selects and refills.
        /// </summary>
        private void InitizateXmlDocument(string pPathToXsd) {
            mDocManagedProperty = new XmlDocument();
            mDocManagedProperty.Schemas.Add("Talnevan.Search.ManagedProperty", pPathToXsd);
            mDocManagedProperty.AppendChild(mDocManagedProperty.CreateElement("ManagedProperties"));
        }

        private void InitializationSerachContext() {
            mServerContext = ServerContext.GetContext(mNameSharedService);
            mSearchContext = SearchContext.GetContext(mServerContext);
            mSchemaSearch = new Schema(mSearchContext);
        }

        /// <summary>
        /// Turns one MetadataProperty element into a new managed property. GetTypeManagedProperty
        /// runs as an argument before Create, so an unknown Type throws before anything is created.
        /// Mappings are resolved against the new PID, and names that are not found are logged and
        /// skipped, so the property is still created with the rest. The caller must call Update to
        /// persist it.
        /// </summary>
        private ManagedProperty CreateManagedPropertyFromXmlNode(XmlNode pNodeProperty) {
            ManagedProperty mpNewProperty = null;
            MappingCollection colMappings = null;

            // A missing attribute makes the indexer return null, so .Value throws, and
            // RunImportation's catch logs the exception and rethrows it.
            string strType = pNodeProperty.Attributes["Type"].Value;                 //Get the Managed Property type
            string strPropertyName = pNodeProperty.Attributes["PropertyName"].Value; //Get the property name
            string strUseInScope = pNodeProperty.Attributes["UseInScope"].Value;
            string strMayBeDeleted = pNodeProperty.Attributes["MayBeDeleted"].Value; //If can be deleted
            XmlNodeList lstXmlNodeMappings = pNodeProperty.SelectNodes("PropertiesMappings/Mapping");


            mpNewProperty = mSchemaSearch.AllManagedProperties.Create(strPropertyName,GetTypeManagedProperty(strType));
            colMappings = GetAllMappingsProperties(lstXmlNodeMappings, mpNewProperty.PID);

            if (colMappings != null) {
                mpNewProperty.SetMappings(colMappings);
            }

            // Convert.ToBoolean accepts "True" or "true", the form export writes, and throws
            // FormatException on other text.
            mpNewProperty.EnabledForScoping = Convert.ToBoolean(strUseInScope);
            return mpNewProperty;
        }

        private bool ExisteManagedProperty(XmlNode pManagedProperty) {
            bool result = false;
            string strPropertyName = pManagedProperty.Attributes["PropertyName"].Value;

            ManagedProperty managedProperty = GetMangedProperty(strPropertyName);
            if (managedProperty != null) result = true;

            return result;
        }

        /// <summary>
        /// Linear scan of all managed properties for an exact, case-sensitive name match, returning
        /// the first match or null. Both the import existence check and deletion depend on it.
        /// </summary>
        private ManagedProperty GetMangedProperty(string pManagedProperty) {
            ManagedProperty retorno = null;

            foreach (ManagedProperty itemManaged in mSchemaSearch.AllManagedProperties) {
                if (itemManaged.Name.Equals(pManagedProperty)) {
                    retorno = itemManaged;
                    break;
                }
            }

            return retorno;
        }

        /// <summary>
        /// Maps the Type text to ManagedDataType by exact, case-sensitive comparison. "Text" gives
        /// ManagedDataType.Text, while "text" falls to the else branch, which sets the flag and
        /// logs before throwing. These strings match the enum names that export writes through
        /// ToString, so exported documents import back.
        /// </summary>
        private ManagedDataType GetTypeManagedProperty(string pNameType) {
            ManagedDataType managedDataType;

            if (pNameType.Equals("Binary")) {
                managedDataType = ManagedDataType.Binary;
            } else if (pNameType.Equals("DateTime")) {
                managedDataType = ManagedDataType.DateTime;
            } else if (pNameType.Equals("Decimal")) {
                managedDataType = ManagedDataType.Decimal;
            } else if (pNameType.Equals("Text")) {
                managedDataType = ManagedDataType.Text;
            } else if (pNameType.Equals("Integer")) {
                managedDataType = ManagedDataType.Integer;
            } else if (pNameType.Equals("Unsupported")) {
                managedDataType = ManagedDataType.Unsupported;
            } else if (pNameType.Equals("YesNo")) {
                managedDataType = ManagedDataType.YesNo;
            } else {
                mHasError = true;
                LogErrorInXml(false,false,true, "Type Not Exist","The type loaded for the Property not exist");
                throw new Exception("The value for the attribute Type is not supported");
            }

            return managedDataType;
        }

        /// <summary>
        /// Only an exact, case-sensitive name match among the query results counts. With no match
        /// the result is null, which GetAllMappingsProperties logs as a missing mapping.
        /// </summary>
        private CrawledProperty GetMappingCrawledByName(string pNameCrawledProperty) {
            CrawledProperty result = null;
            List<CrawledProperty> lsResult = (List<CrawledProperty>) mSchemaSearch.QueryCrawledProperties(pNameCrawledProperty, 1000, Guid.NewGuid(),string.Empty, true);

            if (lsResult.Count > 0) {
                foreach (CrawledProperty item in lsResult) {
                    if (item.Name.Equals(pNameCrawledProperty)) {
                        result = item;
                        break;
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Builds the mapping collection for a new property from the Mapping element texts, tying
        /// each mapping to pPid. It always returns a new collection, which is empty when the list
        /// is empty or no names resolve. For example, names A and B where only A exists give one
        /// Mapping plus a CrawledProperty error entry for B.
        /// </summary>
        private MappingCollection GetAllMappingsProperties(XmlNodeList pNodeMappings, int pPid) {
            //Manage selected all mappings
            MappingCollection retCollection = new MappingCollection();

            Mapping mpResult = null;

            foreach (XmlNode itemMapping in pNodeMappings) {
                CrawledProperty resultMapping = GetMappingCrawledByName(itemMapping.InnerText);
                if (resultMapping != null) {
                    mpResult = new Mapping(resultMapping.Propset, resultMapping.Name, resultMapping.VariantType, pPid);
                    retCollection.Add(mpResult);
                } else {
                    mHasError = true;
                    LogErrorInXml(false, true, false, itemMapping.InnerText, "The mappings not exist in this SSP");
                }
            }

            return retCollection;
        }

        /// <summary>
        /// Appends a PropertiesMappings child to the given node and adds one Mapping element per
        /// mapping, reading category, property set and variant type from the crawled property. The
        /// same node is returned, changed in place. Import reads only each Mapping's element text,
        /// so these attributes are not read back.
        /// </summary>
        private XmlNode CreateNodeMappingsFromManagedPorperty(MappingCollection pColMappings, XmlNode pNodeManagedProperty) {
            XmlNode nodeManagedProperty = pNodeManagedProperty;
            XmlElement nodeElement = null;
            XmlElement nodeElementManagedProperty = null;

            nodeElementManagedProperty = mDocManagedProperty.CreateElement("PropertiesMappings");
            nodeManagedProperty.AppendChild(nodeElementManagedProperty);

            foreach (Mapping itemMapping in pColMappings) {
                CrawledProperty cp = mSchemaSearch.GetCrawledProperty(itemMapping.CrawledPropset, itemMapping.CrawledPropertyName, itemMapping.CrawledPropertyVariantType);
                nodeElement = mDocManagedProperty.CreateElement("Mapping");
                nodeElement.SetAttribute("Category", cp.CategoryName.ToString());
                nodeElement.SetAttribute("PropertySetId", cp.Propset.ToString());
                nodeElement.SetAttribute("VariantType", cp.VariantType.ToString());
                nodeElement.SetAttribute("DataType", cp.VariantType.ToString());
                nodeElement.SetAttribute("MultiValued", "");
                nodeElement.InnerText = cp.Name;

                nodeElementManagedProperty.AppendChild(nodeElement);
            }


            return nodeManagedProperty;
        }

        /// <summary>
        /// Writes the attributes as strings. ManagedType.ToString gives the enum name, such as
        /// "Text", and EnabledForScoping gives "True" or "False", both of which the import path
        /// parses back.
        /// </summary>
        private XmlNode CreateNodeXMlFromManagedProperty(ManagedProperty pProperty) {
            XmlElement nodeElement = null;

            nodeElement = mDocManagedProperty.CreateElement("MetadataProperty");
            nodeElement.SetAttribute("PropertyName", pProperty.Name);
            nodeElement.SetAttribute("Type", pProperty.ManagedType.ToString());
            // MayBeDeleted is the opposite of DeleteDisallowed. Import does not read this attribute
            // back.
            nodeElement.SetAttribute("MayBeDeleted", (!pProperty.DeleteDisallowed).ToString());
            nodeElement.SetAttribute("UseInScope", pProperty.EnabledForScoping.ToString());
            return nodeElement;
        }

        private void ExportManagedPropertiesToXml() {
            //Document root node
            XmlNode nodeRoot = mDocManagedProperty.SelectSingleNode("ManagedProperties");
            // Emptied first, so exporting again does not repeat the properties.
            nodeRoot.RemoveAll();

            // An exception stops the loop, and the properties appended so far remain in the
            // document. It is logged with the message as the Error attribute and the stack trace
            // as text, and it sets mHasError so that ExportManagedProperties raises the error
            // event.
            try {
                foreach (ManagedProperty itemProperty in mSchemaSearch.AllManagedProperties) {
                    //Create node XmlManagedProperty
                    XmlNode nodeManagedProperty = CreateNodeXMlFromManagedProperty(itemProperty);
                    //Create Mapings
                    nodeManagedProperty = CreateNodeMappingsFromManagedPorperty(itemProperty.GetMappings(), nodeManagedProperty);

                    //Append new node managed
                    nodeRoot.AppendChild(nodeManagedProperty);
                }
            } catch(Exception ex) {
                mHasError = true;
                LogErrorInXml(false,false,true, ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Appends one Error element with all three attributes, each empty by default. The first
        /// true flag, checked in the order ManagedProperty, CrawledProperty, Error, receives pName,
        /// and with no flag true pName is dropped. The message goes into a CDATA section, so
        /// characters such as &lt; and &amp; stay as text.
        /// </summary>
        private void LogErrorInXml(bool pManagedProperty, bool pCrawledProperyt, bool pOther, string pName, string pErrorMsg) {
            // The error document is built last in the constructor, so earlier calls, as in the
            // empty-name branch, return here without recording.
            if (mDocErrors == null) return;

            XmlElement nodeElement = mDocErrors.CreateElement("Error");
            nodeElement.SetAttribute("ManagedProperty", string.Empty);
            nodeElement.SetAttribute("CrawledProperty", string.Empty);
            nodeElement.SetAttribute("Error", string.Empty);

            if (pManagedProperty) nodeElement.SetAttribute("ManagedProperty", pName);
            else if (pCrawledProperyt) nodeElement.SetAttribute("CrawledProperty", pName);
            else if (pOther) nodeElement.SetAttribute("Error",pName);

            nodeElement.InnerXml = "<![CDATA[" + pErrorMsg + "]]>";
            mDocErrors.SelectSingleNode("ManagedPropertiesErrors").AppendChild(nodeElement);
        }

        #endregion    

        #region Public methods

        #region Importation

        /// <summary>
        /// This method will start the importation from xml using the default schema.
        /// </summary>
        /// <param name="pXmlToIMport">Xml docuemnt to import</param>
        public void RunImportation(XmlDocument pXmlToIMport) {
            // Matches MetadataProperty elements under a ManagedProperties element at any depth. An
            // empty result still raises an event, OK or error depending on mHasError.
            XmlNodeList lstXmlNodesMetadataProp = pXmlToIMport.SelectNodes("//ManagedProperties/MetadataProperty");
            ManagedProperty mtProperty = null;

            string errorProperty = string.Empty;
            try {
                foreach (XmlNode item in lstXmlNodesMetadataProp) {
                    //Test if exist managed property
                    if (!ExisteManagedProperty(item)) {
                        // Stored before creation so the catch block can name the property that
                        // failed. If the existence check itself throws, this still holds the
                        // previous name or is empty.
                        errorProperty = item.Attributes["PropertyName"].Value;
                        mtProperty = CreateManagedPropertyFromXmlNode(item);
                        // Each property is persisted here one at a time, so properties updated
                        // before a later failure stay in the SSP.
                        mtProperty.Update();
                    } else {
                        // An existing name does not stop the import; it is logged under
                        // ManagedProperty and the loop moves on.
                        mHasError = true;
                        LogErrorInXml(true, false, false, item.Attributes["PropertyName"].Value, "The property exists in the SSP");
                    }
                }

                if (!mHasError) {
                    //Raise ok event
                    ImportExportCopyOkEvent?.Invoke(this, new ImportExportCopyOkEvenArgs(mDocManagedProperty));
                } else {
                    ImportExportCopyErrorEvent?.Invoke(this, new ImportExportCopyErrorEvenArgs(true, mDocErrors, mDocManagedProperty));
                }



            } catch (Exception e) {
                // A thrown step ends the import here. The error is logged and rethrown, and no
                // event is raised.
                LogErrorInXml(false, false,true,errorProperty, e.Message);
                throw e;
            }
        }
        #region Deletion
        /// <summary>
        /// This method will start the importation from xml but doing the delete managed properties process
        /// </summary>
        /// <param name="pXmlToDelete"></param>
        public void DeleteAllManagedProperty(XmlDocument pXmlToDelete) {
            // Names not found in the SSP are skipped with no error entry, and mappings are removed
            // before the property is deleted. Unlike import, failures are not rethrown and do not
            // set mHasError; they are logged and reported through the error event, and properties
            // deleted before the failure stay deleted.
            XmlNodeList lstXmlNodesMetadataProp = pXmlToDelete.SelectNodes("//ManagedProperties/MetadataProperty");
            ManagedProperty mtProperty = null;

            try {
                foreach (XmlNode item in lstXmlNodesMetadataProp) {                    
                    //Test if exist managed property
                    mtProperty = GetMangedProperty(item.Attributes["PropertyName"].Value);
                    if (mtProperty != null) {

                        //Clean the mappings
                        mtProperty.DeleteAllMappings();

                        //Now, we are ready to delete the property
                        mtProperty.Delete();
                    }
                }

                // Success carries a new, empty XmlDocument rather than the export document.
                ImportExportCopyOkEvent?.Invoke(this, new ImportExportCopyOkEvenArgs(new XmlDocument()));

            } catch (Exception e) {

                LogErrorInXml(false, false,true,e.Message, e.StackTrace);
                ImportExportCopyErrorEvent?.Invoke(this, new ImportExportCopyErrorEvenArgs(true, mDocErrors, mDocManagedProperty));
            }
        }
        #endregion
        #endregion

        #region Export

        /// <summary>
        /// The method will start the process of export with the default schema
        /// </summary>
        public void ExportManagedProperties() {
            // Each call rebuilds the same document, so exporting twice gives the properties once.
            ExportManagedPropertiesToXml();
            // mHasError also reflects failures from earlier calls on this instance, not only from
            // this export.
            if (!mHasError) {
                ImportExportCopyOkEvent?.Invoke(this, new ImportExportCopyOkEvenArgs(mDocManagedProperty));
            } else {
                ImportExportCopyErrorEvent?.Invoke(this, new ImportExportCopyErrorEvenArgs(true, mDocErrors, mDocManagedProperty));
            }
        }
        #endregion

        #endregion



    }
}
