/*
 * Implements a SharePoint admin page for editing a search thesaurus. Each thesaurus file is tied
 * to a language, and the file's content is edited through list boxes of synonym groups and
 * replacement entries. Page_Init loads the list of thesaurus files on every request. On the first
 * request, Page_Load fills the language drop-down (preselecting the web's LCID) before building a
 * TalnevanThesaurus from the chosen file, because the build reads that selection. The thesaurus
 * object is then kept in the ASP.NET Cache under a per-user key, so every postback handler edits
 * the same object. The handlers change the model first and then rebuild the list boxes from it,
 * and Save validates the model and writes it out as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Portal.Search.Admin;
using Microsoft.SharePoint.Portal.Search.Admin.Pages;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Search.Administration;

using System.Security.Permissions;
using System.Xml.Serialization;
using System.IO;
using System.Xml;


using Talnevan.Search.Thesaurus.Generation.Dom;
using Talnevan.Search.Thesaurus.Generation.Dom.Exception;

namespace Talnevan.Search.Thesaurus.Generation.AdminPage
{
    /// <summary>
    /// Both permission sets demand FullTrust, one from callers and one from any class that derives
    /// from this page.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class ThesaurusSettings : SearchAdminPageBase
    {
        /// <summary>
        /// These protected fields are bound by ASP.NET to the controls in the page markup that have
        /// the same IDs.
        /// </summary>
        protected System.Web.UI.WebControls.Literal pageTitle;
        protected System.Web.UI.WebControls.Literal pageHeader;
        protected System.Web.UI.WebControls.Literal pageDescription;
        protected System.Web.UI.WebControls.Literal pageBreadCrumb;
        protected System.Web.UI.WebControls.Literal ltrStyle;
        protected System.Web.UI.WebControls.Menu mnuTabs;
        protected System.Web.UI.WebControls.Panel pnlSynonyms;
        protected System.Web.UI.WebControls.Panel pnlReplacement;
        protected System.Web.UI.WebControls.DropDownList ddlLanguages;
        protected System.Web.UI.WebControls.CheckBox cbSensitive;
        protected System.Web.UI.WebControls.Button cmdSave;
        protected System.Web.UI.WebControls.Button cmdCancel;
        protected System.Web.UI.WebControls.ImageButton cmdNewSynonym;
        protected System.Web.UI.WebControls.ImageButton cmdDeleteSynonym;
        protected System.Web.UI.WebControls.ListBox lstWordSynonyms;
        protected System.Web.UI.WebControls.ListBox lstSynonyms;
        protected System.Web.UI.WebControls.TextBox txtNewSynonym;
        protected System.Web.UI.WebControls.Label lblError;
        protected System.Web.UI.WebControls.ListBox lstReplacement;
        protected System.Web.UI.WebControls.TextBox txtNewPattern;
        protected System.Web.UI.WebControls.ImageButton cmdNewPattern;
        protected System.Web.UI.WebControls.ImageButton cmdDeletecmdNewPattern;
        protected System.Web.UI.WebControls.ListBox lstPattern;
        protected System.Web.UI.WebControls.TextBox txtNewSubstitution;
        protected System.Web.UI.WebControls.ImageButton cmdNewSubstitution;
        protected System.Web.UI.WebControls.ImageButton cmdDeleteSubstitution;
        protected System.Web.UI.WebControls.ListBox lstSubstitution;
        protected System.Web.UI.WebControls.TextBox txtNewSynonymName;
        protected System.Web.UI.WebControls.ImageButton cmdNewSynonymName;
        protected System.Web.UI.WebControls.ImageButton cmdDelteSynonymName;
        protected System.Web.UI.WebControls.TextBox txtNewReplacemntName;
        protected System.Web.UI.WebControls.ImageButton cmdNewReplacemntName;
        protected System.Web.UI.WebControls.ImageButton cmdDeleteReplacemntName;

        /// <summary>
        /// Instance fields don't survive between requests, so Page_Load sets this again on each
        /// request, either by building a new thesaurus or by reading the cached one.
        /// </summary>
        private TalnevanThesaurus mSidThesaurus = null;
        /// <summary>
        /// Filled in Page_Init on every request and again when the language drop-down is rebound.
        /// GetFileByLanguageLic and InitializeThesaurusEngine both search this list.
        /// </summary>
        private List<tsFile> mFilesTs = null;
        /// <summary>
        /// These three colours fill placeholders {0}, {1} and {2} of STYLE in InitializeStyle, in
        /// that order.
        /// </summary>
        private string BORDER_COLOR_DEFAULT    = "#83B0EC";
        private string TAB_COLOR_DEFAULT   = "#EBF3FF";
        private string SELECTED_TAB_COLOR_DEFAULT  = "#ffffff";
        /// <summary>
        /// The doubled braces are string.Format escapes, so each one comes out as a single CSS
        /// brace. Only {0}, {1} and {2} are replaced with the colour fields.
        /// </summary>
        private string STYLE = @"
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
            padding-top: 10px;
            padding-left: 10px;
            padding-right: 10px;
            }}
            </style>
            ";
        
        /// <summary>
        /// Runs before Page_Load, so mFilesTs is filled even on postbacks that don't rebind the
        /// drop-down. InitializeThesaurusEngine(true), called from later event handlers, depends on
        /// that list.
        /// </summary>
        protected void Page_Init(Object sender, EventArgs e)
        {
            // Page_Init calls the base class's OnPreInit directly, passing the same event
            // arguments.
            base.OnPreInit(e);
            mFilesTs= tsUtility.GetListTsFiles();
            // Title, header, description and breadcrumb are set on every request, not only the
            // first.
            InitializateNavegation();
        }

        /// <summary>
        /// Event handlers such as button clicks run after Page_Load. By the time they run,
        /// mSidThesaurus has been built or fetched, and lblError has been cleared, so only a
        /// handler's message is shown.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            /*
            * InitializeThesaurusEngine 
            * LoadLanguagesDropDownList
            */ 
            if (!IsPostBack)
            {
                //Initialize styles
                InitializeStyle();
                
                //Initialize Languages
                LoadLanguagesDropDownList();
                
                //Initialize Thesarus
                InitializeThesaurusEngine(true);

                //Initialize Pages
                
                HideTabs();
                
                // On the first request only the Synonyms panel is shown. mnuTabs_MenuItemClick
                // switches panels after that.
                LoadTab_Synonyms();
                                
                //Synonyms
                LoadSynonyms();
                //Replacements
                LoadReplacements();                 
            }
            else
            {
                // On a postback the drop-down keeps its own selection, so the thesaurus is taken
                // from the cache rather than rebuilt.
                InitializeThesaurusEngine(false);
            }
            // Cleared on every request, so a message from an earlier postback disappears unless a
            // handler sets it again.
            lblError.Text = string.Empty;
        }

        /// <summary>
        /// When pReNew is true, or on the first request, a new thesaurus is built from the selected
        /// language's file and the case-sensitivity checkbox, and it replaces the user's cache
        /// entry, dropping any unsaved edits. Otherwise the cached object is reused. If the cache
        /// entry is gone, the method calls itself with true, so the user works on a fresh copy of
        /// the file.
        /// </summary>
        private void InitializeThesaurusEngine(bool pReNew)
        {
            if (!IsPostBack || pReNew)
            {
                // Matches by the drop-down's display text, which is the tsFile.Language field
                // bound in LoadLanguagesDropDownList. Find returns null when no file has that
                // language.
                tsFile file = mFilesTs.Find(ts => ts.Language.Equals(ddlLanguages.SelectedItem.Text));
                // Convert.ToInt32 on a bool gives 1 for checked and 0 for unchecked. That integer
                // is what TalnevanThesaurus takes as the case-sensitivity flag.
                int casesensitive = System.Convert.ToInt32(cbSensitive.Checked);

                mSidThesaurus = new TalnevanThesaurus(casesensitive, file);
                
                // The Cache entry's key is "mSidThesaurus" and the user's name, so each user edits
                // a thesaurus object of their own.
                SaveSidThesaurusInCache(mSidThesaurus);
            }
            else
            {
                // Returns null when the entry was never stored or has been removed from the cache.
                mSidThesaurus = SidThesaurusInCache();
                if (mSidThesaurus == null) InitializeThesaurusEngine(true);
            }   
        }

        /// <summary>
        /// Builds the key from a fixed prefix and User.Identity.Name, the same key
        /// SaveSidThesaurusInCache writes. The cast returns null when no entry exists.
        /// </summary>
        private TalnevanThesaurus SidThesaurusInCache()
        {
            TalnevanThesaurus lSidThesaurus = null;
            object syncRoot = new object();
            lock (syncRoot)
            {
                lSidThesaurus = (TalnevanThesaurus)Cache["mSidThesaurus" + User.Identity.Name];
            }
            return lSidThesaurus;
        }

        /// <summary>
        /// The Cache indexer inserts the entry or overwrites it. ASP.NET may remove cache entries
        /// under memory pressure, which is why InitializeThesaurusEngine checks for null after
        /// reading.
        /// </summary>
        private void SaveSidThesaurusInCache(TalnevanThesaurus pSidThesaurus)
        {
            object syncRoot = new object();
            lock (syncRoot)
            {
                Cache["mSidThesaurus" + User.Identity.Name] = pSidThesaurus;
            }
        }
        #region InitializeMethods
        /// <summary>
        /// Rebinds the group list from the model. Each item's value is the group key that
        /// GetSynonymByName later receives. The word list is emptied because a rebind leaves no
        /// group selected whose words it could show.
        /// </summary>
        private void LoadSynonyms()
        {
            lstSynonyms.Items.Clear();
            // Cleared here as well as at the top of LoadSynonymWordPhrase. Both lists are then
            // rebuilt only from the model.
            lstWordSynonyms.Items.Clear();
            lstSynonyms.DataTextField = "SynonymName";
            lstSynonyms.DataValueField = "SynonymValue";
            lstSynonyms.DataSource = mSidThesaurus.AllSynonymsTs;
            lstSynonyms.DataBind();
        }

        /// <summary>
        /// Like LoadSynonyms, but for replacement entries. The pattern and substitution lists are
        /// emptied because no entry is selected after the rebind.
        /// </summary>
        private void LoadReplacements()
        {
            lstReplacement.Items.Clear();

            lstPattern.Items.Clear();
            lstSubstitution.Items.Clear();

            lstReplacement.DataTextField = "ReplacementName";
            lstReplacement.DataValueField = "ReplacementValue";
            // AllReplacemenTs supplies ReplacementName as the display text and ReplacementValue as
            // the key that GetReplacementByName later receives.
            lstReplacement.DataSource = mSidThesaurus.AllReplacemenTs;
            lstReplacement.DataBind();
        }

        /// <summary>
        /// Rebinds the languages to the current file list, with the language as the text and the
        /// file as the value. It then preselects the language whose LCID matches the current web's
        /// language.
        /// </summary>
        private void LoadLanguagesDropDownList()
        {
            ddlLanguages.Items.Clear();
            // Reloads the list that Page_Init already filled, so the drop-down and later lookups
            // use the same list.
            mFilesTs = tsUtility.GetListTsFiles();
            ddlLanguages.DataTextField = "Language";
            ddlLanguages.DataValueField = "File";
            ddlLanguages.DataSource = mFilesTs;
            ddlLanguages.DataBind();
            uint iContexLic = Microsoft.SharePoint.SPContext.Current.Web.Language;

            // If no thesaurus file matches the web's LCID, GetFileByLanguageLic returns null and
            // the first language stays selected.
            tsFile lFileWeb = GetFileByLanguageLic(iContexLic);
            if (lFileWeb != null)
            {
                // FindByText works because the items' text comes from the same Language field that
                // lFileWeb carries.
                ddlLanguages.Items.FindByText(lFileWeb.Language).Selected = true;
            }
        }
        #endregion InitializeMethods


        #region Work with Synonyms
        /// <summary>
        /// SelectedIndex is -1 when nothing is selected, and then the word list is left as it is.
        /// The group is looked up by the item's value, not its "Name: "-prefixed text. If the
        /// lookup returns null, the word list stays empty.
        /// </summary>
        protected void lstSynonyms_SelectedIndexChanged(object sender, EventArgs e)
        {
            SynonymTs mSynonymTs = null;
            if (!(lstSynonyms.SelectedIndex < 0))
            {
                lstWordSynonyms.Items.Clear();
                mSynonymTs = mSidThesaurus.GetSynonymByName(lstSynonyms.SelectedItem.Value);
                if (mSynonymTs != null)
                {
                    LoadSynonymWordPhrase(mSynonymTs);
                }
            }
        }

        /// <summary>
        /// Clears the words shown and lists them again from the group's Synonyms collection, using
        /// each word as both the text and the value.
        /// </summary>
        private void LoadSynonymWordPhrase(SynonymTs pSynToLoad)
        {
            lstWordSynonyms.Items.Clear();
            foreach (string word in pSynToLoad.Synonyms)
            {
                lstWordSynonyms.Items.Add(new ListItem(word, word));
            }
        }
        

        #endregion Work with Synonyms

        #region Work with replacements
        /// <summary>
        /// Mirrors lstSynonyms_SelectedIndexChanged for replacements. Both child lists are cleared
        /// first, so they stay empty if the entry isn't found.
        /// </summary>
        protected void lstReplacement_SelectedIndexChanged(object sender, EventArgs e)
        {
            ReplacementTs mReplacementTs = null;
            if (!(lstReplacement.SelectedIndex < 0))
            {
                lstPattern.Items.Clear();
                lstSubstitution.Items.Clear();

                mReplacementTs = mSidThesaurus.GetReplacementByName(lstReplacement.SelectedItem.Value);
                if (mReplacementTs != null)
                {
                    LoadRepPatternAndSubstitution(mReplacementTs);
                }
            }
        }

        /// <summary>
        /// Fills the pattern list and the substitution list from the entry's two collections. Each
        /// word is both the text and the value, so the delete handlers can pass the selected value
        /// straight to the model.
        /// </summary>
        private void LoadRepPatternAndSubstitution(ReplacementTs pRepSelected)
        {
            lstPattern.Items.Clear();
            lstSubstitution.Items.Clear();
            //Load Pattern
            foreach (String pattern in pRepSelected.PatternTs){
                lstPattern.Items.Add(new ListItem(pattern, pattern));
            }
            //Load Substitution
            foreach (string sub in pRepSelected.SubstitutionTs){
                lstSubstitution.Items.Add(new ListItem(sub, sub));
            }            
        }
        #endregion Work with replacements


        /// <summary>
        /// Method to charge the the file ts by lcid of context 
        /// </summary>
        private tsFile GetFileByLanguageLic(uint pLic)
        {
            tsFile file = null;
            if (mFilesTs.Exists(ts => ts.IdLanguage.Equals(pLic)))
                file = mFilesTs.Find(ts => ts.IdLanguage.Equals(pLic));
            return file;
        }

        private void InitializateNavegation()
        {
            pageTitle.Text = "Thesaurus Settings";
            pageHeader.Text = "Thesaurus Settings";
            pageDescription.Text = "Using this page to administrate thesaurus for search engine";
            // The breadcrumb is HTML: a link to the site's root web, labelled with that web's
            // title, followed by " > " and the page title.
            pageBreadCrumb.Text = "<a href='" + Microsoft.SharePoint.SPContext.Current.Site.RootWeb.Url + "'>" + Microsoft.SharePoint.SPContext.Current.Site.RootWeb.Title + "</a> > " + pageTitle.Text;
        }

        #region Initialize Page

        /// <summary>
        /// Called only on the first request. On postbacks the Literal keeps its text across
        /// requests, so the style block is still rendered.
        /// </summary>
        private void InitializeStyle()
        {
            //Style
            ltrStyle.Text =
                string.Format(STYLE, BORDER_COLOR_DEFAULT,
                    TAB_COLOR_DEFAULT, SELECTED_TAB_COLOR_DEFAULT);
        }

        #endregion Initialize Page

        #region Work with pages

        /// <summary>
        /// Both panels are hidden first, then the one for the clicked item is shown. A menu value
        /// other than "Synonyms" or "Replacements" leaves both panels hidden.
        /// </summary>
        protected void mnuTabs_MenuItemClick(object sender, MenuEventArgs e)
        {
            HideTabs();
            switch (e.Item.Value)
            {
                case "Synonyms":
                    LoadTab_Synonyms();
                    break;
                case "Replacements":
                    LoadTab_Replacements();
                    break;
            }
        }

        private void LoadTab_Synonyms()
        {
            pnlSynonyms.Visible = true;
        }

        private void LoadTab_Replacements()
        {

            pnlReplacement.Visible = true;
        }

        private void HideTabs()
        {
            pnlSynonyms.Visible        = false;
            pnlReplacement.Visible     = false;
        }
        #endregion Work with pages

        /// <summary>
        /// Switching language throws away the user's cached edits: a new thesaurus is built from
        /// the new file, and both top-level lists are rebound, which also empties their child
        /// lists.
        /// </summary>
        protected void ddlLanguages_SelectedIndexChanged(object sender, EventArgs e)
        {
            InitializeThesaurusEngine(true);
            LoadSynonyms();
            LoadReplacements();
        }

        protected void cmdSave_Click(object sender, EventArgs e)
        {
            // The && operator stops early, so IsSynonymsValid is not called when the replacements
            // are invalid. In that case nothing is written, and the message at the end is shown.
            if (mSidThesaurus.IsReplacementsValid() && mSidThesaurus.IsSynonymsValid())
            {
                // SPLongOperation shows a wait page between Begin and End. End then sends the
                // browser to the root web's URL.
                using (SPLongOperation longOp = new SPLongOperation(this))
                {
                    longOp.LeadingHTML = "Saving the thesaurus XML file";
                    longOp.TrailingHTML = "Please wait while the thesaurus is saving in " + mSidThesaurus.PathTsServer + " and the process Osearch will be recycled";
                    longOp.Begin();
                    // The whole in-memory thesaurus is turned into one XmlDocument, and
                    // SaveXmlDocument then writes it to PathTsServer.
                    XmlDocument docXml = mSidThesaurus.GetXmlThesaurus();
                    lblError.Text = docXml.OuterXml;
                    mSidThesaurus.SaveXmlDocument(docXml);
                    longOp.End(Microsoft.SharePoint.SPContext.Current.Site.RootWeb.Url);
                }
            }
            else
            { 
                
                lblError.Text = "There are an error in the Replacements or Synonyms";
            }
        }

        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            // Leaves without saving. The edited object stays in this user's cache entry until the
            // next first request, or a language change, rebuilds it.
            SPUtility.Redirect(SPContext.Current.Site.RootWeb.Url, SPRedirectFlags.Default, HttpContext.Current);
        }

        #region Synonym Handlers
        /// <summary>
        /// Creates a synonym group keyed by the entered text and adds that same text as its first
        /// word. For example, entering "car" adds a list item with text "Name: car" and value
        /// "car", plus the word "car". CreateNewSynonym returning null is treated as "the name
        /// already exists".
        /// </summary>
        protected void cmdNewSynonymName_Click(object sender, EventArgs e)
        {
            if (!(txtNewSynonymName.Text.Equals(string.Empty)))
            {
                string sNewSynonymName = "Name: " + txtNewSynonymName.Text;
                SynonymTs newSynonym = mSidThesaurus.CreateNewSynonym(txtNewSynonymName.Text);
                if (newSynonym != null)
                {
                    try
                    {
                        newSynonym.AddSynonyms(txtNewSynonymName.Text);
                        // The value, not the display text, is the key that later lookups pass to
                        // GetSynonymByName.
                        lstSynonyms.Items.Add(new ListItem(sNewSynonymName, txtNewSynonymName.Text));
                        lstWordSynonyms.Items.Add(new ListItem(txtNewSynonymName.Text, txtNewSynonymName.Text));

                        lblError.Text = string.Empty;
                        txtNewSynonymName.Text = string.Empty;
                        // Rebuilds the word list from the model, so the list shows what
                        // AddSynonyms actually stored.
                        LoadSynonymWordPhrase(newSynonym);
                        // The new group was appended last, so choosing the last index selects it.
                        // Setting the index in code doesn't raise SelectedIndexChanged.
                        lstSynonyms.SelectedIndex = lstSynonyms.Items.Count - 1;
                    }
                    catch (ExceptioinSynonymTs exTs)
                    {
                        lblError.Text = exTs.Message;
                    }
                    catch (Exception ex)
                    {
                        lblError.Text = ex.Message;
                    }
                }
                else
                {
                    lblError.Text = "The synonym exist";
                }
                txtNewSynonymName.Focus();
            }
            else
            {
                lblError.Text = "You must enter the name of the synonym";
            }
        }

        /// <summary>
        /// Deletes the selected group from the model, rebinds the list, and then keeps the same
        /// position selected, moving it back if it now runs past the end. For example, with three
        /// groups and index 2 deleted, two remain, so 2 becomes 1. Deleting the only group gives
        /// -1, which leaves nothing selected.
        /// </summary>
        protected void cmdDelteSynonymName_Click(object sender, EventArgs e)
        {
            if (!(lstSynonyms.SelectedIndex < 0))
            {
                string sSynonymName = lstSynonyms.SelectedItem.Value;
                if (mSidThesaurus.DeletepSynonymsByName(sSynonymName))
                {
                    // The index is saved before the list changes, because the rebind in
                    // LoadSynonyms resets the selection.
                    int index = lstSynonyms.SelectedIndex;
                    
                    lstSynonyms.Items.Remove(sSynonymName);
                    lblError.Text = string.Empty;
                    txtNewSynonymName.Focus();

                    // LoadSynonyms also clears the word list, so no words are shown for the group
                    // that ends up selected.
                    LoadSynonyms();
                    if (!(index < lstSynonyms.Items.Count)){
                        index = lstSynonyms.Items.Count - 1;
                    }
                    lstSynonyms.SelectedIndex = index;
                }
                else
                {
                    lblError.Text = "The synonym not exist";
                }
            }
            else
            {
                lblError.Text = "You must select the name of the synonym";
            }
        }
        #endregion Synonym Handlers

        #region Replacement Handler
        /// <summary>
        /// Works like cmdNewSynonymName_Click: a replacement entry is created under the entered
        /// name, and the name is added as its first pattern word. A null result is reported as "the
        /// entry already exists".
        /// </summary>
        protected void cmdNewReplacemntName_Click(object sender, EventArgs e)
        {
            if (!(txtNewReplacemntName.Text.Equals(string.Empty)))
            {
                string sNewReplacemntName = "Name: " + txtNewReplacemntName.Text;
                ReplacementTs newRep = mSidThesaurus.CreateNewReplacement(txtNewReplacemntName.Text);
                if (newRep != null)
                {
                    try
                    {
                        // Any exception from AddPatternWord goes to the catch blocks below, and
                        // only its message is shown.
                        newRep.AddPatternWord(txtNewReplacemntName.Text);
                        lstReplacement.Items.Add(new ListItem(sNewReplacemntName, txtNewReplacemntName.Text));
                        lstPattern.Items.Add(new ListItem(txtNewReplacemntName.Text, txtNewReplacemntName.Text));

                        lblError.Text = string.Empty;
                        txtNewReplacemntName.Text = string.Empty;
                        LoadRepPatternAndSubstitution(newRep);
                        // Selects the entry just added, which is the last item in the list.
                        lstReplacement.SelectedIndex = lstReplacement.Items.Count - 1;
                    }
                    catch (ExceptioinReplacementTs exTs)
                    {
                        lblError.Text = exTs.Message;
                    }
                    catch (Exception ex)
                    {
                        lblError.Text = ex.Message;
                    }
                }
                else //If the is null
                {
                    lblError.Text = "The replacemnt exist";
                }
                txtNewReplacemntName.Focus();
            }
            else
            {
                lblError.Text = "You must enter the name of the Replacemnt";
            }
        }

        /// <summary>
        /// Removes the selected replacement from the model and rebinds the list. It then selects
        /// the same position, or the last item if that position is past the end, or nothing if the
        /// list is empty.
        /// </summary>
        protected void cmdDeleteReplacemntName_Click(object sender, EventArgs e)
        {
            if (!(lstReplacement.SelectedIndex < 0))
            {
                string sReplacemntName = lstReplacement.SelectedItem.Value;
                if (mSidThesaurus.DeleteReplacementByName(sReplacemntName))
                {
                    int index = lstReplacement.SelectedIndex;
                    
                    lstReplacement.Items.Remove(lstReplacement.SelectedItem);
                    lblError.Text = string.Empty;
                    txtNewReplacemntName.Focus();
                    
                    // The rebind also clears the pattern and substitution lists.
                    LoadReplacements();
                    if (!(index < lstReplacement.Items.Count))
                    {
                        index = lstReplacement.Items.Count - 1;
                    }

                    lstReplacement.SelectedIndex = index;
                }
                else
                {
                    lblError.Text = "The replacement not exist";
                }
            }
            else
            {
                lblError.Text = "You must select the name of the Replacemnt";
            }
        }


        #endregion Replacement Handler

        #region Word Synonym Handler

        /// <summary>
        /// Adds a word to the group selected in lstSynonyms, found by its selected value. A blank
        /// text box and a missing selection each give their own message. A rule broken in
        /// AddSynonyms shows up as ExceptioinSynonymTs, and its message is displayed.
        /// </summary>
        protected void cmdNewSynonym_Click(object sender, EventArgs e)
        {
            if (!(txtNewSynonym.Text.Equals(string.Empty)))
            {
                if (!(lstSynonyms.SelectedIndex < 0))
                {
                   string sNewSynonym = txtNewSynonym.Text;
                    SynonymTs mNewSynonyms = mSidThesaurus.GetSynonymByName(lstSynonyms.SelectedValue);
                   try
                   {
                       mNewSynonyms.AddSynonyms(txtNewSynonym.Text);
                       lstWordSynonyms.Items.Add(new ListItem(sNewSynonym, txtNewSynonym.Text));

                       lblError.Text = string.Empty;
                       txtNewSynonym.Text = string.Empty;

                       txtNewSynonym.Focus();
                       // Reloads the words from the model. This replaces the item added just
                       // before it, so the list matches what the group really holds.
                       LoadSynonymWordPhrase(mNewSynonyms);
                   }
                   catch (ExceptioinSynonymTs ex)
                   {
                       lblError.Text = ex.Message;
                   }
                   catch (Exception ex)
                   {
                       lblError.Text = ex.Message;
                   }
                }
                else
                {
                    lblError.Text = "You must select a synonym name";
                    lstSynonyms.Focus();
                }
                
            }
            else
            {
                lblError.Text = "You must select a word or phrase";
            }

        }

        /// <summary>
        /// The word to delete comes from lstWordSynonyms, and the group comes from the selection in
        /// lstSynonyms. After the model is updated, the list is rebuilt and the last word is
        /// selected. If no words remain, the index is -1 and nothing is selected.
        /// </summary>
        protected void cmdDeleteSynonym_Click(object sender, EventArgs e)
        {
            if (!(lstWordSynonyms.SelectedIndex < 0))
            {
                string sSynonymName = lstSynonyms.SelectedItem.Value;
                SynonymTs mDeleteWordSynonym = mSidThesaurus.GetSynonymByName(sSynonymName);
                 if (mDeleteWordSynonym != null)
                 {
                     string sWordDelete = lstWordSynonyms.SelectedItem.Value;
                     try
                     {
                         // The model is changed first. If it throws, the catch blocks below show
                         // the message, and the list keeps the word.
                         mDeleteWordSynonym.DeleteSynonyms(sWordDelete);
                         lstWordSynonyms.Items.Remove(sSynonymName);

                         lblError.Text = string.Empty;
                         txtNewSynonym.Focus();

                         LoadSynonymWordPhrase(mDeleteWordSynonym);
                         lstWordSynonyms.SelectedIndex = lstWordSynonyms.Items.Count - 1;
                     }
                     catch (ExceptioinSynonymTs ex)
                     {
                         lblError.Text = ex.Message;
                     }
                     catch (Exception ex)
                     {
                         lblError.Text = ex.Message;
                     }
                 }
                 else
                 {
                     lblError.Text = "The synonym not exist";
                 }
            }
            else
            {
                lblError.Text = "You must select a word or phrase";
            }
         }

        #endregion Word Synonym Handler

        #region Word Replacement Handler
        /// <summary>
        /// Adds a pattern word to the replacement selected in lstReplacement. The pattern list is
        /// then reloaded from the model, and the last pattern, the one just added, is selected.
        /// </summary>
        protected void cmdNewPattern_Click(object sender, EventArgs e)
        {
            if (!(txtNewPattern.Text.Equals(string.Empty)))
            {
                if (!(lstReplacement.SelectedIndex < 0))
                {
                   string sNewPattern = txtNewPattern.Text;
                   ReplacementTs mNewPattern = mSidThesaurus.GetReplacementByName(lstReplacement.SelectedValue);
                   try
                   {
                       mNewPattern.AddPatternWord(txtNewPattern.Text);
                       lstPattern.Items.Add(new ListItem(sNewPattern, txtNewPattern.Text));

                       lblError.Text = string.Empty;
                       txtNewPattern.Text = string.Empty;

                       txtNewPattern.Focus();
                       LoadRepPatternAndSubstitution(mNewPattern);
                       lstPattern.SelectedIndex = lstPattern.Items.Count - 1;
                   }
                   catch (ExceptioinReplacementTs ex)
                   {
                       lblError.Text = ex.Message;
                   }
                   catch (Exception ex)
                   {
                       lblError.Text = ex.Message;
                   }
                }
                else
                {
                    lblError.Text = "You must select a replacement name";
                    lstReplacement.Focus();
                }

            }
            else
            {
                lblError.Text = "You must enter a new pattern";
            }
        }

        /// <summary>
        /// Deletes the selected pattern word from its replacement. The lists are reloaded, and the
        /// selection is clamped the same way as in the replacement delete: the old index if still
        /// in range, otherwise the last item, or -1 when empty.
        /// </summary>
        protected void cmdDeletecmdNewPattern_Click(object sender, EventArgs e)
        {
            if (!(lstPattern.SelectedIndex < 0))
            {
                string sReplacementName = lstReplacement.SelectedItem.Value;
                ReplacementTs mDeletePattern = mSidThesaurus.GetReplacementByName(sReplacementName);
                try
                {
                    // The index is saved before LoadRepPatternAndSubstitution clears the list and
                    // loses the selection.
                    int index = lstPattern.SelectedIndex;
                    string sWordDelete = lstPattern.SelectedItem.Value;
                    mDeletePattern.DeletePatternWord(sWordDelete);
                    lstPattern.Items.Remove(lstPattern.SelectedItem);

                    lblError.Text = string.Empty;
                    txtNewPattern.Focus();

                    LoadRepPatternAndSubstitution(mDeletePattern);
                    if (!(index < lstPattern.Items.Count))
                    {
                        index = lstPattern.Items.Count - 1;
                    }
                    lstPattern.SelectedIndex = index;

                }
                catch (ExceptioinReplacementTs ex)
                {
                    lblError.Text = ex.Message;
                }
                catch (Exception ex)
                {
                    lblError.Text = ex.Message;
                }
            }
            else
            {
                lblError.Text = "You must select a pattern";
            }
        }

        /// <summary>
        /// Adds a substitution word to the selected replacement and reloads both child lists from
        /// the model. Unlike adding a pattern, it doesn't select the new item afterwards.
        /// </summary>
        protected void cmdNewSubstitution_Click(object sender, EventArgs e)
        {
            if (!(txtNewSubstitution.Text.Equals(string.Empty)))
            {
                if (!(lstReplacement.SelectedIndex < 0))
                {
                   string sNewSubstitution = txtNewSubstitution.Text;
                   ReplacementTs mNewSubstitution = mSidThesaurus.GetReplacementByName(lstReplacement.SelectedValue);
                   try
                   {
                       mNewSubstitution.AddSubstitutionWord(txtNewSubstitution.Text);
                       lstSubstitution.Items.Add(new ListItem(sNewSubstitution, txtNewSubstitution.Text));

                       lblError.Text = string.Empty;
                       txtNewSubstitution.Text = string.Empty;

                       txtNewSubstitution.Focus();
                       LoadRepPatternAndSubstitution(mNewSubstitution);
                   }
                   catch (ExceptioinReplacementTs ex)
                   {
                       lblError.Text = ex.Message;
                   }
                   catch (Exception ex)
                   {
                       lblError.Text = ex.Message;
                   }
                }
                else
                {
                    lblError.Text = "You must select a replacement name";
                    lstReplacement.Focus();
                }

            }
            else
            {
                lblError.Text = "You must select a substitution";
            }
        }

        /// <summary>
        /// Removes the selected substitution word from the model, reloads both child lists, and
        /// selects the last substitution left, or nothing if the list is empty.
        /// </summary>
        protected void cmdDeleteSubstitution_Click(object sender, EventArgs e)
        {
            if (!(lstSubstitution.SelectedIndex < 0))
            {
                string sReplacementName = lstReplacement.SelectedItem.Value;
                ReplacementTs mDeleteSubstitution = mSidThesaurus.GetReplacementByName(sReplacementName);
                try
                {
                    string sWordDelete = lstSubstitution.SelectedItem.Value;
                    // A rule broken in DeleteSubstitutionWord shows up as ExceptioinReplacementTs,
                    // whose message is displayed by the first catch block.
                    mDeleteSubstitution.DeleteSubstitutionWord(sWordDelete);
                    lstSubstitution.Items.Remove(lstSubstitution.SelectedItem);

                    lblError.Text = string.Empty;
                    txtNewSubstitution.Focus();
                    LoadRepPatternAndSubstitution(mDeleteSubstitution);
                    lstSubstitution.SelectedIndex = lstSubstitution.Items.Count - 1;

                }
                catch (ExceptioinReplacementTs ex)
                {
                    lblError.Text = ex.Message;
                }
                catch (Exception ex)
                {
                    lblError.Text = ex.Message;
                }
            }
            else
            {
                lblError.Text = "You must select a substitution";
            }
        }
        #endregion Word Replacement Handler
    }
}
