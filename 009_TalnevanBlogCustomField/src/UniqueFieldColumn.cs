/*
 * Renders a text box for a SharePoint list field and, when its value changes in the browser,
 * checks by an out-of-band page callback whether an item in the same list already holds that
 * value. CreateChildControls takes the text box and required validator from the rendering
 * template, sets the box's change event to call OnCallbackCheckField, and registers the client
 * function CheckUniqeField, which sends its argument to this control by callback. On the server,
 * RaiseCallbackEvent runs CheckUniqueField, a CAML equality query on the field that stores a
 * message when an item matches. GetCallbackResult then returns that message to OnCallbackComplete.
 * Value and Focus build the child controls first, so they work before rendering.
 */
using System;
using System.Security;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Talnevan.Blog.CustomField
{
    /**
     * Componente usado para crear campo basado en Text Box
     * */
    public class UniqueFieldColumn : BaseFieldControl, ICallbackEventHandler
    {
        /// <summary>
        /// Gets default template.
        /// </summary>
        protected override string DefaultTemplateName
        {
            get
            {
                // The rendering template with this name must contain controls with the IDs
                // txtValueField and rfvTxtValueField, which CreateChildControls looks up.
                return "txtUniqueColumn";

            }
        }

        protected TextBox txtValueField;
        protected RequiredFieldValidator rfvTxtValueField;

        /// <summary>
        /// These three are set only by the constructor: the required flag, the internal name used
        /// in the query, and the list searched for duplicates.
        /// </summary>
        private bool mRequired = false;
        private SPList mListField = null;
        private string mInternalName = string.Empty;

        /// <summary>
        /// The message sent back to the browser after a callback, which stays empty unless a
        /// duplicate was found.
        /// </summary>
        private string mReturnCheckFieldCallback = string.Empty;
        /// <summary>
        /// Constructor principal
        /// </summary>
        public UniqueFieldColumn(bool pRequired, string pInternalName, SPList pListField)
        {
            mRequired = pRequired;
            mInternalName = pInternalName;
            mListField = pListField;
        }

        /// <summary>
        /// Propiedad que retorna el valor del textbox
        /// </summary>
        public override object Value
        {
            get
            {
                this.EnsureChildControls();
                return this.txtValueField.Text;
            }
            set
            {
                this.EnsureChildControls();
                this.txtValueField.Text = Convert.ToString(value);
            }
        }

        /// <summary>
        /// Establece el Focus en el textbox
        /// </summary>
        public override void Focus()
        {
            this.EnsureChildControls();
            this.txtValueField.Focus();
        }

        /// <summary>
        /// Crear los controles
        /// </summary>
        protected override void CreateChildControls()
        {
            // With no bound field there is nothing to render, so no child controls are created.
            if (Field == null)
            {
                return;
            }
            base.CreateChildControls();
            // In display mode the lookups, change handler, script and validator setup below are
            // all skipped.
            if (ControlMode.Equals(SPControlMode.Display))
            {
                return;
            }

            this.txtValueField = (TextBox)this.TemplateContainer.FindControl("txtValueField");
            this.txtValueField.Attributes.Add("onchange", "OnCallbackCheckField(this.value)");
            this.rfvTxtValueField = (RequiredFieldValidator)this.TemplateContainer.FindControl("rfvTxtValueField");

            ClientScriptManager scriptManager = this.Page.ClientScript;

            // The callback result is handed to the client function OnCallbackComplete; the context
            // argument of CheckUniqeField is passed through unchanged.
            String cbReference = scriptManager.GetCallbackEventReference(this, "arg", "OnCallbackComplete", "context");
            String callbackScript = "function CheckUniqeField(arg, context) {" + cbReference + "; }";
            // Because the block is registered under one type and key, the script appears once per
            // page even when several of these fields are shown.
            scriptManager.RegisterClientScriptBlock(this.GetType(), "CheckUniqeField", callbackScript, true);

            if (this.txtValueField == null)
            {
                throw new Exception("El campo es nulo");
            }

            // In New mode the box starts empty and the validator is on only for a required field;
            // in other modes both keep the template's settings.
            if (this.ControlMode.Equals(SPControlMode.New))
            {
                this.txtValueField.Text = string.Empty;
                this.rfvTxtValueField.Enabled = mRequired;
            }
        }

        #region ICallbackEventHandler Members

        public string GetCallbackResult()
        {
            return mReturnCheckFieldCallback;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // During one callback request this runs before GetCallbackResult, so the message is
            // ready when the result is read.
            CheckUniqueField(eventArgument);
        }
        #endregion

        private void CheckUniqueField(string pValueToCheck)
        {
            // Escape turns characters such as < and & into XML entities, so the typed value stays
            // text inside the Value element; for example A&B becomes A&amp;B.
            string query = "<Where>" +
                "<Eq>" +
                    "<FieldRef Name='" + mInternalName + "' />" +
                    "<Value Type='Text'>" + SecurityElement.Escape(pValueToCheck) + "</Value>" +
                "</Eq>" +
            "</Where>";

            SPQuery spQuery = new SPQuery();
            spQuery.Query = query;
            SPListItemCollection listItems = mListField.GetItems(spQuery);
            // One or more matching items give a message naming the value and the list's title.
            if (listItems.Count > 0)
            {
                mReturnCheckFieldCallback = "El valor: " + pValueToCheck + " ya existe en la lista: " + mListField.Title;
            }
        }
    }
}
