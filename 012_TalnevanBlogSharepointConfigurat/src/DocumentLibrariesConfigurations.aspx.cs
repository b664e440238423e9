/*
 * Backs a settings page where a user picks webs from a tree, moves their visible document
 * libraries into a second list, and applies one set of approval, versioning, draft visibility and
 * check-out options to the selected libraries. The tree is built once, on the first request, from
 * the current web downward. Each node value holds the site collection ID and the web ID separated
 * by a pipe, and library list items add the library ID, giving 'site|web|list'. GetWebByGuid turns
 * either form back into an opened SPWeb. Selecting a single library loads its current settings
 * into the controls, and OK resets and then rewrites each selected library before redirecting.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using System.Collections.Generic;
using Microsoft.SharePoint.ApplicationPages;
using System.Resources;
using Microsoft.SharePoint.Utilities;

namespace Talnevan.Blog.Sharepoint.Configuration.DocLibConfigurations
{
    public class DocumentLibrariesConfigurations : WebAdminPageBase
    {
        private const string mIconWeb = "/_layouts/images/stsicon.gif";
        private const string mIconDoc = "/_layouts/images/itdl.gif";
        protected TreeView trvWebs;
        protected ListBox lstDocsLib;
        protected ListBox lstDocsToConfig;
        protected Button btnLoadDoc;
        protected Button btnDeleteDoc;
        /// <summary>
        /// Option indices as the save and load code reads them: docApproval 0 turns content
        /// approval on and any other index turns it off; docVersion 0 is no versioning, 1 is major
        /// versions only and 2 is major and minor versions; docSecurity 0, 1 and 2 map to Reader,
        /// Author and Approver draft visibility; docCheckOut 0 forces check-out.
        /// </summary>
        protected RadioButtonList docApproval;
        protected RadioButtonList docVersion;
        protected CheckBox chkMajorVersion;
        protected TextBox txtNumberMajorVs;
        protected CheckBox chkDraftVersion;
        protected TextBox txtNumberDraftVs;
        protected RadioButtonList docSecurity;
        protected RadioButtonList docCheckOut;
        protected Label docError;
        /// <summary>
        /// Root of the web tree, set by CrateTreeWebs on the first request only.
        /// </summary>
        private TreeNode mRootTreeNode = null;

        public DocumentLibrariesConfigurations()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The tree is built only on the first request; on postbacks the TreeView keeps its
            // nodes through view state.
            if (!IsPostBack)
            {
                CrateTreeWebs();
            }
            docApproval.Attributes.Add("onclick", @"javascript:docApprovalChangeOptionsHandler();");
            docVersion.Attributes.Add("onclick", @"javascript:docVersioningChangeOptionsHandler();");
            
        }

        protected void lTreeViewSite_SelectedNodeChanged(object sender, EventArgs e)
        {
            ListItem lItemData = null;
            string ldataId = string.Empty;
            // The selected node value is 'siteID|webID', which GetWebByGuid opens.
            using (SPWeb lWeb = this.GetWebByGuid(trvWebs.SelectedValue))
            {
                trvWebs.SelectedNode.Selected = true;
                trvWebs.SelectedNodeStyle.BackColor = System.Drawing.Color.Cyan;
                // Both lists are cleared, so libraries that were moved for configuration from a
                // previously selected web are dropped.
                this.lstDocsLib.Items.Clear();
                this.lstDocsToConfig.Items.Clear();
                foreach (SPList item in lWeb.Lists)
                {
                    // Only document libraries that are not hidden are offered. Each item's value
                    // is the node value plus '|' plus the list ID, and the library methods split
                    // that value and take the list ID at index 2.
                    if(item is SPDocumentLibrary)
                    {
                        if (!item.Hidden)
                        {
                            ldataId = this.trvWebs.SelectedValue;
                            ldataId = ldataId + "|" + item.ID.ToString();
                            lItemData = new ListItem(item.Title, ldataId);
                            this.lstDocsLib.Items.Add(lItemData);
                        }
                    }
                }
                this.ResetControls();
            }
        }

        protected void btnLoadDoc_Click(object sender, EventArgs e)
        {
            // Selected items are copied into lstDocsToConfig inside the loop and removed from
            // lstDocsLib only afterwards, so the selected indices stay valid while iterating. For
            // example, with items 1 and 3 selected, both are added and then both are removed.
            int[] lSelectedIndices = this.lstDocsLib.GetSelectedIndices();
            List<ListItem> DocsConfigurated = new List<ListItem>();
            string lsettingDisplayData = string.Empty;
            string lsettingItemData = string.Empty;
            int lIndex = 0;
            ListItem lItemLoaded = null;

            for (int i = 0; i < lSelectedIndices.Length; i++)
            {
                lIndex = lSelectedIndices[i];
                lsettingDisplayData = this.lstDocsLib.Items[lIndex].Text;
                lsettingItemData = this.lstDocsLib.Items[lIndex].Value;
                lItemLoaded = new ListItem(lsettingDisplayData, lsettingItemData);
                this.lstDocsToConfig.Items.Add(lItemLoaded);
                DocsConfigurated.Add(lItemLoaded);
            }
            this.DeleteItemesListBoxs(DocsConfigurated, this.lstDocsLib);
            this.ResetControls();
        }

        protected void btnDeleteDoc_Click(object sender, EventArgs e)
        {
            int[] lSelectedIndices = this.lstDocsToConfig.GetSelectedIndices();
            List<ListItem> DocsConfigurated = new List<ListItem>();
            string lsettingDisplayData = string.Empty;
            string lsettingItemData = string.Empty;
            int lIndex = 0;
            ListItem lItemLoaded = null;

            for (int i = 0; i < lSelectedIndices.Length; i++)
            {
                lIndex = lSelectedIndices[i];
                lsettingDisplayData = this.lstDocsToConfig.Items[lIndex].Text;
                lsettingItemData = this.lstDocsToConfig.Items[lIndex].Value;
                lItemLoaded = new ListItem(lsettingDisplayData, lsettingItemData);
                this.lstDocsLib.Items.Add(lItemLoaded);
                DocsConfigurated.Add(lItemLoaded);
            }
            // Unlike loading, moving items back leaves the option controls as they are.
            this.DeleteItemesListBoxs(DocsConfigurated, this.lstDocsToConfig);
        }

        protected void BtnOk_Click(object sender, EventArgs e)
        {
            // Only libraries selected in lstDocsToConfig are configured, all with the same control
            // values; with none selected the loop is skipped and the redirect still happens.
            int[] lSelectedIndices = this.lstDocsToConfig.GetSelectedIndices();
            
            for (int i = 0; i < lSelectedIndices.Length; i++)
            {
                string docIdToConfig = this.lstDocsToConfig.Items[lSelectedIndices[i]].Value;
                // Each library is first reset to plain settings and updated, then the chosen
                // options are written and it is updated again.
                try
                {
                    //First Reset all the settings
                    ResetConfigurationDocumentLibrary(docIdToConfig);
                    // Save Changes
                    SaveChangeDocumentLibraryLoaded(docIdToConfig);
                }
                catch (Exception ex)
                {
                    // On the first failure, such as a limit that is not a number, the error text
                    // is shown and the method returns without redirecting. Libraries handled
                    // earlier in the loop keep their new settings, and the failing library has
                    // already been reset.
                    this.docError.Text = ex.Message;
                    return;
                }
                
            }
            // settings.aspx is resolved relative to the layouts pages.
            SPUtility.Redirect("settings.aspx", SPRedirectFlags.RelativeToLayoutsPage | SPRedirectFlags.CheckUrl, this.Context);
        }

        protected void lstDocsToConfig_SelectedIndexChanged(object sender, EventArgs e)
        {
            string lItemSelected = string.Empty;
            int[] lSelectedIndices = this.lstDocsToConfig.GetSelectedIndices();
            this.ResetControls();
            // Settings are loaded only for a single selection; with several or none selected, the
            // controls keep the defaults just set.
            if (lSelectedIndices.Length == 1)
            {
                this.LoadConfiguratioinDocLibrary(this.lstDocsToConfig.SelectedValue);
            }
        }


        /// <summary>
        /// The defaults describe a library with approval off, no versioning, Reader draft
        /// visibility and no forced check-out, which is also what ResetConfigurationDocumentLibrary
        /// writes. LoadConfiguratioinDocLibrary relies on these defaults, because it changes
        /// controls only for settings that differ from them.
        /// </summary>
        private void ResetControls()
        {
            this.docApproval.SelectedIndex = 1;
            this.docVersion.SelectedIndex = 0;
            this.chkMajorVersion.Checked = false;
            this.chkMajorVersion.Enabled = false;
            this.txtNumberMajorVs.Text = "";
            this.txtNumberMajorVs.Enabled = false;
            this.chkDraftVersion.Checked = false;
            this.chkDraftVersion.Enabled = false;
            this.txtNumberDraftVs.Text = "";
            this.txtNumberDraftVs.Enabled = false;
            this.docSecurity.SelectedIndex = 0;
            this.docSecurity.Enabled = false;
            this.docCheckOut.SelectedIndex = 1;
        }

        private void ResetConfigurationDocumentLibrary(string pItemSelected)
        {
            // The library is opened from the 'site|web|list' value: GetWebByGuid uses the first
            // two parts and the third is the list ID. The using blocks dispose the web and then
            // its site collection.
            using (SPWeb lWebDoclib = GetWebByGuid(pItemSelected))
            using (SPSite lSiteDoclib = lWebDoclib.Site)
            {
                SPDocumentLibrary docLib = null;
                string lGuidDocLib = pItemSelected.Split(new char[] { '|' })[2];
                docLib = (SPDocumentLibrary)lWebDoclib.Lists[new Guid(lGuidDocLib)];
                // Turns off approval, versioning, minor versions and forced check-out and sets
                // Reader visibility, so SaveChangeDocumentLibraryLoaded starts from a known state.
                docLib.EnableModeration = false;
                docLib.EnableMinorVersions = false;
                docLib.EnableVersioning = false;
                docLib.DraftVersionVisibility = DraftVisibilityType.Reader;
                docLib.ForceCheckout = false;
                docLib.Update();
            }
            
        }

        private void SaveChangeDocumentLibraryLoaded(string pItemSelected)
        {
            using (SPWeb lWebDoclib = GetWebByGuid(pItemSelected))
            using (SPSite lSiteDoclib = lWebDoclib.Site)
            {
                SPDocumentLibrary docLib = null;
                string lGuidDocLib = pItemSelected.Split(new char[] { '|' })[2];
                docLib = (SPDocumentLibrary)lWebDoclib.Lists[new Guid(lGuidDocLib)];

                if (this.docApproval.SelectedIndex == 0)
                {
                    docLib.EnableModeration = true;
                }
                else
                {
                    docLib.EnableModeration = false;
                }
                // Index 0 leaves versioning off; index 1 turns on major versions only and index 2
                // turns on major and minor versions, each with optional limits.
                if (this.docVersion.SelectedIndex == 0)
                {
                    docLib.EnableMinorVersions = false;
                    docLib.EnableVersioning = false;
                }

                if (this.docVersion.SelectedIndex == 1)
                {
                    docLib.EnableVersioning = true;
                    // An unchecked limit box writes 0, and LoadConfiguratioinDocLibrary shows a
                    // limit only when it is above 0. A checked box with '10' sets a limit of 10,
                    // while empty or non-numeric text makes Convert.ToInt32 throw, and the wrapped
                    // exception reaches BtnOk_Click.
                    if(this.chkMajorVersion.Checked)
                    {
                        int lMajorVersionLimit = 0;
                        try 
                        {
                            lMajorVersionLimit = Convert.ToInt32(this.txtNumberMajorVs.Text);
                        }
                        catch (Exception ex) 
                        {
                            throw new Exception("You must enter a numbre", ex);
                        }
                        docLib.MajorVersionLimit = lMajorVersionLimit;
                    }
                    else
                    {
                        docLib.MajorVersionLimit = 0;
                    }
                }

                if (this.docVersion.SelectedIndex == 2)
                {
                    docLib.EnableVersioning = true;
                    docLib.EnableMinorVersions = true;
                    if(this.chkMajorVersion.Checked)
                    {
                        int lMajorVersionLimit = 0;
                        try 
                        {
                            lMajorVersionLimit = Convert.ToInt32(this.txtNumberMajorVs.Text);
                        }
                        catch (Exception ex) 
                        {
                            // Here the error message comes from the global resource file
                            // Talnevan.Blog.Configuration, one of the files the feature receiver
                            // copies into App_GlobalResources.
                            string msversioningError = GetGlobalResourceObject("Talnevan.Blog.Configuration", "DocLibConfiguration_MajorLimitError").ToString();
                            throw new Exception(msversioningError, ex);
                        }
                        docLib.MajorVersionLimit = lMajorVersionLimit;
                    }
                    else
                    {
                        docLib.MajorVersionLimit = 0;
                    }
                    // The draft limit is read only when minor versions are chosen; an unchecked
                    // box writes 0.
                    if(this.chkDraftVersion.Checked)
                    {
                        int lMajorWithMinorVersionsLimit = 0;
                        try
                        {
                            lMajorWithMinorVersionsLimit = Convert.ToInt32(this.txtNumberDraftVs.Text);
                        }
                        catch (Exception ex)
                        {
                            string msversioningError = GetGlobalResourceObject("Talnevan.Blog.Configuration", "DocLibConfiguration_MajorMinorLimit").ToString();
                            throw new Exception(msversioningError, ex);
                        }
                        docLib.MajorWithMinorVersionsLimit = lMajorWithMinorVersionsLimit;
                    }
                    else
                    {
                        docLib.MajorWithMinorVersionsLimit = 0;
                    }
                }
                //Now setting the checkin and approval settings
                if(this.docApproval.SelectedIndex == 0)
                {
                    if (this.docSecurity.SelectedIndex == 0)
                    {
                        docLib.DraftVersionVisibility = DraftVisibilityType.Reader;
                    }
                    if (this.docSecurity.SelectedIndex == 1)
                    {
                        docLib.DraftVersionVisibility = DraftVisibilityType.Author;
                    }
                    if (this.docSecurity.SelectedIndex == 2)
                    {
                        docLib.DraftVersionVisibility = DraftVisibilityType.Approver;
                    }
                }
                // This block runs after the approval block. With minor versions on it sets Reader or
                // Author, and index 2 leaves the Approver set above; without them, approval keeps
                // the visibility chosen above.
                if(this.docVersion.SelectedIndex == 2)
                {
                    // For example, approval off with minor versions and security index 1 skips the
                    // approval block above and sets Author here.
                    if (this.docSecurity.SelectedIndex == 0)
                    {
                        docLib.DraftVersionVisibility = DraftVisibilityType.Reader;
                    }
                    if (this.docSecurity.SelectedIndex == 1)
                    {
                        docLib.DraftVersionVisibility = DraftVisibilityType.Author;
                    }
                }
                else if (this.docApproval.SelectedIndex != 0)
                {
                    // Without minor versions or approval there are no drafts, so visibility falls
                    // back to Reader.
                    docLib.DraftVersionVisibility = DraftVisibilityType.Reader;
                }
                //Finnaly the checkin no need according with the selected value the repsonse is true or false, checkout
                if(this.docCheckOut.SelectedIndex == 0)
                {
                    // docCheckOut index 0 requires check-out before editing, and any other index
                    // turns it off.
                    docLib.ForceCheckout = true;
                }
                else
                {
                    docLib.ForceCheckout = false;
                }
                // All the property changes above are saved by this single Update call.
                docLib.Update();
            }
        }

        private void LoadConfiguratioinDocLibrary(string pItemSelected)
        {
            // Reads the library's current settings back into the controls. It sets controls only
            // for settings that are on, so it must run after ResetControls, as
            // lstDocsToConfig_SelectedIndexChanged does.
            using (SPWeb lWebDoclib = GetWebByGuid(pItemSelected))
            using (SPSite lSiteDoclib = lWebDoclib.Site)
            {
                SPDocumentLibrary docLib = null;
                string lGuidDocLib = pItemSelected.Split(new char[] { '|' })[2];
                docLib = (SPDocumentLibrary)lWebDoclib.Lists[new Guid(lGuidDocLib)];

                if (docLib.EnableModeration)
                {
                    this.docApproval.SelectedIndex = 0;
                }

                if (docLib.EnableVersioning)
                {
                    if (docLib.EnableMinorVersions)
                    {
                        // With minor versions, both limit controls and the draft security list are
                        // enabled; without content approval, the Approver option (item 2) is
                        // disabled.
                        this.docVersion.Items[2].Selected = docLib.EnableMinorVersions;
                        this.chkMajorVersion.Enabled = true;
                        this.chkDraftVersion.Enabled = true;
                        this.txtNumberMajorVs.Enabled = true;
                        this.txtNumberDraftVs.Enabled = true;

                        this.docSecurity.Enabled = true;
                        if (!docLib.EnableModeration)
                        {
                            this.docSecurity.Items[2].Enabled = false;
                        }
                        // A stored limit of 0 leaves the box unchecked and the text empty,
                        // matching the 0 that SaveChangeDocumentLibraryLoaded writes for an
                        // unchecked box.
                        if (docLib.MajorVersionLimit > 0)
                        {
                            this.chkMajorVersion.Checked = true;
                            this.txtNumberMajorVs.Text = docLib.MajorVersionLimit.ToString();
                            
                        }
                        if (docLib.MajorWithMinorVersionsLimit > 0)
                        {
                            this.chkDraftVersion.Checked = true;
                            this.txtNumberDraftVs.Text = docLib.MajorWithMinorVersionsLimit.ToString();
                        }
                    }
                    else
                    {
                        // With major versions only, just the major limit controls are enabled and
                        // the draft controls keep their disabled defaults.
                        this.docVersion.Items[1].Selected = docLib.EnableVersioning;
                        this.chkMajorVersion.Enabled = true;
                        this.txtNumberMajorVs.Enabled = true;
                        if (docLib.MajorVersionLimit > 0)
                        {
                            this.chkMajorVersion.Checked = true;
                            this.txtNumberMajorVs.Text = docLib.MajorVersionLimit.ToString();
                        }
                    }
                }
                // Draft visibility is mapped back to item 0, 1 or 2 whatever the versioning mode.
                if(docLib.DraftVersionVisibility == DraftVisibilityType.Reader)
                {
                    this.docSecurity.Items[0].Selected = true;
                }
                if(docLib.DraftVersionVisibility == DraftVisibilityType.Author)
                {
                    this.docSecurity.Items[1].Selected = true;
                }
                if (docLib.DraftVersionVisibility == DraftVisibilityType.Approver)
                {
                    this.docSecurity.Items[2].Selected = true;
                }
                if (docLib.ForceCheckout)
                {
                    this.docCheckOut.SelectedIndex = 0;
                }
            }
        }

        private void DeleteItemesListBoxs(List<ListItem> pItemsToDelete, ListBox pListBox)
        {
            foreach (ListItem item in pItemsToDelete)
            {
                // ListItemCollection.Remove finds items by equality, and ListItem compares text
                // and value, so the new ListItem copies that callers build remove the matching
                // originals.
                pListBox.Items.Remove(item);
            }
        }

        private void CrateTreeWebs()
        {
            // The current web is the root; its direct subwebs come from Webs, and deeper levels
            // come from LoadWebsDocLib.
            this.mRootTreeNode = this.CreateTreeNode(SPContext.Current.Web);
            foreach (SPWeb Web in SPContext.Current.Web.Webs)
            {
                TreeNode tnW = this.CreateTreeNode(Web);
                this.mRootTreeNode.ChildNodes.Add(tnW);
                this.LoadWebsDocLib(Web, tnW);
                // Each subweb is disposed once its subtree has been built, because the node keeps
                // only its title, IDs and URL.
                Web.Dispose();
            }
            this.trvWebs.Nodes.Add(mRootTreeNode);
        }

        private SPListCollection GetDocumentLibrariesForWeb(SPWeb pWeb)
        {
            return null;
        }

        private SPWeb GetWebByGuid(string pValue)
        {
            // Accepts both 'site|web' tree values and 'site|web|list' library values and reads
            // only the first two parts; a part that is not a GUID makes the Guid constructor
            // throw.
            string[] lGuids = pValue.Split(new char[] { '|' });
            // Callers dispose the returned SPWeb and then its Site, the SPSite opened here.
            SPSite lSite = new SPSite(new Guid(lGuids[0]));
            return lSite.AllWebs[new Guid(lGuids[1])];
        }

        private TreeNode LoadDocumentLibraries(SPWeb pWeb, TreeNode pTreeElement)
        {
            return null;
        }

        private TreeNode CreateTreeNode(SPWeb lWeb)
        {
            TreeNode tnW = new TreeNode();
            tnW.Text = lWeb.Title;
            // The node value is 'siteID|webID', the format GetWebByGuid parses and
            // lTreeViewSite_SelectedNodeChanged extends with a list ID.
            tnW.Value = lWeb.Site.ID.ToString();
            tnW.Value = tnW.Value + "|" + lWeb.ID.ToString();
            tnW.ToolTip = lWeb.Url;
            tnW.ImageUrl = mIconWeb;
            return tnW;
        }
        
        /// <summary>
        /// Recurses through the subwebs the current user can access, adding a node for each under
        /// pTreeElement and disposing each web after its children are loaded.
        /// </summary>
        private void LoadWebsDocLib(SPWeb Web, TreeNode pTreeElement)
        {
            foreach (SPWeb wWeb in Web.GetSubwebsForCurrentUser())
            {
                TreeNode tnW = CreateTreeNode(wWeb);
                pTreeElement.ChildNodes.Add(tnW);
                LoadWebsDocLib(wWeb, tnW);
                wWeb.Dispose();
            }
        }
    }
}
