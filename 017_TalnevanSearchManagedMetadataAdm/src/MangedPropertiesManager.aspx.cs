/*
 * Lets an administrator pick a shared services provider and either download chosen managed
 * properties as an XML file or import properties from an uploaded XML file. PreInit creates the
 * list and import user controls, and Init fills the provider drop-down. Load builds a
 * DomMetadataProperty for the provider held in ViewState, hands it to both controls and adds one
 * of them to its panel. ViewState["PanelExport"] and mExport record which tab is shown, and the
 * single link button exports or imports according to that flag. Errors from either action are
 * rendered through an XSLT into the shown tab's panel, in place of its user control.
 */
#region "Using declarations"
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
using Talnevan.Search.Utility;
using System.Xml.Schema;
using System.Data.SqlClient;
using System.Collections.Generic;
using Microsoft.SharePoint.ApplicationPages;
using Microsoft.SharePoint.Utilities;
#endregion
namespace Talnevan.Search.Managed.Metadata.AdminPage
{
    public class MangaedPropertiesManager : Microsoft.SharePoint.ApplicationPages.ApplicationsManagementPage
    {
        #region "Controls"
        protected HtmlForm form1;
        protected HtmlControl divManProp;
        protected Menu mnuTabs;
        protected Literal ltrStyle;
        protected Panel pnlExport;
        protected Panel pnlImport;
        protected DropDownList ddlShared;
        protected LinkButton lkbExpImp;
        protected Xml mXmlProperties;
        #endregion
        #region "Atributos"
        /// <summary>
        /// Rebuilt on every request in LoadDomMetadataPropertyConfiguration, and rebuilt again if
        /// the provider drop-down changes. Both user controls receive the same instance.
        /// </summary>
        DomMetadataProperty mDomProp = null;
        /// <summary>
        /// Defaults to the first provider found in Init. A name saved in ViewState by the drop-down
        /// handler overrides it in Load.
        /// </summary>
        String mNameSharedService = String.Empty;
        /// <summary>
        /// True while the export tab is shown. On postback it is restored from ViewState in Load,
        /// and it decides what lkbExpImp_Click, LoadXMLCtoError and ddlShared_SelectedIndexChanged
        /// act on.
        /// </summary>
        bool mExport = true;
        String mPathXsdProperty = String.Empty;
        String mPathXsdError = String.Empty;
        String mPathXsltError = String.Empty;
        UCManagedPorpertiesList mList = null;
        UCImportManagedPorperties mImportProperties = null;
        #endregion
        #region "Events"

        /// <summary>
        /// The user controls are created in PreInit so they exist before Init and Load, where they
        /// are configured and added to the panels. Fixed ids keep their posted fields' names the
        /// same whichever tab a request adds first.
        /// </summary>
        protected void Page_PreInit(object sender, EventArgs e)
        {
            mList = (UCManagedPorpertiesList)this.Page.LoadControl("UCManagedPorpertiesList.ascx");
            mList.ID = "mList";
            mImportProperties = (UCImportManagedPorperties)this.Page.LoadControl("UCImportManagedPorperties.ascx");
            mImportProperties.ID = "mImportProperties";
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            // Runs on every request, rebuilding the drop-down items and setting the default
            // provider name that Load uses when ViewState holds none.
            LoadSharedServicesProviderDdl();
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                LoadDomMetadataPropertyConfiguration();
                // The controls must get their DOM and paths before LoadTab_Export or
                // LoadTab_Import adds them. A control added to the page during Load runs its own
                // Init and Load at once, and the list control subscribes to and calls into the DOM
                // there.
                mList.DomManagedProperties = mDomProp;
                mList.PathXsltError = mPathXsltError;
                mImportProperties.DomManagedProperties = mDomProp;
                mImportProperties.PathXsltError = mPathXsdError;

                if (!IsPostBack) //* Inital Load of loading
                {
                    // Style and the first tab are set up only on the first request. Later requests
                    // restore the tab from ViewState instead.
                    InitializeStyle();

                    //Hide every panel
                    HideTabs();

                    //Show the Tab
                    LoadTab_Export();    //Create the tab on Tab1
                }
                else
                {
                    // get the last loaded panel from ViewState
                    mExport = (bool)ViewState["PanelExport"];
                    // On postback, ViewState["PanelExport"] must already have been set by
                    // LoadTab_Export or LoadTab_Import. If it is missing, the cast throws.
                    if (mExport)
                        LoadTab_Export();    //Create the tab on Tab1
                    else
                        LoadTab_Import();
                }
            }
            catch (Exception)
            {
                // A failure while loading, such as a provider that no longer exists, is not hidden:
                // the user gets it as the page's error.
                throw;
            }
        }
        /// <summary>
        /// Export or Import the properties
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void lkbExpImp_Click(object sender, EventArgs e)
        {
            // On export, the list control has already run its export during its Load in this
            // request, so its grid data and error state are current when this handler reads them.
            XmlDocument lDocProperties = null;
            // Export
            if (mExport)
            { /// if not errors, download file
                if (!mList.HasError)
                {
                    lDocProperties = mList.DocPropertiesToExport;
                    /// Download xml properties
                    Response.Clear();
                    // The attachment header makes the browser save the XML as a file. Response.End
                    // stops the rest of the page from being written after it.
                    Response.AppendHeader("Content-Disposition", "attachment;filename=MangedPropertiesSelected.xml");
                    Response.ContentType = "application/text";
                    Response.Write(lDocProperties.OuterXml);
                    Response.End();
                }
                else /// if exit form error, print the messeage errors.
                {
                    // On failure, the list control's error document replaces the list in the
                    // export panel.
                    XmlDocument lDocWithErrrors = mList.PropWithErros;
                    LoadXMLCtoError(lDocWithErrrors);
                }
            }
            else
            { // Import
                mImportProperties.ImportXml();
                // Success needs no action here, because the import control shows its own
                // confirmation from the DOM's OK event.
                if (!mImportProperties.HasError)
                { }
                else
                {
                    XmlDocument lDocWithErrrors = mImportProperties.PropWithErros;
                    LoadXMLCtoError(lDocWithErrrors);
                }
            }
        }

        /// <summary>
        /// Load the XMl to show the errors of any action.
        /// </summary>
        /// <param name="pDocWithError"></param>
        void LoadXMLCtoError(XmlDocument pDocWithError)
        {
            // The error XML is shown through the stylesheet loaded from mPathXsltError.
            Xml lXmlCtoProperties = new Xml();
            lXmlCtoProperties.DocumentContent = pDocWithError.OuterXml;
            XslTransform lXslTrans = new XslTransform();
            lXslTrans.Load(mPathXsltError);
            lXmlCtoProperties.Transform = lXslTrans;


            // Clearing the shown panel removes its user control for this response, leaving only
            // the rendered errors.
            if (mExport)
            {
                pnlExport.Controls.Clear();
                pnlExport.Controls.Add(lXmlCtoProperties);
            }
            else
            {
                pnlImport.Controls.Clear();
                pnlImport.Controls.Add(lXmlCtoProperties);
            }

        }

        #endregion
        #region "Methods"

        void LoadDomMetadataPropertyConfiguration()
        {
            // The property schema, the error schema and the error stylesheet are files under the
            // SharePoint setup folder's TEMPLATE\ADMIN path.
            String path = SPUtility.GetGenericSetupPath(@"\TEMPLATE\ADMIN\Talnevan\ManagedPropertiesManager\");
            mPathXsdProperty = path + "MetadataPropertySchema.xsd";
            mPathXsdError = path + "ManagedPropertiesErrors.xsd";
            mPathXsltError = path + "ManagedPropertiesView.xslt";

            // Without a saved name, the provider chosen in Init is used. If Init found no
            // providers, the name stays empty.
            if (ViewState["NameSharedServicesProvider"] != null)
            {
                mNameSharedService = ViewState["NameSharedServicesProvider"].ToString();
            }

            mDomProp = new DomMetadataProperty(mNameSharedService, mPathXsdProperty, mPathXsdError);
        }

        protected void ddlShared_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Change events run after Load, so the page has already built a DOM for the old
            // provider and added the current tab. This rebuilds the DOM and passes it to the
            // control that is shown.
            mNameSharedService = ddlShared.SelectedItem.Text;
            ViewState["NameSharedServicesProvider"] = mNameSharedService;
            LoadDomMetadataPropertyConfiguration();
            if (mExport)
            {
                // This setter also subscribes the list to the new DOM's events and runs an export,
                // so the grid shows the new provider's properties in this response.
                mList.ChangeDomManageProperties = mDomProp;
            }
            else
            {
                mImportProperties.DomManagedProperties = mDomProp;
            }
        }

        private void LoadSharedServicesProviderDdl()
        {
            // Each provider name is used as both text and value of its item. An empty list leaves
            // the drop-down with no items.
            List<String> lLstProviders = Utilities.GetNameSSPFams();
            ddlShared.Items.Clear();
            if (lLstProviders.Count > 0)
            {
                foreach (String ssp in lLstProviders)
                {
                    ddlShared.Items.Add(new ListItem(ssp, ssp));
                }
                mNameSharedService = lLstProviders[0];
            }
            else
            {
                mNameSharedService = String.Empty;
            }
        }

        protected void mnuTabs_MenuItemClick(object sender, MenuEventArgs e)
        {
            // Load has already re-added the previously shown tab, so both panels are cleared
            // before the chosen one is added.
            HideTabs();

            // Now, we need to figure out which item has been clicked
            // using the Value property (set at design time) of the
            // actual clicked item.

            switch (e.Item.Value)
            {
                // Item values other than these two leave both panels hidden and empty.
                case "export":
                    LoadTab_Export();
                    break;
                case "import":
                    LoadTab_Import();
                    break;
            }
        }

        void HideTabs()
        {
            pnlExport.Controls.Clear();
            pnlExport.Visible = false;

            pnlImport.Controls.Clear();
            pnlImport.Visible = false;
        }

        void LoadTab_Export()
        {
            pnlExport.Visible = true;
            pnlExport.Controls.Add(mList);
            lkbExpImp.Text = "Export";
            mExport = true;
            // Saving the flag lets the next postback re-add the same control in Load, before its
            // posted data and events are processed.
            ViewState["PanelExport"] = mExport;
        }

        void LoadTab_Import()
        {
            pnlImport.Visible = true;
            pnlImport.Controls.Add(mImportProperties);
            lkbExpImp.Text = "Import";
            mExport = false;
            ViewState["PanelExport"] = mExport;
        }

        /// <summary>
        /// These colours are the three String.Format arguments of STYLE: {0} for borders, {1} for
        /// tab backgrounds and {2} for the selected tab.
        /// </summary>
        String BORDER_COLOR_DEFAULT = "#83B0EC";
        String TAB_COLOR_DEFAULT = "#EBF3FF";
        String SELECTED_TAB_COLOR_DEFAULT = "#ffffff";

        void InitializeStyle()
        {
            // Called only on the first request, from Load.
            ltrStyle.Text = String.Format(this.STYLE, BORDER_COLOR_DEFAULT, TAB_COLOR_DEFAULT, SELECTED_TAB_COLOR_DEFAULT);
        }

        #endregion
        #region "Constate"
        /// <summary>
        /// Doubled braces are literal CSS braces escaped for String.Format. The single-brace
        /// placeholders take the colours above.
        /// </summary>
        String STYLE = @"
            <style type=""text/css"">
            /* layout */
            .TabsMain{{
            width:400px;
            }}
            .TabMain{{
            width: 100%;
            }}
            .TabsMail{{
            width:530px;
            }}
            .TabTitles{{
            margin-left: 10px;
            margin-top: 10px;
            }}
            .TabTitle{{
            border-top: solid 1px {0};
            border-left: solid 1px {0};
            border-right: solid 1px {0};
            border-bottom-width: 0xp;
            background-color: {1};
            padding-left: 5px;
            padding-right: 5px;
            padding-top: 3px;
            padding-bottom: 3px;
            }}

            .TabTitleSelected{{
            border-left-color: {0};
            background-color: {2};
            position:relative;
            top: 1px;
            }}

            .Tab{{
            border-top: solid 1px {0};
            border-left: solid 1px {0};
            border-right: solid 1px {0};
            border-bottom: solid 1px {0};
            padding-top: 10px;
            padding-left: 10px;
            padding-right: 10px;
            }}
            </style>
            ";
        #endregion
    }
}
