#region "Using" declarations
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Xml.Xsl;
using Talnevan.Search.Managed.Metadata.Dom;
using Talnevan.Search.Managed.Metadata.Dom.Events;
using System.Xml.Schema;
using System.Data.SqlClient;
using Microsoft.SharePoint.Utilities;
#endregion
namespace Talnevan.Search.Managed.Metadata.AdminPage
{
    /// <summary>
    /// User control for the import tab. The hosting page must set DomManagedProperties before
    /// Page_Load runs, because Page_Load subscribes to its events without a null check.
    /// </summary>
    public class UCImportManagedPorperties : System.Web.UI.UserControl
    {
        #region "Controls"
        protected FileUpload mUploadXml;
        protected Button mBtnImport;
        protected HtmlGenericControl mError;
        #endregion
        #region "Atributos"
        DomMetadataProperty mDomProp = null;
        XmlDocument lDocProperties = null;
        XmlDocument mPropWithErros = null;
        bool mHasError = false;
        String mPathXsltError = String.Empty;
        #endregion
        #region "Property"
        public DomMetadataProperty DomManagedProperties { set { mDomProp = value; } }

        public String PathXsltError { set { mPathXsltError = value; } }
        public XmlDocument PropWithErros { get { return mPropWithErros; } }
        public bool HasError { get { return mHasError; } }
        #endregion
        #region "Events"
        protected void Page_Load(object sender, EventArgs e)
        {
            // Handlers are attached on every request because the control is rebuilt on each
            // postback; the result of RunImportation is reported only through these events or an
            // exception.
            mDomProp.mImpExpCopyErrorEvent += new ImportExportCopyErrorEventHandler(l_mImpExpCopyErrorEvent);
            mDomProp.mImpExpCopyOkEvent += new ImportExportCopyOkEventHandler(l_mImpExpCopyOkEvent);
        }

        #endregion
        #region "Methods"

        /// <summary>
        /// Shows a message in mError when no file, a non-XML content type or a file that is not
        /// well-formed XML is posted. Otherwise it imports the file and leaves the outcome in
        /// HasError and PropWithErros for the page to render.
        /// </summary>
        public void ImportXml()
        {

            //*if loaded file
            if (this.mUploadXml.HasFile)
            {
                //*type?
                if (this.mUploadXml.PostedFile.ContentType == "text/xml")
                {
                    ///Open reader on file
                    XmlReader lReader = XmlReader.Create(this.mUploadXml.FileContent);
                    //Create document
                    XmlDocument lXmlDoc = new XmlDocument();
                    try
                    {
                        // Loading document
                        lXmlDoc.Load(lReader);
                    }
                    catch (XmlException lex)
                    {
                        // A file that is not well-formed XML is refused with the parser's message.
                        Literal lLiter = new Literal();
                        lLiter.Text = HttpUtility.HtmlEncode(lex.Message);
                        mError.Controls.Clear();
                        mError.Controls.Add(lLiter);
                        return;
                    }
                    finally
                    {
                        // The document holds the whole file once loaded, so the reader is closed.
                        lReader.Close();
                    }
                    /// if this file is a valid xml, try it, else error
                    try
                    {
                        // A failure can surface either as the error event or as an exception. Both
                        // paths set HasError so the page shows the error document.
                        mDomProp.RunImportation(lXmlDoc);
                    }
                    catch (System.Exception lex)
                    {
                        // The error document comes from the DOM object, not from the exception, so
                        // the exception's message is not shown to the user.
                        mPropWithErros = mDomProp.XmlDocWithWErrors;
                        mHasError = true;
                    }
                }
                else
                {
                    Literal lLiter = new Literal();
                    lLiter.Text = "You must load a XML file";
                    mError.Controls.Clear();
                    mError.Controls.Add(lLiter);
                }
            }
            else
            {
                Literal lLiter = new Literal();
                lLiter.Text = "You must load a file";
                mError.Controls.Clear();
                mError.Controls.Add(lLiter);
            }
        }
        #endregion
        #region "Handlers"
        /// <summary>
        /// Success only writes a message. HasError stays false, so the page adds nothing more.
        /// </summary>
        void l_mImpExpCopyOkEvent(object sender, ImportExportCopyOkEvenArgs eArgsImpExpCopy)
        {

            Literal lLiter = new Literal();
            lLiter.Text = "The properties was imported to the Shared Services Providers";
            mError.Controls.Clear();
            mError.Controls.Add(lLiter);
        }

        /// <summary>
        /// Only records the failure; the page reads HasError and PropWithErros after ImportXml
        /// returns.
        /// </summary>
        void l_mImpExpCopyErrorEvent(object sender, ImportExportCopyErrorEvenArgs eArgsImpExpCopy)
        {
            mHasError = true;
            mPropWithErros = eArgsImpExpCopy.XmlWithErrors;
        }
        #endregion
    }
}
