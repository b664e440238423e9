/*
 * Central-administration page that shows and edits the "always suggest" query-suggestion phrases
 * of one search service application in the farm. The first load picks the farm's first search
 * service and that service's first search application, stores their ids in hidden fields, and
 * binds the grid to the phrase list for the current web's UI language. Client script calls
 * SendSuggestionToTheServer with a ":|"-joined string. RaiseCallbackEvent parses that string into
 * an Operation, reloads the service and application from the ids it carries, and applies the
 * change. GetCallbackResult then returns the selected ids and names, or rethrows an error stored
 * by the first step. A postback whose event argument is "ReloadUpdatePanelGrid" rebinds the grid
 * from the hidden-field ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.ApplicationPages;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.Office.Server.Search.Administration;
using Microsoft.SharePoint;
using Talnevan.Blog.Search.Suggestion.Operations;

namespace Talnevan.Blog.Search.Suggestion
{
    public class AddSuggestions : GlobalAdminPageBase, ICallbackEventHandler
    {
        #region Members

        /// <summary>
        /// Set at the start of every Page_Load; both Load methods read its Services, so it must be
        /// assigned before either runs.
        /// </summary>
        private SPFarm mFarm;
        private Microsoft.Office.Server.Search.Administration.SearchService mSearchSvcSelected;        
        private SearchServiceApplication mSearchAppSelected;
        private Ranking mRanking;

        /// <summary>
        /// Rebuilt by CreateLanguagePhraseList. The grid binding and the add and delete operations
        /// all work on this list.
        /// </summary>
        private LanguageResourcePhraseList mLanguagePhraseList;
        /// <summary>
        /// Set in RaiseCallbackEvent and read in GetCallbackResult, carrying the parsed request
        /// between the two steps of one callback.
        /// </summary>
        private Operation mOpreationToExec;
        /// <summary>
        /// Holds the message of an exception caught in RaiseCallbackEvent so that GetCallbackResult
        /// can rethrow it.
        /// </summary>
        private string mMsgError = string.Empty;
        private bool mError = false;

        protected SPGridView lSpGridSuggestion;
        protected Label lblSearchApp;
        /// <summary>
        /// Holds the selected application's GUID as a string. LoadSearchServiceApplication
        /// refreshes it, and the reload postback reads it back.
        /// </summary>
        protected HiddenField mIdAppSelected;
        protected HiddenField mIdSeachSvcSelected;

        #endregion

        #region Page

        #region LoadRibbon
        protected override void OnPreRender(EventArgs e)
        {
            // Runs on every request, postback or not, so the custom tab is set up each time the
            // page renders.
            LoadAndActivateRibbonContextualTab();
            base.OnPreRender(e);
        }

        private void LoadAndActivateRibbonContextualTab()
        {
            // GetCurrent yields null when the page has no ribbon; in that case the tab setup is
            // skipped entirely.
            SPRibbon lReb = SPRibbon.GetCurrent(this.Page);

            if (lReb != null)
            {
                ScriptLink.RegisterScriptAfterUI(this.Page, "SP.Ribbon.js", false, true);
                var result = lReb.FindControl("Talnevan.Blog.Search.Suggestion.NewSuggestion");

                // The tab must be made available, its contextual group made visible and it set as
                // the initial tab, so the ribbon opens on it.
                lReb.MakeTabAvailable("Talnevan.Blog.Search.Suggestion.Tab");

                lReb.MakeContextualGroupInitiallyVisible("Talnevan.Blog.Search.Suggestion.Groups", String.Empty);
                lReb.SetInitialTabId("Talnevan.Blog.Search.Suggestion.Tab", String.Empty);
                lReb.CommandUIVisible = true;
            }
        }
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            #region JS for CallBackHandler for Ajax

            //We get the Scriptmanager class for operating with ajax requests.
            ClientScriptManager scriptManager = Page.ClientScript;

            //Here we define the "event" that is hadled at the client-side by the client callback mechanism and raises the actual callback event for the server side handling.
            string cbReference = scriptManager.GetCallbackEventReference(
              this, "arg", "GetResultSuggestion", "context", "GetResultSuggestionError", false);

            //This will define a script that when the SendSuggestionToTheServer() function is called, 
            //it will run the client-side callback mechanism registering the code in cbReference above.
            string callbackScript = "function SendSuggestionToTheServer(arg, context) {" + cbReference + "; }";


            //Finally, register the client-side script inside the client callback mechanism.
            scriptManager.RegisterClientScriptBlock(
              this.GetType(), "SendSuggestionToTheServer", callbackScript, true);

            #endregion

            // Must come before any Load method, including those run later by the callback handlers
            // in this same request.
            mFarm = SPFarm.Local;

            #region Page Init
            // On the first GET, empty ids make both loaders fall back to the first service and
            // application found.
            if (!Page.IsPostBack)
            {
                LoadSearchService(string.Empty);

                LoadSearchServiceApplication(string.Empty);
                
                LoadGrid();
            }
            // A client-raised postback with this argument rebuilds the grid from the ids kept in
            // the hidden fields, so it reflects changes made through callbacks.
            if (Request.Form["__EVENTARGUMENT"] != null && Request.Form["__EVENTARGUMENT"].Equals("ReloadUpdatePanelGrid"))
            {
                //We load the value of the Hidden Fields to load the values in the Controls
                this.LoadSearchService(mIdSeachSvcSelected.Value);
                this.LoadSearchServiceApplication(this.mIdAppSelected.Value);
                this.LoadGrid();
            }
            #endregion

        }
        #endregion

        #region Methods

        #region Controls - Load

        /// <summary>
        /// An empty pId picks the farm's first search service; otherwise pId must be a GUID string.
        /// new Guid throws on a malformed value, and First throws when no service matches. In a
        /// callback, either exception is caught by RaiseCallbackEvent. A farm with at least one
        /// search service is expected.
        /// </summary>
        private void LoadSearchService(string pId)
        {
            if (string.IsNullOrEmpty(pId))
            {
                mSearchSvcSelected = mFarm.Services.OfType<SearchService>().FirstOrDefault();
            }
            else
            {
                mSearchSvcSelected = mFarm.Services.OfType<SearchService>().Where(x => x.Id.Equals(new Guid(pId))).First();
            }

            //We Save the Id of the Search Service Selected
            this.mIdSeachSvcSelected.Value = mSearchSvcSelected.Id.ToString();
            
        }

        /// <summary>
        /// Works like LoadSearchService but searches only the applications of the service already
        /// in mSearchSvcSelected, so LoadSearchService must run first. Besides storing the id, it
        /// writes both display names into the label.
        /// </summary>
        private void LoadSearchServiceApplication(string pId)
        {
            if (string.IsNullOrEmpty(pId))
            {
                mSearchAppSelected = mSearchSvcSelected.SearchApplications.OfType<SearchServiceApplication>().FirstOrDefault();
            }
            else
            {
                mSearchAppSelected = mSearchSvcSelected.SearchApplications.OfType<SearchServiceApplication>().Where(x => x.Id.Equals(new Guid(pId))).First();
            }

            //We Save the Id of the Search Application Selected
            this.mIdAppSelected.Value = mSearchAppSelected.Id.ToString();
            
            //Label with information
            this.lblSearchApp.Text = "Search Service: " + mSearchSvcSelected.DisplayName + " => Service Application: " + mSearchAppSelected.DisplayName;
        }

        /// <summary>
        /// Reads the language resources of the selected application, indexed by the current web's
        /// UI culture LCID (for example 1033 for English, United States). From those it takes the
        /// always-suggest list, so phrases are per application and per language.
        /// </summary>
        private void CreateLanguagePhraseList()
        {
            mRanking = new Ranking(mSearchAppSelected);
            mLanguagePhraseList = mRanking.LanguageResources[Microsoft.SharePoint.SPContext.Current.Web.UICulture.LCID].QuerySuggestionsAlwaysSuggestList;
        }

        /// <summary>
        /// Rebuilds the list on every call, so the service and application must already be loaded
        /// for the intended ids.
        /// </summary>
        private void LoadGrid()
        {
            CreateLanguagePhraseList();
            lSpGridSuggestion.DataSource = mLanguagePhraseList;
            lSpGridSuggestion.DataBind();
        }
        #endregion

        #region ICallBackEventArgs

        /// <summary>
        /// Called after RaiseCallbackEvent. All four known operations return the same
        /// "serviceId:|serviceName:|appId:|appName" string, using the separator Operation parses,
        /// so the client can split it the same way. An unknown operation name returns an empty
        /// string.
        /// </summary>
        public string GetCallbackResult()
        {            
            string lResp = string.Empty;

            try
            {
                if (!this.mError)
                {
                    if (this.mOpreationToExec.NameOperation.Equals("changedSvcApp"))
                    {
                        #region Change ID and Name Service Application
                        // For example "<service GUID>:|Search Service:|<app GUID>:|Search App".
                        lResp = mSearchSvcSelected.Id + ":|" + mSearchSvcSelected.DisplayName + ":|" + mSearchAppSelected.Id + ":|" + mSearchAppSelected.DisplayName;
                        #endregion
                    }
                    else if (this.mOpreationToExec.NameOperation.Equals("addWord"))
                    {
                        #region Add Word - Id and Name 
                        lResp = mSearchSvcSelected.Id + ":|" + mSearchSvcSelected.DisplayName + ":|" + mSearchAppSelected.Id + ":|" + mSearchAppSelected.DisplayName;
                        #endregion
                    }
                    else if (mOpreationToExec.NameOperation.Equals("deleteWord"))
                    {
                        #region Delete Word - Id and Name
                        lResp = mSearchSvcSelected.Id + ":|" + mSearchSvcSelected.DisplayName + ":|" + mSearchAppSelected.Id + ":|" + mSearchAppSelected.DisplayName;
                        #endregion
                    }
                    else if (this.mOpreationToExec.NameOperation.Equals("runJob"))
                    {
                        #region Run Job - Id and Name
                        lResp = mSearchSvcSelected.Id + ":|" + mSearchSvcSelected.DisplayName + ":|" + mSearchAppSelected.Id + ":|" + mSearchAppSelected.DisplayName;
                        #endregion
                    }
                }
                else
                {
                    // The flag is cleared before throwing so the error is reported once. The
                    // exception text then reaches the client error handler.
                    this.mError = false;
                    throw new Exception(this.mMsgError);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return lResp;
        }

        /// <summary>
        /// Any exception, including one from parsing, is stored rather than thrown. If parsing
        /// fails, mOpreationToExec stays unassigned, but mError is set, so GetCallbackResult never
        /// reads the operation. An operation name outside the four cases does nothing.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            try
            {
                this.mOpreationToExec = this.GetOperationFromArgument(eventArgument);

                switch (mOpreationToExec.NameOperation)
                {
                    case "changedSvcApp":
                        #region Change Service Application
                        this.ChangeSearachServiceApplication(mOpreationToExec);
                        #endregion
                        break;
                    case "addWord":
                        #region Add Word to Suggestion
                        this.AddWordToSuggestion(mOpreationToExec);
                        #endregion
                        break;
                    case "runJob":
                        #region Run Job
                        this.RunJobSearch(mOpreationToExec);
                        #endregion
                        break;
                    case "deleteWord":
                        #region Delete Word from Suggestion
                        this.DelteWordPhrase(mOpreationToExec);
                        #endregion
                        break;
                }
            }
            catch (Exception ex)
            {
                this.mError = true;
                this.mMsgError = ex.Message;
            }
        }

        /// <summary>
        /// ArgOne is the search service id and ArgTwo is the application id, the same order used by
        /// every operation here.
        /// </summary>
        private void ChangeSearachServiceApplication(Operation pOperation)
        {
            LoadSearchService(pOperation.ArgOne);
            LoadSearchServiceApplication(pOperation.ArgTwo);
            LoadGrid();
        }

        /// <summary>
        /// ArgThree carries the phrase. The list is rebuilt only after the application is loaded,
        /// so the phrase goes to the chosen application in the current UI language. The empty
        /// second value matches the empty second part of the PhraseKey used by DelteWordPhrase.
        /// </summary>
        private void AddWordToSuggestion(Operation pOperation)
        {
            LoadSearchService(pOperation.ArgOne);
            LoadSearchServiceApplication(pOperation.ArgTwo);

            this.CreateLanguagePhraseList();

            this.mLanguagePhraseList.AddPhrase(pOperation.ArgThree, string.Empty);
        }

        private void RunJobSearch(Operation pOperation)
        {
            LoadSearchService(pOperation.ArgOne);
            LoadSearchServiceApplication(pOperation.ArgTwo);

            // Looks up the service's job definition by this exact name and runs it immediately
            // instead of waiting for its schedule.
            SPJobDefinition job = this.mSearchSvcSelected.JobDefinitions.Where(x => x.Name == "Prepare query suggestions").FirstOrDefault();
            job.RunNow();
        }

        /// <summary>
        /// Does nothing unless the grid has a selected row. The phrase is taken from the text of
        /// that row's first cell and looked up with an empty second key part, matching how
        /// AddWordToSuggestion adds phrases.
        /// </summary>
        private void DelteWordPhrase(Operation pOperation)
        {
            if (lSpGridSuggestion.SelectedRow != null)
            {
                //Load the Search Service and Service Application selected in the controlls depending the Ids recieved from jquery.
                LoadSearchService(pOperation.ArgOne);
                LoadSearchServiceApplication(pOperation.ArgTwo);

                string lPhraseToDelete = this.lSpGridSuggestion.SelectedRow.Cells[0].Text;
                //Create the Word Phrase List
                CreateLanguagePhraseList();

                LanguageResourcePhrase lLangResource = mLanguagePhraseList[new PhraseKey(lPhraseToDelete, string.Empty)];
                lLangResource.Delete();
            }
        }
        #endregion

        #region Operation - Class Generation

        /// <summary>
        /// A string without at least two ":|"-separated parts makes the Operation constructor throw
        /// here.
        /// </summary>
        private Operation GetOperationFromArgument(string pArg)
        {
            return new Operation(pArg);
        }

        #endregion



        #endregion

    }
}
