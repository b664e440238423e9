/*
 * Code-behind of a page for choosing which lists to configure. On first load it fills the type
 * combo and builds a tree of the current web and its subwebs, with each node valued
 * "siteGuid|webGuid". Selecting a node binds mLstViewDocList to the visible lists of the chosen
 * type in that web. Commands on that view add a list to a selection kept in ViewState, and
 * commands on mLstViewListsToConfigured remove it, with feedback sent as client script through the
 * update panel. A client callback named VerConf hands the stored selection to an Operation whose
 * XmlList goes back to the browser.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Talnevan.Configuration.DocLib.SP;
using Talnevan.Configuration.DocLib.SP.Dom;
using System.Web.UI.WebControls;
using Talnevan.Configuration.DocLib.SP.Operations;
using System.Web.UI;
using System.Web;

namespace Talnevan.Configuration.DocLib.SP.Layouts.Talnevan.Configuration.DocLib.SP
{
    public class TalnevanConfigDocLib : LayoutsPageBase, ICallbackEventHandler
    {
        /// <summary>
        /// Constante que almacena la ruta al icono de una web.
        /// </summary>
        const string mIconWeb = "/_layouts/images/stsicon.gif";
        protected EncodedLiteral Encodedliteral1;
        protected EncodedLiteral Encodedliteral2;
        protected EncodedLiteral Encodedliteral3;
        protected UpdatePanel mUpPanel;
        protected UserControl onetidMngFieldTB;
        protected System.Web.UI.HtmlControls.HtmlGenericControl Span1;
        protected System.Web.UI.WebControls.Label lblCmbLst;
        protected System.Web.UI.WebControls.Label mLblTitleDocList;
        protected System.Web.UI.WebControls.Label mLblLsitToConfigure;
        protected ListView mLstViewListsToConfigured;
        protected DropDownList mCmbLst = null;
        /// <summary>
        /// Representa el objeto que se muestra en el espacio en el sitio para mostrar las diferentes webs
        /// </summary>
        protected SPTreeView mTrvWebs = null;
        /// <summary>
        /// Representa el elemento inicial del arbol de webs
        /// </summary>
        private TreeNode mRootTreeNode = null;
        protected ListView mLstViewDocList = null;
        /// <summary>
        /// Filled only by LoadListDoc within the current request; it is null otherwise.
        /// </summary>
        private List<ItemSelected> mDocLst = null;
        private List<ItemSelected> mDocLstToConfigured = null;
        /// <summary>
        /// Operación que se va a realizar en caso de ejecutarse correctamente,tanto en el client como en el servidor
        /// </summary>
        private Operation mOpreationToExec = null;
        private ClientScriptManager mCm = null;
        /// <summary>
        /// Set by RaiseCallbackEvent when nothing is selected, and read by GetCallbackResult in the
        /// same request.
        /// </summary>
        private Boolean mError = false;
        /// <summary>
        /// Representa el tipo de lista: Biblioteca de ddocuemntos o lista
        /// </summary>
        private SPBaseType mListType = SPBaseType.DocumentLibrary;
        protected override void OnPreRender(EventArgs e)
        {
            // Runs on every request, postbacks included, so the ribbon tab is activated each time
            // the page renders.
            LoadAndActivateRibbonContextualTab();
            base.OnPreRender(e);
        }
        #region Eventos
        /// <summary>
        /// Manejador del evento Page_Load
        /// </summary>
        protected void Page_Load(Object sender, EventArgs e)
        {
            mCm = Page.ClientScript;
            // The browser function SendToTheServer(arg, context) starts the callback. GetResult
            // receives the string from GetCallbackResult, and GetResultError receives a server
            // error.
            String lCbReference = mCm.GetCallbackEventReference(this, "arg", "GetResult", "context", "GetResultError", false);
            String lCbScript = "function SendToTheServer(arg, context) {" + lCbReference + "; }";
            mCm.RegisterClientScriptBlock(this.GetType(), "SendToTheServer", lCbScript, true);
            // The combo and the tree are built only on the first request; after that the tree is
            // rebuilt only when the type changes.
            if (!IsPostBack)
            {
                LoadmCmbLstOptions();
                CrateTreeWebs();
            }
        }
        private void LoadAndActivateRibbonContextualTab()
        {
            SPRibbon lSPRibbon = SPRibbon.GetCurrent(this.Page);
            // Without a ribbon on the page, nothing is registered or activated.
            if (lSPRibbon != null)
            {
                //se registra el script con el propósito de tener acceso a SP.Ribbon y poder acceder a la API del cliente.
                ScriptLink.RegisterScriptAfterUI(this.Page, "SP.Ribbon.js", false, true);
                Control lContetualGroup = lSPRibbon.FindControl("Talnevan.Blog.Conf.Doc.List.Commands");
                //Se activan las tablas y elementos del contextualtab. 
                lSPRibbon.MakeTabAvailable("Talnevan.Blog.Conf.Doc.List.Tab");
                lSPRibbon.MakeContextualGroupInitiallyVisible("Talnevan.Blog.Conf.Doc.List.Commands.Groups", String.Empty);
                //se le da foco a la contextual tab
                lSPRibbon.SetInitialTabId("Talnevan.Blog.Conf.Doc.List.Tab", String.Empty);
                lSPRibbon.CommandUIVisible = true;
            }
        }
        private void LoadmCmbLstOptions()
        {
            mCmbLst.Items.Clear();
            // The item values must be the strings GetTypeList recognizes; only the display text
            // comes from the resource file.
            mCmbLst.Items.Add(new ListItem(ConfigUtility.GetStrLocalizedString("ConfPage_CmbLstOption1"), "DocumentLibrary"));
            mCmbLst.Items.Add(new ListItem(ConfigUtility.GetStrLocalizedString("ConfPage_CmbLstOption2"), "GenericList"));
        }
        /// <summary>
        /// Método que controla el evento cuando se selecciona un item del control TreeView, para poder obtener las Bibliotecas de documentos.
        /// </summary>
        protected void mTreeViewSite_SelectedNodeChanged(object sender, EventArgs e)
        {
            // mListType is not kept between requests, so it is read from the combo before
            // LoadListDoc filters by it.
            mListType = ConfigUtility.GetTypeList(mCmbLst.SelectedValue);
            mTrvWebs.SelectedNode.Selected = true;
            LoadListDoc();
            mLstViewDocList.DataSource = mDocLst;
            mLstViewDocList.DataBind();
        }
        private void LoadListDoc()
        {
            mDocLst = new List<ItemSelected>();
            ItemSelected lDocLibraryItem = null;
            using (SPWeb lWeb = GetWebByGuid(mTrvWebs.SelectedValue))
            using (SPSite lSite = lWeb.Site)
            {
                foreach (SPList lList in lWeb.Lists)
                {
                    // Hidden lists, and lists of any other base type, are left out of the view.
                    if (!lList.Hidden)
                    {
                        if (lList.BaseType.Equals(mListType))
                        {
                            lDocLibraryItem = new ItemSelected();
                            lDocLibraryItem.TypeList = mListType;
                            // GUIDs are stored as strings so the entry can be serialized, and
                            // ItemSelected equality compares only the site, web and list GUIDs.
                            lDocLibraryItem.GuidSite = lList.ParentWeb.Site.ID.ToString();
                            lDocLibraryItem.TitleWeb = lList.ParentWeb.Title;
                            lDocLibraryItem.GuidWeb = lList.ParentWeb.ID.ToString();
                            lDocLibraryItem.GuidList = lList.ID.ToString();
                            lDocLibraryItem.TitleList = lList.Title;
                            mDocLst.Add(lDocLibraryItem);
                        }
                    }
                }
            }
        }
        protected void mCmbLst_SelectedIndexChanged(object sender, EventArgs e)
        {
            
            mListType = ConfigUtility.GetTypeList(mCmbLst.SelectedValue);
            // Storing null clears the selection, because the getter turns it into an empty list.
            // Both views are then unbound and the tree is rebuilt, so nothing of the old type
            // remains.
            ConfigUtility.SaveListItemToConfigure(null, ViewState);
            mLstViewDocList.DataSource = null;
            mLstViewDocList.DataBind();
            mLstViewListsToConfigured.DataSource = null;
            mLstViewListsToConfigured.DataBind();
            mTrvWebs.Nodes.Clear();
            CrateTreeWebs();
        }
        public string GetCallbackResult()
        {
            String lCallbackResult = string.Empty;
            // RaiseCallbackEvent runs first in the same callback request and sets mOpreationToExec
            // and mError. An operation other than VerConf returns an empty string, and a VerConf
            // with nothing selected returns "Error".
            if (!mError)
            {
                switch (mOpreationToExec.NameOperation)
                {
                    case "VerConf":
                        lCallbackResult = mOpreationToExec.XmlList;
                        break;
                }
            }
            else
            {
                lCallbackResult = "Error";
            }
            return lCallbackResult;
        }
        public void RaiseCallbackEvent(String eventArgument)
        {
            try
            {
                mOpreationToExec = ConfigUtility.GetOperationFromArgument(eventArgument);
                List<ItemSelected> lListItemSelected;
                switch (mOpreationToExec.NameOperation)
                {
                    case "VerConf":
                        // The selection comes from the page's ViewState posted with the callback.
                        lListItemSelected = ConfigUtility.GetListItemToConfigued(ViewState);
                        if (lListItemSelected != null && lListItemSelected.Count > 0)
                        {
                            mOpreationToExec.SaveList(lListItemSelected);
                        }
                        else
                        {
                            mError = true;
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Método controla evento dentro del control ListView que muestra la lista de todas las Bibliotecas de documentos.
        /// </summary>
        protected void mLstViewDocList_ItemCommand(object sender, ListViewCommandEventArgs e)
        {
            //obtenemos id lista que hemos seleccionado
            String lListId = e.CommandArgument.ToString();
            //obtenemos los datos de la lista:
            ItemSelected lItemSelected = GetListSelectedToLoad((ListView)sender, (ListViewDataItem)e.Item);
            // Contains uses ItemSelected.Equals, so a list clicked twice is refused even though
            // its entry is rebuilt from SharePoint each time.
            if (!ExistItemInListToConfigure(lItemSelected))
            {
                List<ItemSelected> lListIntemsCofigured = ConfigUtility.GetListItemToConfigued(ViewState);
                lListIntemsCofigured.Add(lItemSelected);
                // Both steps are needed: rebinding shows the change now, and saving to ViewState
                // carries it to later postbacks and to the callback.
                mLstViewListsToConfigured.DataSource = lListIntemsCofigured;
                mLstViewListsToConfigured.DataBind();
                ConfigUtility.SaveListItemToConfigure(lListIntemsCofigured, ViewState);
                NotificationMessage("Item " + lItemSelected.TitleList + " was added correctly!!");
            }   
            else
            {
                ErrorMessage("The selected item '"+lItemSelected.TitleList+"' exists in the list to be configured.");
            }               
        }
        private void ErrorMessage(String pMessage)
        {
            // Registered on the update panel so the script runs after a partial postback. The
            // message is encoded as an ECMAScript string literal so a quote in a list title cannot
            // end the string, and the fixed key allows one such message per response.
            ScriptManager.RegisterClientScriptBlock(mUpPanel, this.GetType(),
                    "ErrorMessage", "AddErrorStatusLog('"+SPHttpUtility.EcmaScriptStringLiteralEncode(pMessage)+"');", true);
        }
        private void NotificationMessage(String pMessage)
        {
            ScriptManager.RegisterClientScriptBlock(mUpPanel, this.GetType(),
                   "NotificationMessage", "AddNotificationStatusLog('"+SPHttpUtility.EcmaScriptStringLiteralEncode(pMessage)+"');", true);
        }
        private Boolean ExistItemInListToConfigure(ItemSelected pItemSelected)
        {
            Boolean lExist = false;
            //obtenemos los items a configurar del viewstat
            List<ItemSelected> lLisItemsToConfigure = ConfigUtility.GetListItemToConfigued(ViewState);
            lExist = lLisItemsToConfigure.Contains(pItemSelected);
            return lExist;
        }
        /// <summary>
        /// Método que controla el evento del clic del boton Borrar de la lista a configurar
        /// </summary>
        protected void mLstListstoconfigured_ItemCommand(object sender, ListViewCommandEventArgs e)
        {
            ItemSelected lItemSelected = GetListSelectedToLoad((ListView)sender, (ListViewDataItem)e.Item);
            List<ItemSelected> lLisItemsToConfigure = ConfigUtility.GetListItemToConfigued(ViewState);
            // Remove also matches on the three GUIDs, so it finds the stored entry even though
            // this one is freshly built.
            if (lLisItemsToConfigure.Remove(lItemSelected))
            {
                mLstViewListsToConfigured.DataSource = lLisItemsToConfigure;
                mLstViewListsToConfigured.DataBind();
                ConfigUtility.SaveListItemToConfigure(lLisItemsToConfigure, ViewState);
                NotificationMessage("Item " + lItemSelected.TitleList + " was deleted correctly!!");
            }
            else
            {
                ErrorMessage("The item has not been deleted to the list, an error ocurred, try again.");
            }
        }
        private ItemSelected GetListSelectedToLoad(ListView pListView, ListViewDataItem pItemSelected)
        {
            // The row's data keys are read by DataItemIndex, so both list views must expose
            // GuidSite, GuidWeb and GuidList as data keys.
            String lSiteId = pListView.DataKeys[pItemSelected.DataItemIndex]["GuidSite"].ToString();
            String lWebId = pListView.DataKeys[pItemSelected.DataItemIndex]["GuidWeb"].ToString();
            String lListId = pListView.DataKeys[pItemSelected.DataItemIndex]["GuidList"].ToString();
            return GetListSelectedToLoad(lSiteId, lWebId, lListId);
        }

        private ItemSelected GetListSelectedToLoad(String pIdSite, String pIdWeb, String pIdList)
        {
            ItemSelected lItemSelected = null;
            // Reopens the list by its GUIDs to get current titles. TypeList is left at its
            // default, which equality ignores.
            using (SPSite lSPSite = new SPSite(new Guid(pIdSite)))
            {
                SPWeb lSPWeb = lSPSite.AllWebs[new Guid(pIdWeb)];
                SPList lLib = lSPWeb.Lists[new Guid(pIdList)];
                lItemSelected = new ItemSelected();
                lItemSelected.GuidSite = lLib.ParentWeb.Site.ID.ToString();
                lItemSelected.TitleWeb = lLib.ParentWeb.Title;
                lItemSelected.GuidWeb = lLib.ParentWeb.ID.ToString();
                lItemSelected.GuidList = lLib.ID.ToString();
                lItemSelected.TitleList = lLib.Title;
                lSPWeb.Dispose();
            }
            return lItemSelected;

        }
        #endregion
        private ItemSelected GetItemSelectedByIdList(String pValue)
        {
            ItemSelected lItemSeleccionado = null;
            // Returns the last entry whose GuidList matches, or null; mDocLst must have been
            // filled by LoadListDoc in this request.
            foreach (ItemSelected lItem in this.mDocLst)
            {
                if (lItem.GuidList.Equals(pValue))
                    lItemSeleccionado = lItem;
            }
            return lItemSeleccionado;
        }
        private void CrateTreeWebs()
        {
            // The root is the context web and is not disposed here. Its direct children come from
            // Webs, and deeper levels come from GetSubwebsForCurrentUser.
            mRootTreeNode = CreateTreeNode(SPContext.Current.Web);
            foreach (SPWeb lWeb in SPContext.Current.Web.Webs)
            {
                TreeNode lTreenode = this.CreateTreeNode(lWeb);
                mRootTreeNode.ChildNodes.Add(lTreenode);
                LoadWebsDocLib(lWeb, lTreenode);
                // Each child web is disposed only after LoadWebsDocLib has walked its subwebs.
                lWeb.Dispose();
            }
            mTrvWebs.Nodes.Add(mRootTreeNode);
        }
        private void LoadWebsDocLib(SPWeb Web, TreeNode pTreeElement)
        {
            // Recurses depth first, one level per call, and disposes each subweb once its own
            // subtree is built.
            foreach (SPWeb Subweb in Web.GetSubwebsForCurrentUser())
            {
                TreeNode lSubNode = CreateTreeNode(Subweb);
                pTreeElement.ChildNodes.Add(lSubNode);
                this.LoadWebsDocLib(Subweb, lSubNode);
                Subweb.Dispose();
            }
        }
        private TreeNode CreateTreeNode(SPWeb lWeb)
        {
            //Create Tree Node
            TreeNode lTreeNode = new TreeNode();
            lTreeNode.Text = lWeb.Title;
            lTreeNode.Value = lWeb.Site.ID.ToString();
            // The value becomes "siteGuid|webGuid", the form GetWebByGuid splits back into its two
            // GUIDs.
            lTreeNode.Value = lTreeNode.Value + "|" + lWeb.ID.ToString();
            lTreeNode.ToolTip = lWeb.Url;
            lTreeNode.ImageUrl = mIconWeb;
            return lTreeNode;
        }
        #region Métodos auxiliares
        private SPWeb GetWebByGuid(String pValue)
        {
            // The site stays open for the returned web; the caller disposes the web and its Site.
            SPSite lSite = new SPSite(new Guid(GetValuesSelectedNodeTreeView(pValue)[0]));
            // For a value "S|W", index 0 gives S, which opens the SPSite, and index 1 gives W,
            // which selects the web.
            return lSite.AllWebs[new Guid(GetValuesSelectedNodeTreeView(pValue)[1])];
        }
        private String[] GetValuesSelectedNodeTreeView(String pValue)
        {
            // A value without '|' yields a single element, and reading index 1 then throws
            // IndexOutOfRangeException.
            return pValue.Split('|');
        }
        #endregion
    }
}
