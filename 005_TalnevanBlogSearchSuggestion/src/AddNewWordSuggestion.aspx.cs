/*
 * Code-behind for a central-administration page. The page has no load logic of its own.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.ApplicationPages;

namespace Talnevan.Blog.Search.Suggestion
{
    public class AddNewWordSuggestions : GlobalAdminPageBase
    {
        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        #endregion

    }
}
