/*
 * A SharePoint web part that shows a map user control bound to a list chosen in the web part's
 * settings. Setting the list name checks that the list in the current web has the map content
 * type, and throws if it does not. On load, the web part forces child control creation, which
 * loads the .ascx control and passes it the stored list name. An exception in either step sets an
 * error flag and replaces the child controls with the exception message.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.ComponentModel;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI;
using System.Runtime.InteropServices;
using System.Web.Compilation;

namespace Talnevan.Blog.VirtualEarth.WSP
{
    [Guid("87889481-C805-4e82-8314-6EF798A7C32E")]
    public class TalnevanBlogVirtualEarthWebPart : Microsoft.SharePoint.WebPartPages.WebPart
    {

        #region Properties

        [WebBrowsable(true),
                Personalizable(true),
                Category("Talnevan Blog"),
                WebDisplayName("List Map"),
                DisplayName("List Map"),
                Description("The list must has associated the content type TalnevanVirtualEarthMap")]
        public string NombreLista
        {
            get { return mNombreLista; }
            set
            {
                // A null value fails at ToString before any list lookup, so the field keeps its
                // previous name.
                if (CheckListImplementContentType(value.ToString()))
                {
                    mNombreLista = value;
                }
                else
                {
                    throw new Exception("The list " + value.ToString() + " hasn't associated the content type TalnevanVirtualEarthMap");
                }
            }
        }
        #endregion

        /// <summary>
        /// True only when the list named in the current web carries the
        /// "Talnevan.Blog.VirtualEarthMap" content type.
        /// </summary>
        private bool CheckListImplementContentType(string pNombreLista)
        {
            bool blExito = false;
            //accedo a la lista seleccionada
            SPList lLista = SPContext.Current.Web.Lists[pNombreLista];
            //miro si tiene asociado el content type de virtual
            if (lLista.ContentTypes["Talnevan.Blog.VirtualEarthMap"] != null)
            {
                blExito = true;
            }
            return blExito;
        }

        /// <summary>
        /// Once set, CreateChildControls and OnLoad skip their work, so the error message stays the
        /// only child control.
        /// </summary>
        private bool _error = false;

        private UI.UserControl.LocationsVirtualEarth lMapaUC = null;

        private string mNombreLista = String.Empty;

        public TalnevanBlogVirtualEarthWebPart()
        {
            // All lets an exported definition carry every personalizable property, NombreLista
            // included.
            this.ExportMode = WebPartExportMode.All;
        }

        void HandleException(Exception ex)
        {
            _error = true;
            // Clearing drops any partly built map control so only the message renders.
            this.Controls.Clear();
            this.Controls.Add(new LiteralControl(ex.Message));
        }

        protected override void CreateChildControls()
        {

            if (!_error)
            {
                try
                {
                    base.CreateChildControls();
                    lMapaUC = (UI.UserControl.LocationsVirtualEarth)
                        this.Page.LoadControl("/_layouts/Talnevan.Blog/UserControl/LocationsVirtualEarth.ascx");

                    // The control gets the name validated by the setter, or an empty string if
                    // none was ever set.
                    lMapaUC.NombreLista = mNombreLista;

                    this.Controls.Add(lMapaUC);
                }
                catch (System.Exception ex)
                {
                    HandleException(ex);
                }
            }

        }

        protected override void OnLoad(EventArgs e)
        {
            if (!_error)
            {
                try
                {
                    base.OnLoad(e);
                    // This runs CreateChildControls at most once per request, so the map control
                    // exists during Load.
                    this.EnsureChildControls();

                }
                catch (System.Exception ex)
                {
                    HandleException(ex);
                }
            }
        }

    }
}
