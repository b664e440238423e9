/*
 * Drives two custom field types through WebSite's item form and column edit page. One is a BdcWss
 * column that fills a drop-down from a SQL query against a SQLite file. The other is a
 * unique-value column that checks for an existing value by callback. Site() writes clientes.db
 * with two names into WebSite.Folder, so the query results are known. Select pulls a control's
 * full, prefixed form name from the rendered HTML so that posts can address it.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Xunit;

namespace Talnevan.Tests
{
    /// <summary>The field types of 008 (BdcWss, with its editor) and 009 (unique value) on the item form and column page.</summary>
    public class FieldTypeTests
    {
        /// <summary>
        /// List ids as written in the farm file: Pedidos holds the BdcWss columns and Productos the
        /// unique-value column.
        /// </summary>
        private const string Pedidos = "7e0f1c2d-3333-4a2b-8c3d-000000000005";
        private const string Productos = "7e0f1c2d-3333-4a2b-8c3d-000000000006";

        /// <summary>A fresh farm with the clients' database its BdcWss columns read.</summary>
        private static WebSite Site()
        {
            var site = new WebSite();
            string db = Path.Combine(WebSite.Folder, "clientes.db");
            // Deleting the file first keeps CREATE TABLE from failing on a database left behind by
            // an earlier test.
            if (File.Exists(db)) File.Delete(db);
            using (var c = new SqliteConnection("Data Source=" + db))
            {
                c.Open();
                // These two rows are the only values the drop-down assertions expect.
                new SqliteCommand("CREATE TABLE Clientes (Nombre TEXT); INSERT INTO Clientes VALUES ('Ana Ruiz'), ('Luis Gil');", c).ExecuteNonQuery();
            }
            return site;
        }

        private static string Select(string pHtml, string pName)
        {
            // Captures the whole name attribute ending in pName, such as a prefixed
            // ...ddlResultSelect. It returns an empty string when no such select exists.
            return Regex.Match(pHtml, "<select name=\"([^\"]*" + pName + ")\"").Groups[1].Value;
        }

        [Fact]
        public void BdcWssOffersTheQueryValuesAndSavesTheChosenOne()
        {
            var site = Site();
            string form = "/_layouts/listform.aspx?List=" + Pedidos;
            string html = site.Get(form);
            Assert.Contains("<option value=\"Luis Gil\">Luis Gil</option>", html);
            // A second column queries a missing Proveedores table, and its SQLite error text
            // appears on the form while the page still renders.
            Assert.Contains("no such table: Proveedores", html);

            string names = Select(html, "ddlResultSelect");
            html = site.Post(form, html, new Dictionary<string, string> { { names, "Luis Gil" }, { "SaveButton", "Save" } });
            // The chosen value is written into the item's XML in the farm file.
            Assert.Contains(">Luis Gil</Value>", site.FarmText);
            // After the save, LastUrl is the item's display page. Switching Mode opens the same
            // item for editing, where the saved value is preselected.
            string edit = site.Get(site.LastUrl.Replace("Mode=Display", "Mode=Edit"));
            Assert.Contains("<option selected=\"selected\" value=\"Luis Gil\">Luis Gil</option>", edit);

            // A value the query no longer returns, or none, leaves the list as the query gives it.
            foreach (string id in new[] { "1", "2" })
                Assert.Contains("<option value=\"Ana Ruiz\">Ana Ruiz</option>", site.Get(form + "&ID=" + id + "&Mode=Edit"));

            // A query without rows leaves the list empty, and the item is saved without a value.
            using (var c = new SqliteConnection("Data Source=" + Path.Combine(WebSite.Folder, "clientes.db")))
            {
                c.Open();
                // Empties the table so the query returns no rows.
                new SqliteCommand("DELETE FROM Clientes;", c).ExecuteNonQuery();
            }
            html = site.Get(form);
            // \s* allows only whitespace between the tags, meaning the select has no options.
            Assert.Matches("<select name=\"[^\"]*ddlResultSelect\"[^>]*>\\s*</select>", html);
            // The form is saved without any drop-down value and still reaches display mode.
            site.Post(form, html, new Dictionary<string, string> { { "SaveButton", "Save" } });
            Assert.Contains("Mode=Display", site.LastUrl);
        }

        [Fact]
        public void TheEditorTestsTheConnectionAndQueryAndSavesNewAndExistingColumns()
        {
            var site = Site();
            string page = "/_layouts/fldedit.aspx?List=" + Pedidos + "&Type=BdcWss";
            string html = site.Get(page);
            // prefix is whatever the editor control puts before its child names, and every editor
            // field below is posted under it.
            string prefix = Regex.Match(html, "name=\"([^\"]*)txtConnectionString\"").Groups[1].Value;
            // falta.db does not exist, so the connection test must fail.
            var fields = new Dictionary<string, string> { { "FieldName", "Comprador" }, { prefix + "txtConnectionString", "Data Source=" + WebSite.Folder + "/falta.db" } };

            fields[prefix + "cmdTestConnection"] = "x";
            Assert.Contains("Unable to open the database file", site.Post(page, html, fields));
            // This connection string includes a Provider part and still opens clientes.db
            // successfully.
            fields[prefix + "txtConnectionString"] = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + WebSite.Folder + "/clientes.db";
            Assert.Contains("Se conecto correctamente", site.Post(page, html, fields));
            // Each test button is removed before the next post, so only one command is sent per
            // post.
            fields.Remove(prefix + "cmdTestConnection");
            fields[prefix + "txtSelect"] = "SELECT Nombre FROM Clientes";
            fields[prefix + "cmdTestSelect"] = "x";
            html = site.Post(page, html, fields);
            Assert.Contains("Se ejecuto correctamente", html);
            Assert.Contains("<option value=\"Ana Ruiz\">Ana Ruiz</option>", html);

            fields.Remove(prefix + "cmdTestSelect");
            fields["SaveButton"] = "OK";
            site.Post(page, html, fields);
            // The lazy match up to the first </Field> after name="Comprador" limits the check to
            // the new column.
            Assert.Contains("<Property name=\"StringSelect\">SELECT Nombre FROM Clientes</Property>", Regex.Match(site.FarmText, "name=\"Comprador\".*?</Field>", RegexOptions.Singleline).Value);

            // Field=Comprador opens the existing column, and its saved query shows in txtSelect.
            page = "/_layouts/fldedit.aspx?List=" + Pedidos + "&Field=Comprador";
            html = site.Get(page);
            Assert.Contains("value=\"SELECT Nombre FROM Clientes\"", html);
            // Reuses the prefix from the new-column page, so both pages must name the control the
            // same way.
            site.Post(page, html, new Dictionary<string, string> { { prefix + "txtSelect", "SELECT Nombre FROM Clientes WHERE Nombre = 'Ana Ruiz'" }, { "SaveButton", "OK" } });
            Assert.Contains("WHERE Nombre = 'Ana Ruiz'</Property>", Regex.Match(site.FarmText, "name=\"Comprador\".*?</Field>", RegexOptions.Singleline).Value);
        }

        [Fact]
        public void TheUniqueColumnAnswersWhenTheListHoldsTheValueAndRequiresOne()
        {
            var site = new WebSite();
            string form = "/_layouts/listform.aspx?List=" + Productos;
            string html = site.Get(form);
            Assert.Contains("OnCallbackCheckField(this.value)", html);
            // check posts a callback for fld_Codigo and keeps the reply after the first '|'. An
            // empty result means the value is free.
            System.Func<string, string> check = v =>
            {
                string r = site.Post(form, html, new Dictionary<string, string> { { "__CALLBACKID", "fld_Codigo" }, { "__CALLBACKPARAM", v } });
                return r.Substring(r.IndexOf('|') + 1);
            };
            Assert.Equal("El valor: A-100 ya existe en la lista: Productos", check("A-100"));
            Assert.Equal("", check("C-300"));

            string box = Regex.Match(html, "name=\"([^\"]*txtValueField)\"").Groups[1].Value;
            // An empty box is refused with a required-value message.
            Assert.Contains("Debe ingresar un valor.", site.Post(form, html, new Dictionary<string, string> { { box, "" }, { "SaveButton", "Save" } }));
            // A free value saves, lands on display mode and is shown in a table cell.
            string shown = site.Post(form, html, new Dictionary<string, string> { { box, "C-300" }, { "SaveButton", "Save" } });
            Assert.Contains("Mode=Display", site.LastUrl);
            Assert.Contains(">C-300</td>", shown);

            // An item without a value opens for editing with an empty box.
            Assert.Matches("<input [^>]*name=\"[^\"]*txtValueField\"", site.Get(form + "&ID=2&Mode=Edit"));
        }
    }
}
