/*
 * Code-behind of a page that applies one set of approval, versioning, draft-visibility and
 * check-out settings to each list posted in the hidden field mhdItemSelected as serialized
 * ItemSelected XML. Page_Load reads the Type query value to decide whether the targets are
 * document libraries, which enables the draft and minor-version controls and the check-out
 * section, and then deserializes the targets. On OK each list is first reset to plain settings and
 * saved, then reopened, given the chosen settings and saved again. Errors are shown in mLblError;
 * success registers the client call OklVersioningConfiguration.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.WebControls;
using Talnevan.Configuration.DocLib.SP.Dom;
using Microsoft.SharePoint;
using System.Web.UI;
using Talnevan.Configuration.DocLib.SP.Operations;
using Talnevan.Configuration.DocLib.SP;

namespace Talnevan.Configuration.DocLib.SP.Layouts.Talnevan.Configuration.DocLib.SP {
    public class TalnevanConfDocVersion:LayoutsPageBase {
        protected EncodedLiteral Encodedliteral1;
        protected EncodedLiteral Encodedliteral2;
        protected System.Web.UI.HtmlControls.HtmlInputHidden mhdTypeList;
        protected System.Web.UI.WebControls.Label mLblError;
        protected System.Web.UI.WebControls.RadioButtonList docApproval;
        protected System.Web.UI.WebControls.RadioButtonList docVersion;
        protected System.Web.UI.WebControls.CheckBox chkMajorVersion;
        protected System.Web.UI.WebControls.TextBox txtNumberMajorVs;
        protected System.Web.UI.WebControls.RegularExpressionValidator mReValidator;
        protected System.Web.UI.WebControls.CheckBox chkDraftVersion;
        protected System.Web.UI.WebControls.TextBox txtNumberDraftVs;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected System.Web.UI.WebControls.RadioButtonList docSecurity;
        protected UserControl mCheckOutSection;
        protected System.Web.UI.WebControls.RadioButtonList docCheckOut;
        protected System.Web.UI.WebControls.PlaceHolder Placeholder1;
        protected System.Web.UI.WebControls.Button mbtnOk;
        private ClientScriptManager mCm = null;
        private Operation mOpreationToExec = null;
        private Boolean mError = false;
        private List<ItemSelected> mListSelected = null;
        private Boolean mIsDocLib = false;
        /// <summary>
        /// Manejador del evento Page_Load
        /// </summary>
        protected void Page_Load(Object sender, EventArgs e) {
            docApproval.Attributes.Add("onclick", "javascript:docApprovalChangeOptionsHandler();");
            docVersion.Attributes.Add("onclick", "javascript:docVersioningChangeOptionsHandler();");
            if (Request.QueryString["Type"] != null) {
                // GetTypeList maps every value except "GenericList" to DocumentLibrary, so an
                // unknown Type still counts as a library. With no Type at all, mIsDocLib stays
                // false and the controls keep their markup state.
                if (SPBaseType.DocumentLibrary.Equals(ConfigUtility.GetTypeList(Request.QueryString["Type"]))) {
                    //si que se ve el control
                    mIsDocLib = true;
                    mCheckOutSection.Visible = mIsDocLib;
                    mhdTypeList.Value = "mIsDocLib";
                    chkDraftVersion.Enabled = true;
                    txtNumberDraftVs.Enabled = true;
                    // Item 2 of docVersion is the option that adds minor versions, which only
                    // libraries get. SaveChangeDocumentLibraryLoaded acts on it only when
                    // mIsDocLib is true.
                    docVersion.Items[2].Enabled = true;
                } else {
                    chkDraftVersion.Enabled = false;
                    txtNumberDraftVs.Enabled = false;
                    docVersion.Items[2].Enabled = false;
                }
            }
            if (Request.Form["mhdItemSelected"] != null) {
                // The posted field is the only source of target lists, and the click handler walks
                // this list.
                mListSelected = ConfigUtility.DeserailazeList<ItemSelected>(Request.Form["mhdItemSelected"]);
            }
        }
        #region Manejadores de eventos: eventos del control
        /// <summary>
        /// Manejador del evento del control OnClick
        /// </summary>
        protected void mBtnOk_Click(object sender, EventArgs e) {
            try {
                //los límites se leen antes de restablecer las listas: si uno no es un número, ninguna lista cambia
                if (chkMajorVersion.Checked && docVersion.SelectedIndex > 0) {
                    // Convert.ToInt32 throws FormatException for text such as "abc" or an empty
                    // box, and OverflowException beyond Int32. These conditions mirror the save
                    // branches that read each box: index 1 or 2 for the major limit, and index 2
                    // on a library for the draft limit.
                    Convert.ToInt32(txtNumberMajorVs.Text);
                }
                if (chkDraftVersion.Checked && docVersion.SelectedIndex == 2 && mIsDocLib) {
                    Convert.ToInt32(txtNumberDraftVs.Text);
                }
                foreach (ItemSelected lItemSelect in this.mListSelected) {
                    // Reset and save are separate updates, each opening its own SPSite. A failure
                    // on one list ends the loop, and lists already processed keep their new
                    // settings.
                    this.ResetConfigurationDocumentLibrary(lItemSelect);
                    this.SaveChangeDocumentLibraryLoaded(lItemSelect);
                }
                // Registered through ScriptManager so the call works for both full and partial
                // postbacks.
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "OklVersioningConfiguration", "OklVersioningConfiguration();", true);
            } catch (Exception lEx) {
                // Only the message reaches the user; nothing done before the failure is undone.
                mLblError.Text = lEx.Message;
            }
        }
        /// <summary>
        /// Restablece los valores de un item seleccionado por defecto.
        /// </summary>
        /// <param name="pItemSelected"></param>
        private void ResetConfigurationDocumentLibrary(ItemSelected pItemSelected) {
            // Puts the list at a known baseline. The save step writes some properties only for
            // some options, so anything it leaves alone ends up off rather than at the list's
            // previous value. For example, a generic list gets no versioning write in save and
            // stays with versioning off.
            using (SPSite lSPSite = new SPSite(new Guid(pItemSelected.GuidSite))) {
                using (SPWeb lSPWeb = lSPSite.AllWebs[new Guid(pItemSelected.GuidWeb)]) {
                    SPList lSPDocLibraryList = null;
                    lSPDocLibraryList = lSPWeb.Lists[new Guid(pItemSelected.GuidList)];
                    lSPDocLibraryList.EnableModeration = false;
                    lSPDocLibraryList.EnableMinorVersions = false;
                    lSPDocLibraryList.EnableVersioning = false;
                    if (mIsDocLib) {
                        // Draft visibility and check-out are touched only for libraries, matching
                        // the controls Page_Load enables.
                        lSPDocLibraryList.DraftVersionVisibility = Microsoft.SharePoint.DraftVisibilityType.Reader;
                        lSPDocLibraryList.ForceCheckout = false;
                    }
                    lSPDocLibraryList.Update();
                }
            }
        }
        private void SaveChangeDocumentLibraryLoaded(ItemSelected pItemSelected) {
            // Reopens the list by its three GUIDs, writes the chosen settings over the baseline
            // left by the reset, and persists them with the single Update at the end.
            using (SPSite lSPSite = new SPSite(new Guid(pItemSelected.GuidSite))) {
                using (SPWeb lSPWeb = lSPSite.AllWebs[new Guid(pItemSelected.GuidWeb)]) {
                    SPList lSPDocLibraryList = null;
                    lSPDocLibraryList = lSPWeb.Lists[new Guid(pItemSelected.GuidList)];
                    //si es distinto de 0 es que siempre estará publicado el documento que se carque
                    if (docApproval.SelectedIndex == 0) {
                        lSPDocLibraryList.EnableModeration = true;
                    } else {
                        lSPDocLibraryList.EnableModeration = false;
                    }
                    //versiones habilitadas
                    if (docVersion.SelectedIndex == 0) {
                        lSPDocLibraryList.EnableMinorVersions = false;
                        lSPDocLibraryList.EnableVersioning = false;
                    }
                    if (docVersion.SelectedIndex == 1) {
                        //no crear mayor de de la 1
                        lSPDocLibraryList.EnableVersioning = true;
                        //si esta cheackeado
                        if (chkMajorVersion.Checked) {
                            int lValor = 0;
                            // The text was already parsed once in mBtnOk_Click under the same
                            // conditions, so this conversion does not fail here.
                            lValor = Convert.ToInt32(txtNumberMajorVs.Text);
                            lSPDocLibraryList.MajorVersionLimit = lValor;
                        } else {
                            //ilimitados si la propiedad es = 0 
                            lSPDocLibraryList.MajorVersionLimit = 0;
                        }
                    }
                    if (mIsDocLib) {
                        if (docVersion.SelectedIndex == 2) {
                            lSPDocLibraryList.EnableVersioning = true;
                            lSPDocLibraryList.EnableMinorVersions = true;
                            //si esta cheackeado
                            if (chkMajorVersion.Checked) {
                                int lValor = 0;
                                lValor = Convert.ToInt32(txtNumberMajorVs.Text);
                                lSPDocLibraryList.MajorVersionLimit = lValor;
                            } else {
                                //ilimitados si la propiedad es = 0 
                                lSPDocLibraryList.MajorVersionLimit = 0;
                            }
                            if (chkDraftVersion.Checked) {
                                int lValor1 = 0;
                                lValor1 = Convert.ToInt32(txtNumberDraftVs.Text);
                                // MajorWithMinorVersionsLimit sets how many major versions keep
                                // their drafts; 0 is written when the box is unchecked.
                                lSPDocLibraryList.MajorWithMinorVersionsLimit = lValor1;
                            } else {
                                lSPDocLibraryList.MajorWithMinorVersionsLimit = 0;
                            }
                        }
                    }
                    /*Seguridad de los documentos*/

                    if (docApproval.SelectedIndex == 0) {
                        // With approval on, indexes 0, 1 and 2 map to Reader, Author and Approver.
                        if (docSecurity.SelectedIndex == 0) {
                            lSPDocLibraryList.DraftVersionVisibility = DraftVisibilityType.Reader;
                        }
                        if (docSecurity.SelectedIndex == 1) {
                            lSPDocLibraryList.DraftVersionVisibility = DraftVisibilityType.Author;
                        }
                        if (docSecurity.SelectedIndex == 2) {
                            lSPDocLibraryList.DraftVersionVisibility = DraftVisibilityType.Approver;
                        }
                    }
                    // With minor versions this block runs after the approval block and wins for
                    // indexes 0 and 1. For index 2 the value stays Approver if approval is on, or
                    // the reset value otherwise. Traces: approval 1, version 2, security 1 gives
                    // Author; approval 1, version 1 gives Reader; approval 0, version 2, security
                    // 2 gives Approver.
                    if (docVersion.SelectedIndex == 2) {
                        if (docSecurity.SelectedIndex == 0) {
                            lSPDocLibraryList.DraftVersionVisibility = DraftVisibilityType.Reader;
                        }
                        if (docSecurity.SelectedIndex == 1) {
                            lSPDocLibraryList.DraftVersionVisibility = DraftVisibilityType.Author;
                        }
                    } else if (docApproval.SelectedIndex != 0) {
                        //sin aprobación ni versión secundaria no hay borradores: lo establecemos a lector
                        lSPDocLibraryList.DraftVersionVisibility = DraftVisibilityType.Reader;
                    }
                    //check out
                    if (mIsDocLib) {
                        // Index 0 of docCheckOut makes check-out required before editing; any
                        // other index removes that requirement.
                        if (docCheckOut.SelectedIndex == 0) {
                            lSPDocLibraryList.ForceCheckout = true;
                        } else {
                            lSPDocLibraryList.ForceCheckout = false;
                        }
                    }
                    //activacion de las propiedades
                    lSPDocLibraryList.Update();
                }
            }
        }
        #endregion
    }
}
