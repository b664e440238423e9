/*
 * The value control for the field. In any mode other than display, it finds the "ddlResultSelect"
 * drop-down in the "BdcWss" template. On the first request it fills the drop-down by running the
 * field's stored query against its stored connection string, one item per row from the first
 * column. The text of the selected item is the field value, and setting a value selects the
 * matching item.
 */
namespace Talnevan.Blog.CustomField
{
    using System;
    using System.Text;
    using System.Data.OleDb;
    using Microsoft.SharePoint.WebControls;
    using System.Security.Permissions;
    using System.Web.UI.WebControls;

    public class BdcWssFieldType : BaseFieldControl
    {
        protected DropDownList ddlResultSelect;
        private OleDbConnection mConnection = null;
        private OleDbCommand mCommand = null;
        private OleDbDataReader mReader = null;

        public BdcWssFieldType()
        {}

        protected override string DefaultTemplateName
        {
            get
            {
                // The rendering template with this name must contain a DropDownList with ID
                // ddlResultSelect, or CreateChildControls throws.
                return "BdcWss";
            }
        }

        public override object Value
        {
            get
            {
                // A query without rows leaves the list empty, and no value is saved.
                return ddlResultSelect.SelectedItem == null ? null : ddlResultSelect.SelectedItem.Text;
            }
            set
            {
                this.EnsureChildControls();

                // No value, or one the query no longer returns, leaves the list's own selection.
                ListItem lItem = value == null ? null : ddlResultSelect.Items.FindByText(value.ToString());
                if (lItem != null)
                {
                    lItem.Selected = true;
                }
            }
        }

        public override void Focus()
        {
            this.EnsureChildControls();
            ddlResultSelect.Focus();
        }

        private void FillDropDownListFromDataBase()
        {
            try
            {
                // The settings are read from the field's custom properties on each fill, so an
                // edited query takes effect on the next first-time load.
                string lConnectionString = this.Field.GetCustomProperty("StringConnection").ToString();
                string lSelectString = this.Field.GetCustomProperty("StringSelect").ToString();

                mConnection = new OleDbConnection(lConnectionString);
                mConnection.Open();

                mCommand = new OleDbCommand(lSelectString, mConnection);
                mReader = mCommand.ExecuteReader();

                ddlResultSelect.Items.Clear();

                while (mReader.Read())
                {
                    ddlResultSelect.Items.Add(new ListItem(mReader.GetString(0)));
                }
            }
            catch (OleDbException pEx)
            {
                throw pEx;
            }
            finally
            {
                if (mReader != null)
                    mReader.Close();
                if (mConnection != null)
                    mConnection.Close();
            }
        }

        protected override void CreateChildControls()
        {
            // With no field, nothing is built and ddlResultSelect stays null.
            if (this.Field == null)
                return;

            base.CreateChildControls();

            // Display mode returns before the drop-down is looked up, so it is never filled in
            // that mode.
            if (ControlMode == Microsoft.SharePoint.WebControls.SPControlMode.Display)
                return;

            ddlResultSelect = (DropDownList)TemplateContainer.FindControl("ddlResultSelect");

            if (ddlResultSelect == null)
            {
                throw new ArgumentException("DropDowList es nulo.......");
            }

            // The list is filled only on the first request; on postbacks the items depend on the
            // drop-down's view state.
            if (!Page.IsPostBack)
            {
                try
                {
                    FillDropDownListFromDataBase();
                }
                catch (Exception pEx)
                {
                    // The error text is added as a list item, so a failed query still shows
                    // something to the user.
                    ddlResultSelect.Items.Add(pEx.Message);
                }
            }
        }
    }
}
