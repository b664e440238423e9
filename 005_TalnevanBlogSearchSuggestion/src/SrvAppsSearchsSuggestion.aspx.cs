/*
 * Central-administration page that lists, in a grid, the search service applications belonging to
 * one search service of the farm. A dropdown offers every search service. The first load fills the
 * dropdown and shows the first service's applications. Changing the dropdown finds the service
 * with the chosen id and rebinds the grid. Each data row gets hover styling and an onclick that
 * passes the service id and the row's application id to the client function SelectSearchEngineID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.ApplicationPages;
using Microsoft.SharePoint.WebControls;
using Microsoft.Office.Server.Search.Administration;

namespace Talnevan.Blog.Search.Suggestion
{
    public class SrvAppsSearchsSuggestions : GlobalAdminPageBase
    {

        #region Members

        private SPFarm mFarm;
        private IEnumerable<SearchServiceApplication> mListSearchApps;
        private IEnumerable<SearchService> mListSearchServices;
        /// <summary>
        /// RowCreated writes this service's id into every row, so it must be set before LoadGrid
        /// binds.
        /// </summary>
        private SearchService mSearchSvcSelected;

        protected SPGridView lSpGridSuggestion;
        protected DropDownList mDdlSearchService;

        #endregion

        #region Events

        #region Page

        protected void Page_Load(object sender, EventArgs e)
        {
            mFarm = SPFarm.Local;

            if (!Page.IsPostBack)
            {
                LoadSerachService();

                // The grid starts on the first search service in the farm, matching the first
                // dropdown entry; with none present the grid is bound to nothing and stays empty.
                mSearchSvcSelected = mFarm.Services.OfType<SearchService>().FirstOrDefault();
                if (mSearchSvcSelected != null)
                {
                    mListSearchApps = mSearchSvcSelected.SearchApplications.OfType<SearchServiceApplication>();
                }

                LoadGrid();
            }
        }

        #endregion

        #region DDL - Search Service

        /// <summary>
        /// Dropdown values come from Id.ToString() in LoadSerachService, so comparing against
        /// Id.ToString() here uses the same format. If no service matches, nothing is rebound.
        /// </summary>
        protected void ddlSearchSvc_SelectedIndexChanged(object sender, EventArgs e)
        {
            string lSelected = mDdlSearchService.SelectedValue;

            foreach (SearchService lSvc in mFarm.Services.OfType<SearchService>())
            {
                if (lSvc.Id.ToString() == lSelected)
                {
                    mSearchSvcSelected = lSvc;

                    LoadSearchServiceApplication();

                    LoadGrid();
                    break;
                }
            }
        }

        #endregion

        #region Grid

        /// <summary>
        /// Only data rows get the handlers. Header and footer rows are left alone.
        /// </summary>
        protected void lSpGridSuggestion_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "this.className='ms-selectednav';this.style.cursor='pointer';");

                // RowIndex is zero-based, so RowIndex 1 gives 2 % 2 == 0. The second, fourth and
                // later even-numbered rows restore the alternating style on mouse-out, and the
                // others clear their class.
                if ((e.Row.RowIndex + 1) % 2 == 0)
                {
                    e.Row.Attributes.Add("onmouseout", "this.className='ms-alternatingstrong';this.style.cursor='default'");
                }
                else
                {
                    e.Row.Attributes.Add("onmouseout", "this.className='';this.style.cursor='default'");
                }

                string lIdSearchService;
                string lIdSearchServiceApplication;

                lIdSearchService = this.mSearchSvcSelected.Id.ToString();
                // The cast holds because the grid is bound to mListSearchApps, a sequence of
                // SearchServiceApplication.
                lIdSearchServiceApplication = ((SearchServiceApplication)e.Row.DataItem).Id.ToString();

                e.Row.Attributes.Add("onclick", "javascript:SelectSearchEngineID('" + lIdSearchService + "','" + lIdSearchServiceApplication + "')");
            }
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Adds one item per search service, with the display name as text and the GUID string as
        /// value, in the farm's enumeration order.
        /// </summary>
        private void LoadSerachService()
        {
            mListSearchServices = mFarm.Services.OfType<SearchService>();
            ListItem lli = null;

            foreach (SearchService lSearchSvc in mListSearchServices)
            {
                lli = new ListItem(lSearchSvc.DisplayName, lSearchSvc.Id.ToString());

                mDdlSearchService.Items.Add(lli);
            }

        }

        private void LoadSearchServiceApplication()
        {
            mListSearchApps = mSearchSvcSelected.SearchApplications.OfType<SearchServiceApplication>();
        }

        /// <summary>
        /// mListSearchApps must be filled beforehand by Page_Load or LoadSearchServiceApplication.
        /// </summary>
        private void LoadGrid()
        {
            this.lSpGridSuggestion.DataSource = this.mListSearchApps;
            this.lSpGridSuggestion.DataBind();
        }
        #endregion
    }
}
