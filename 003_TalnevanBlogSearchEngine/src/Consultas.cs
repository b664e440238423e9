using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Office.Server.Search.Query;
using System.Data;
using System.Xml;
using Microsoft.Office.Server;
using Talnevan.Blog.Search.Engine.Resultado;
using Microsoft.SharePoint;

namespace Talnevan.Blog.Search.Engine
{
    /// <summary>
    /// Consulta DOM hacene de moss search.
    /// </summary>
    public class ConsultaDOM 
    {
        #region Atributos de la clase
        /// <summary>
        /// Ambito donde se realiza la busqueda.
        /// </summary>
        private string mAmbito = string.Empty;

        /// <summary>
        /// Concepto de busqueda.
        /// </summary>
        private string mTxtBusqueda = string.Empty;

        /// <summary>
        /// Objeto de busqueda DOM.
        /// </summary>
        KeywordQuery lQueryMoss = null;

        /// <summary>
        /// Resultado de la busqueda.
        /// </summary>
        ResultTableCollection lResultadoBusqueda = null;

        #endregion

        #region Constructores

        /// <summary>
        /// sobre cargar el constructor de la clase.
        /// </summary>
        /// <param name="pTxtBusqueda">Concepto de busqueda</param>
        public ConsultaDOM(String pTxtBusqueda,string pAmbito)
        {
            mAmbito = pAmbito;
            mTxtBusqueda = pTxtBusqueda;
            // The query runs against the server context obtained by the name given here, not
            // against a site URL.
            lQueryMoss = new KeywordQuery(ServerContext.GetContext("SSPSidmossfa"));
		    
        }

        /// <summary>
        /// sobre cargar el constructor de la clase.
        /// </summary>
        /// <param name="pTxtBusqueda">Concepto de busqueda</param>
        public ConsultaDOM(String pTxtBusqueda, string pAmbito, string pSite)
        {
            mAmbito = pAmbito;
            mTxtBusqueda = pTxtBusqueda;
            // The keyword query is bound to the site collection at pSite instead of the named
            // server context.
            SPSite ss = new SPSite(pSite);
            lQueryMoss = new KeywordQuery(ss);

        }

        #endregion

        #region Metodos
        /// <summary>
        /// Permite devovler un resultado de busque de palabras claves de tipo xml.
        /// </summary>
        /// <returns>Objeto XmlNode contiene el resultado de la consulta.</returns>
        public XmlNode GetResultadoBusqueda() 
		{			
			XmlDocument lDocReturn = null;
			lQueryMoss.QueryText = ArmarConsulta();
            // The OR adds RelevantResults to whatever result types are already requested, so it
            // keeps them.
            lQueryMoss.ResultTypes |= ResultType.RelevantResults;
			lResultadoBusqueda = lQueryMoss.Execute();
			lDocReturn = new XmlDocument();
            // With zero rows the returned document is empty and has no root element, so callers
            // must check for that before reading nodes.
            if (lResultadoBusqueda[ResultType.RelevantResults].RowCount > 0)
			{
                lDocReturn.LoadXml(Utility.ReturnResultTableToXml(lResultadoBusqueda[ResultType.RelevantResults]));
			}
			return lDocReturn;
		}

        /// <summary>
        /// Permite devovler un resultado de busque de palabras claves de tipo collection.
        /// </summary>
        /// <returns>Objeto Collection que contiene el resultado de la consulta.</returns>
        public List<ObjetoResultado> GetResultadoBusquedaCol()
        {
            List<ObjetoResultado> lDocReturn = null;
            lQueryMoss.QueryText = ArmarConsulta();
            lQueryMoss.ResultTypes |= ResultType.RelevantResults;
            lResultadoBusqueda = lQueryMoss.Execute();
            // With zero rows this returns null rather than an empty list, so callers must check
            // for null.
            if (lResultadoBusqueda[ResultType.RelevantResults].RowCount > 0)
            {
                lDocReturn = Utility.ReturnResultTableToList(lResultadoBusqueda[ResultType.RelevantResults]);
            }
            return lDocReturn;
        }

        private String ArmarConsulta()
		{
			String lConsulta = string.Empty;
			lConsulta += mTxtBusqueda;
			// mAmbito must not be null here, because Equals is called on it.
			if (!mAmbito.Equals(string.Empty))
			{
				// With text ventas and scope Blogs the keyword query becomes: ventas
				// scope:"Blogs". An empty scope adds nothing, and a null scope throws on the
				// Equals call above.
				lConsulta +=  " scope:\""+ mAmbito +"\"";
			}
			return lConsulta;
		}
        #endregion
    }

    internal class Utility
    {
        internal static List<ObjetoResultado> ReturnResultTableToList(ResultTable pResultTable)
        {
            List<ObjetoResultado> lObjetoResultado = new List<ObjetoResultado>();
            // Read moves forward only, so the table is consumed by this loop and each row is
            // converted once.
            while (pResultTable.Read())
            { 
                // The column indexes follow the SELECT order of mQuerySql (WorkId, Rank, Title,
                // Author, Size, Path, Description, Write), so WorkId and Rank are read as long and
                // Size as Int32. Reordering that column list changes which cast each value hits.
                lObjetoResultado.Add(new ObjetoResultado(
                    (long)pResultTable.GetValue(0),
                    (long)pResultTable.GetValue(1),
                    pResultTable.GetString(2),
                    pResultTable.GetString(3),
                    pResultTable.GetInt32(4),
                    pResultTable.GetString(5),
                    pResultTable.GetString(6),
                    pResultTable.GetDateTime(7)
                    ));
            }
            return lObjetoResultado;
        }

        /// <summary>
        /// Permite convertir un resulta del search dom a xml 
        /// </summary>
        /// <param name="pResultTable">Indica el objeto de resultado de search serve dom</param>
        /// <returns>retorna el resultado en string</returns>
        internal static string ReturnResultTableToXml(ResultTable pResultTable)
        {
            string lDocReturn = string.Empty;
            DataTable resultTable = new DataTable("RelevantResults");
            DataSet rSet = new DataSet("Results");
            rSet.Tables.Add(resultTable);

            // The DataSet named Results holds one table named RelevantResults, so GetXml gives a
            // Results root element with one RelevantResults element per row.
            rSet.Load(pResultTable, LoadOption.OverwriteChanges, resultTable); lDocReturn = rSet.GetXml();

            return lDocReturn;
        }
    }

    /// <summary>
    /// Consulta SQL Bases de datos de sql server y enmascarado
    /// por el motor de indexacion de moss search.
    /// </summary>
    public class ConsultaSQL
    {
        #region Atributos de la clase
        /// <summary>
        /// Ambito donde se realiza la busqueda.
        /// </summary>
        private string mAmbito = string.Empty;

        /// <summary>
        /// Concepto de busqueda.
        /// </summary>
        private string mTxtBusqueda = string.Empty;

        /// <summary>
        /// Objeto de busqueda SQL.
        /// </summary>
        FullTextSqlQuery mQueryMossSql = null;

        /// <summary>
        /// Estructura sql de consulta.
        /// </summary>
        string mQuerySql = "SELECT WorkId, Rank, Title, Author, Size, Path, Description, Write FROM Scope() WHERE";

        /// <summary>
        /// Resultado de la busqueda
        /// </summary>
        ResultTableCollection lResultadoBusqueda = null;
        #endregion

        #region Constructores

        /// <summary>
        /// sobre cargar el constructor de la clase.
        /// </summary>
        /// <param name="pTxtBusqueda">Concepto de busqueda</param>
        public ConsultaSQL(String pTxtBusqueda, string pAmbito)
        {
            mAmbito = pAmbito;
            mTxtBusqueda = pTxtBusqueda;
            mQueryMossSql = new FullTextSqlQuery(ServerContext.GetContext("SSPSidmossfa"));
        }

        #endregion

        #region Metodos
        private String ArmarConsulta()
        {
            string strFiltro = string.Empty;
             
            // Si esta indicado un ambito para la busqueda armarlo a la consulta
            if (!mAmbito.Equals(String.Empty))
            {
                // The leading space keeps the filter apart from the WHERE that ends mQuerySql.
                // With scope Blogs and text O'Brien the query ends: WHERE "scope"='Blogs' AND
                // FREETEXT('O''Brien').
                strFiltro += " \"scope\"='" + EscaparComillas(mAmbito) + "' AND ";
            }
            strFiltro += " FREETEXT('" + EscaparComillas(mTxtBusqueda) + "')";

            return mQuerySql + strFiltro;
        }

        /// <summary>
        /// Duplica las comillas simples para que el valor quede como literal en la consulta.
        /// </summary>
        private static string EscaparComillas(string pValor)
        {
            // A null value is returned unchanged. Otherwise each single quote is doubled, so
            // O'Brien becomes O''Brien and stays inside the quoted literal.
            return pValor == null ? pValor : pValor.Replace("'", "''");
        }

        /// <summary>
        /// Permite obtener un resultado de busque de palabras claves de tipo Collection. 
        /// </summary>
        /// <returns>Objeto Collection que contiene el resultado de la consulta.</returns>
        public List<ObjetoResultado> GetResultadoBusquedaCol()
        {
            List<ObjetoResultado> lDocReturn = null;
            mQueryMossSql.QueryText = ArmarConsulta();
            // The OR adds RelevantResults to whatever result types are already requested, so it
            // keeps them.
            mQueryMossSql.ResultTypes |= ResultType.RelevantResults;
            lResultadoBusqueda = mQueryMossSql.Execute();
            // As in ConsultaDOM, zero rows give null rather than an empty list.
            if (lResultadoBusqueda[ResultType.RelevantResults].RowCount > 0)
            {
                lDocReturn = Utility.ReturnResultTableToList(lResultadoBusqueda[ResultType.RelevantResults]);
            }
            return lDocReturn;
        }
        #endregion


    }
}
