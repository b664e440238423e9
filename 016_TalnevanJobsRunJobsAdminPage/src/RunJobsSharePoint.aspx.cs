using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.ApplicationPages;
using Microsoft.SharePoint.ApplicationPages.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.Administration;

namespace Talnevan.Jobs.RunJobs.AdminPage
{
    /// <summary>
    /// Clase de la página de administración que lista los jobs.
    /// </summary>
    public class RunJobsSharePoint : OperationsLandingPage
    {
        /// <summary>
        /// Null until CurrentView first reads the query string, so the "View" parameter is parsed
        /// at most once per request.
        /// </summary>
        private JobSelectionMode? m_currentView;
        protected Microsoft.SharePoint.WebControls.Menu MenuViewSelector;
        protected ServiceSelector ServiceSelector;
        protected WebApplicationSelector WebApplicationSelector;
        protected AdministrationDataSourceControl JobDefinitionsDS;
        protected HtmlForm form1;

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public RunJobsSharePoint()
        {
            m_currentView = null;
        }

        /// <summary>
        /// Corre en el evento Load de la página *aspx
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Labels the view menu with the selected mode; an enum value outside the three cases
            // leaves the menu text unchanged.
            switch (CurrentView)
            {
                case JobSelectionMode.All:
                    MenuViewSelector.Text = "All";
                    break;
                case JobSelectionMode.Service:
                    MenuViewSelector.Text = "Service";
                    break;
                case JobSelectionMode.WebApplication:
                    MenuViewSelector.Text = "WebApplication";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Permite obtener la url del job desde los parametros del grid.
        /// </summary>
        /// <param name="pPath"> job path url and id guid</param>
        /// <returns> url with id of job</returns>
        public string GetUrlJob(string pPath)
        {
            // Splits on every '=', so the value returned is the text between the first and second
            // '='; with no '=' in the path, index 1 throws IndexOutOfRangeException.
            string[] vText = pPath.Split(new char[] { '=' });

            return vText[1];
        }

        /// <summary>
        /// Permite obtener la opción de seleccionada del menú
        /// </summary>
        protected JobSelectionMode CurrentView
        {
            get
            {
                if (!m_currentView.HasValue)
                {
                    // A missing or empty "View" parameter means All; any other value must name a
                    // JobSelectionMode member, compared without case.
                    string view = base.Request.QueryString["View"];
                    if (string.IsNullOrEmpty(view))
                    {
                        m_currentView = JobSelectionMode.All;
                    }
                    else
                    {
                        // Enum.Parse throws ArgumentException for an unknown name, so a bad "View"
                        // value fails the request instead of falling back to All.
                        m_currentView = (JobSelectionMode)Enum.Parse(typeof(JobSelectionMode), view, true);
                    }
                }
                return m_currentView.Value;
            }
        }

        /// <summary>
        /// Corren en el evento Rendering de la página *aspx
        /// Permite renderizar los controles deacuerdo a la opción seleccioanda del menú ( All, Service,WebApplication).
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Visibility is set at render time, after postback events, so at most one selector
            // shows and only for its own mode.
            WebApplicationSelector.Visible = CurrentView == JobSelectionMode.WebApplication;
            ServiceSelector.Visible = CurrentView == JobSelectionMode.Service;

            // Call base class method to ensure rendering occurs
            // as part of control life cycle.  
            base.Render(writer);

        }
    }
}
