/*
 * Defines a text field type whose form control is UniqueFieldColumn. It builds that control with
 * the field's required flag, its internal name and the current context's list, so the control can
 * search that list for duplicates.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
namespace Talnevan.Blog.CustomField
{
    public class UniqueFieldType : SPFieldText
    {
        public UniqueFieldType(SPFieldCollection pFields, string pFieldName) : base(pFields, pFieldName)
        { }
        public UniqueFieldType(SPFieldCollection pFields, string pFieldName, string pDisplayName) : base(pFields, pFieldName, pDisplayName)
        { }

        public override string GetValidatedString(object value)
        {
            // A null value goes to the base field, which checks a required value.
            return value == null ? base.GetValidatedString(value) : value.ToString();
        }

        public override BaseFieldControl FieldRenderingControl
        {
            get
            {
                // Each read of this property creates a new control, and FieldName ties it to this
                // field by internal name.
                BaseFieldControl control = new UniqueFieldColumn(this.Required, this.InternalName, SPContext.Current.List);
                control.FieldName = this.InternalName;
                return control;
            }
        }
    }
}
