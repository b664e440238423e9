/*
 * Shows the managed properties of the current provider in a paged SPGridView and returns the ones
 * the user selected as an XML document for export. The page sets DomManagedProperties before
 * adding the control. Init subscribes to the DOM's OK and error events, and Load runs
 * ExportManagedProperties. The OK event supplies the properties XML, which is read into a DataSet
 * and bound to the grid. The error event hides the grid and shows the error XML through an XSLT.
 * The selection travels in the hidden field propSelected, which Init writes back with the posted
 * value on each postback.
 */
#region "Using Declarations"

using System;
using System.Data;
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
using Talnevan.Search.Utility;
#endregion
namespace Talnevan.Search.Managed.Metadata.AdminPage
{
    public class UCManagedPorpertiesList : System.Web.UI.UserControl
    {
        #region "Controls"
        protected Xml mXmlCtoProperties;
        protected HtmlGenericControl lError;
        protected Literal propSelected;
        protected Microsoft.SharePoint.WebControls.SPGridView mSpGridProperties;
        #endregion
        #region "Atributos"

        private const string mPageName = "PropPage";
        DomMetadataProperty mDomProp = null;
        /// <summary>
        /// Holds the full properties XML from the last OK or error event of this request, and
        /// DocPropertiesToExport filters it.
        /// </summary>
        XmlDocument lDocProperties = null;
        XmlDocument mPropWithErros = null;
        bool mHasError = false;
        String mPathXsltError = String.Empty;
        #endregion
        #region "Property"
        public XmlDocument DocPropertiesToExport
        {
            get
            {
                // DataSource is set only by BindDataGrid in the OK handler during this request.
                DataSet lDt = (DataSet)mSpGridProperties.DataSource;
                // Utilities combines the first table of the bound DataSet, the full XML, the
                // posted propSelected value and the DOM's schema to build the export document.
                return Utilities.GetPropertiesSelectedByUser(lDt.Tables[0], lDocProperties, Request.Form["propSelected"], mDomProp.SchemaManagedProperties);
            }
        }

        public String PathXsltError { set { mPathXsltError = value; } }
        public XmlDocument PropWithErros { get { return mPropWithErros; } }
        public bool HasError { get { return mHasError; } }
        public DomMetadataProperty DomManagedProperties { set { mDomProp = value; } }
        public DomMetadataProperty ChangeDomManageProperties
        {
            set
            {
                mDomProp = value;
                // The new DOM is subscribed here because Init subscribed only the one built
                // earlier in the request.
                mDomProp.mImpExpCopyErrorEvent += new ImportExportCopyErrorEventHandler(l_mImpExpCopyErrorEvent);
                mDomProp.mImpExpCopyOkEvent += new ImportExportCopyOkEventHandler(l_mImpExpCopyOkEvent);
                mDomProp.ExportManagedProperties();
            }
        }

        public int PageIndexGrid
        {
            set
            {
                // DataBind reuses whatever DataSource is already set in this request.
                mSpGridProperties.PageIndex = value;
                mSpGridProperties.DataBind();
            }
        }

        #endregion
        #region "Events"

        protected void Page_Init(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                //*create the input hidden.
                propSelected.Text = "<input id='propSelected' name='propSelected' value='' type='hidden' />";
            }
            else
            {
                //*create the input hidden with the properties selected.
                propSelected.Text = "<input id='propSelected' name='propSelected'  value='" + HttpUtility.HtmlAttributeEncode(Request.Form["propSelected"]) + "' type='hidden' />";
            }

            // Subscribing in Init attaches the handlers before Load triggers the export that
            // raises these events.
            mDomProp.mImpExpCopyErrorEvent += new ImportExportCopyErrorEventHandler(l_mImpExpCopyErrorEvent);
            mDomProp.mImpExpCopyOkEvent += new ImportExportCopyOkEventHandler(l_mImpExpCopyOkEvent);
            mSpGridProperties.PageIndexChanging += new GridViewPageEventHandler(mSpGridPropertiesPageIndexChanging);
            // With no pager template, the grid draws its default pager.
            mSpGridProperties.PagerTemplate = null;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            RunExportManagedPropertis();
        }

        #endregion
        #region "Methods"
        //*Start the process of export properties.
        public void RunExportManagedPropertis()
        {
            mDomProp.ExportManagedProperties();
        }
        void BindDataGrid()
        {
            DataSet lDt = new DataSet();
            // ReadXml infers tables from the XML's structure, and the grid and
            // DocPropertiesToExport use the first of them.
            lDt.ReadXml(new XmlNodeReader(lDocProperties));
            mSpGridProperties.DataSource = lDt;
            mSpGridProperties.DataBind();
        }

        #endregion
        #region "Handlers"
        void l_mImpExpCopyOkEvent(object sender, ImportExportCopyOkEvenArgs eArgsImpExpCopy)
        {
            lDocProperties = eArgsImpExpCopy.XmlManagedProperties;
            BindDataGrid();
        }

        void l_mImpExpCopyErrorEvent(object sender, ImportExportCopyErrorEvenArgs eArgsImpExpCopy)
        {
            mHasError = true;
            lDocProperties = eArgsImpExpCopy.XmlManagedProperties;
            mPropWithErros = eArgsImpExpCopy.XmlWithErrors;
            // On error, the grid is hidden and the rendered errors are placed in lError instead.
            mSpGridProperties.Visible = false;
            mXmlCtoProperties = new Xml();
            mXmlCtoProperties.DocumentContent = mPropWithErros.OuterXml;
            XslTransform lXslTrans = new XslTransform();
            lXslTrans.Load(mPathXsltError);
            mXmlCtoProperties.Transform = lXslTrans;
            lError.Controls.Clear();
            lError.Controls.Add(mXmlCtoProperties);
        }

        protected void mSpGridPropertiesPageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The page change event runs after Load, where the export has already rebound the
            // grid, so DataBind reuses that data at the new index.
            mSpGridProperties.PageIndex = e.NewPageIndex;
            mSpGridProperties.DataBind();
        }
        #endregion
    }
}
