/*
 * Shows search results inside a SharePoint web part. It reads the search text from request key "k"
 * and the scope from "s", passes both to ConsultaDOM, and turns the returned ObjetoResultado list
 * into an HTML table. CreateChildControls does all the querying and builds the controls. Render
 * only adds the text of an exception caught there, then renders the child controls through the
 * base class.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI.WebControls;
using Talnevan.Blog.Search.Engine;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

namespace Talnevan.Blog.Search.UI.WebParts
{
    [Guid("44CBE633-A1A2-481e-9EEC-81E2C3F896B6")]
    public class WebPartResultadoSearch : Microsoft.SharePoint.WebPartPages.WebPart
    {
        /// <summary>
        /// Set only by the catch in CreateChildControls. Render writes it as encoded text ahead of
        /// the normal output.
        /// </summary>
        Exception mError = null;
        protected Label mLblResultado = null;

        ConsultaDOM mConsulta = null;
        string mAmbito = string.Empty;
        string mTxtBusqueda = string.Empty;
        List<Engine.Resultado.ObjetoResultado> mResultadoBusqueda = null;
        HtmlTable mTablaResultado = null;

        public WebPartResultadoSearch()
        {
        }

        /// <summary>
        /// A request value replaces the empty default only when it is non-empty. With no "k",
        /// mTxtBusqueda stays string.Empty and CreateChildControls shows the "enter text" label
        /// instead of querying.
        /// </summary>
        private void CargarQueryStringBusqueda()
        {
            if (!string.IsNullOrEmpty(HttpContext.Current.Request["k"]))
                this.mTxtBusqueda = HttpContext.Current.Request["k"];

            if (!string.IsNullOrEmpty(HttpContext.Current.Request["s"]))
                this.mAmbito = HttpContext.Current.Request["s"];
        }

        protected override void CreateChildControls()
        {
            try
            {
                CargarQueryStringBusqueda();

                mLblResultado = new Label();

                if (!mTxtBusqueda.Equals(string.Empty))
                {
                    mConsulta = new ConsultaDOM(mTxtBusqueda, mAmbito);
                    mResultadoBusqueda = mConsulta.GetResultadoBusquedaCol();
                    // A null list gives the "no results" label. An empty, non-null list still
                    // gives an empty table with no rows.
                    if (mResultadoBusqueda != null)
                    {
                        mTablaResultado = ArmarTablaResultado(mResultadoBusqueda);
                        this.Controls.Add(mTablaResultado);
                    }
                    else
                    {
                        mLblResultado.Text = "No hay resultados para su búsqueda";
                        this.Controls.Add(mLblResultado);
                    }
                }
                else
                {
                    mLblResultado.Text = "Debe Ingresar un texto para buscar";
                    this.Controls.Add(mLblResultado);
                }
                
            }
            catch (Exception ex)
            {
                // The exception is kept rather than rethrown, so the page keeps rendering.
                // Controls already added before the failure stay in place, and
                // base.CreateChildControls below still runs.
                this.mError = ex;
            }
            base.CreateChildControls();
        }

        /// <summary>
        /// Each result adds two rows, each with one cell: a title row whose link points to Path,
        /// and a description row whose cell takes Description as raw HTML. For example, 3 results
        /// give 6 rows, alternating srch-Title and srch-Description.
        /// </summary>
        private HtmlTable ArmarTablaResultado(List<Engine.Resultado.ObjetoResultado> pResultadoBusqueda)
        {
            HtmlTableRow tableRow = null;
            HtmlTableCell headerCell = null;

            HtmlTable tableResultado = new HtmlTable();
            tableResultado.Attributes.Add("class", "srch-results");

            foreach (Engine.Resultado.ObjetoResultado res in pResultadoBusqueda)
            {
                tableRow = new HtmlTableRow();
                headerCell = new HtmlTableCell();

                HtmlAnchor myAnchor = new HtmlAnchor();
                myAnchor.HRef = res.Path;
                myAnchor.InnerText = res.Title;
                myAnchor.Target = "blank";
                headerCell.Controls.Add(myAnchor);
                headerCell.Attributes.Add("class", "srch-Title");
                tableRow.Controls.Add(headerCell);
                tableResultado.Controls.Add(tableRow);

                tableRow = new HtmlTableRow();
                headerCell = new HtmlTableCell();
                headerCell.InnerHtml = res.Description;
                headerCell.Attributes.Add("class", "srch-Description");
                tableRow.Controls.Add(headerCell);
                tableResultado.Controls.Add(tableRow);
            }

            return tableResultado;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (this.mError != null)
            {
                // The text from ToString carries the exception's message and stack trace. Encoding
                // it makes any markup inside show as literal text.
                writer.WriteEncodedText(this.mError.ToString());
            }

            base.Render(writer);
        }
    }
}
