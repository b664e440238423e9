/*
 * A user control that serves as the field's settings editor. InitializeWithField copies the two
 * stored custom properties into text boxes. OnSaveChange hands the edited text back to the BdcWss
 * field: it stages the text when the field is new and sets the properties directly when it already
 * exists. Two buttons let the editor check the connection string and run the query, listing the
 * first column of each returned row in a drop-down. The protected control fields are never created
 * in code, so they must come from the control's markup.
 */
namespace Talnevan.Blog.CustomField
{
    using System;
    using System.Text;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.WebControls;
    using System.Web.UI.WebControls;
    using System.Data;
    using System.Data.OleDb;
    using System.Web.UI;

    public class BdcWssEditFieldType : System.Web.UI.UserControl, IFieldEditor
    {
        protected TextBox txtConnectionString = null;
        protected Button cmdTestConnection = null;
        protected Label lblTestConnection = null;
        protected TextBox txtSelect = null;
        protected Button cmdTestSelect = null;
        protected Label lblTestSelect = null;
        protected DropDownList ddlSelectResult = null;
        private OleDbConnection mConnection = null;
        private OleDbCommand mCommand = null;
        private OleDbDataReader mReader = null;

        public BdcWssEditFieldType()
        {
        }


        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The buttons must already exist when base.CreateChildControls returns, or attaching
            // the handlers throws.
            cmdTestConnection.Click += new EventHandler(cmdTestConnection_Click);
            cmdTestSelect.Click += new EventHandler(cmdTestSelect_Click);
        }
        #region IFieldEditor Members

        public bool DisplayAsNewSection
        {
            get { return true; }
        }

        public void InitializeWithField(SPField field)
        {
            // A field of another type fails the cast with an exception, so the null check only
            // catches a null field.
            BdcWss lField = (BdcWss)field;

            if (lField != null)
            {
                EnsureChildControls();

                string lStringConnection = lField.GetCustomProperty("StringConnection").ToString();
                string lStringSelect = lField.GetCustomProperty("StringSelect").ToString();

                txtConnectionString.Text = lStringConnection;
                txtSelect.Text = lStringSelect;
            }
        }

        public void OnSaveChange(SPField field, bool isNewField)
        {
            BdcWss lField = (BdcWss)field;

            // A new field does not exist yet, so its values are staged per context and written
            // later by OnAdded calling Update. An existing field gets the values on its instance,
            // and they are saved when Update runs on that object.
            if (isNewField)
            {
                lField.UpdateConnectionStringProperty(txtConnectionString.Text);
                lField.UpdateSelectStringProperty(txtSelect.Text);
            }
            else
            {
                lField.ConeectionString=txtConnectionString.Text;
                lField.SelectString=txtSelect.Text;
            }
        }


        #endregion
        #region Event Handlers

        /// <summary>
        /// Opens and then closes a connection; the label shows either a success message or the
        /// exception text.
        /// </summary>
        protected void cmdTestConnection_Click(object sender, EventArgs e)
        {
            try
            {
                mConnection = new OleDbConnection(txtConnectionString.Text);
                mConnection.Open();
                lblTestConnection.Text = "Se conecto correctamente";
            }
            catch (Exception pEx)
            {
                lblTestConnection.Text = pEx.Message;
            }
            finally
            {
                if (mConnection != null)
                    mConnection.Close();
            }
        }

        protected void cmdTestSelect_Click(object sender, EventArgs e)
        {
            try
            {
                // The connection string comes from the text box, not from the field, so unsaved
                // edits can be tested.
                mConnection = new OleDbConnection(txtConnectionString.Text);
                mConnection.Open();

                mCommand = new OleDbCommand(txtSelect.Text, mConnection);
                mReader = mCommand.ExecuteReader();

                ddlSelectResult.Visible = true;
                ddlSelectResult.Items.Clear();

                while (mReader.Read())
                {
                    // Each row adds one item built from the first column read as a string; a
                    // non-string column throws, and items added before that remain.
                    ddlSelectResult.Items.Add(new ListItem(mReader.GetString(0)));
                }
                lblTestSelect.Text = "Se ejecuto correctamente";
            }
            catch (Exception pEx)
            {
                lblTestSelect.Text = pEx.Message;
            }
            finally
            {
                if (mReader != null)
                    mReader.Close();
                if (mConnection != null)
                    mConnection.Close();
            }
        }

        #endregion
    }
}
