/*
 * A SharePoint text field type that keeps a data-source connection string and a query in the
 * custom properties "StringConnection" and "StringSelect". Values can be set on the instance
 * through the property setters, or staged in static dictionaries keyed by the current SPContext
 * through the two Update...Property methods. Staged values take precedence in the getters. Update
 * writes whatever the getters return into the custom properties, saves the field, and then
 * discards the staged entries for that context. Rendering is handed to BdcWssFieldType.
 */
namespace Talnevan.Blog.CustomField
{
    using System;
    using System.Collections.Generic;
    using Microsoft.SharePoint.WebControls;
    using System.Security.Permissions;
    using Microsoft.SharePoint.Security;
    using Microsoft.SharePoint;


    public class BdcWss : SPFieldText
    {
        /// <summary>
        /// Shared by every instance of the type, keyed by context hash code; an entry lives until
        /// Update runs under the same context.
        /// </summary>
        private static Dictionary<Int32, string> mDicConnectionStriong = new Dictionary<Int32, string>();
        private static Dictionary<Int32, string> mDicSelectString = new Dictionary<Int32, string>();
        private string mConnectonString = string.Empty;
        private string mSelectString = string.Empty;

        public BdcWss(SPFieldCollection pFields, string pFieldName)
            : base(pFields, pFieldName)
        { }

        public BdcWss(SPFieldCollection pFields, string pTypeName, string pDisplayName)
            : base(pFields, pTypeName, pDisplayName)
        { }

        /// <summary>
        /// Init throws if either custom property is absent, since ToString is called on the lookup
        /// result.
        /// </summary>
        public void Init()
        {
            mConnectonString = this.GetCustomProperty("StringConnection").ToString();
            mSelectString = this.GetCustomProperty("StringSelect").ToString();
        }

        private int GetContextId
        {
            // Staging and reading match only when done under the same SPContext.Current object,
            // because the key is its hash code.
            get { return SPContext.Current.GetHashCode(); }
        }

        public string ConeectionString
        {
            get
            {
                // A staged value beats the instance field: after
                // UpdateConnectionStringProperty("A") and ConeectionString = "B", the getter
                // returns "A".
                return mDicConnectionStriong.ContainsKey(GetContextId) ?
                    mDicConnectionStriong[GetContextId] : mConnectonString;
            }
            set
            {
                mConnectonString = value;
            }
        }

        public string SelectString
        {
            get
            {
                return mDicSelectString.ContainsKey(GetContextId) ?
                   mDicSelectString[GetContextId] : mSelectString;
            }
            set
            {
                mSelectString = value;
            }
        }

        public void UpdateConnectionStringProperty(string pValue)
        {
            mDicConnectionStriong[GetContextId] = pValue;
        }

        public void UpdateSelectStringProperty(string pValue)
        {
            mDicSelectString[GetContextId] = pValue;
        }

        /// <summary>
        /// Calling Update here is what copies values staged during creation into the custom
        /// properties once the field exists.
        /// </summary>
        public override void OnAdded(SPAddFieldOptions op)
        {
            base.OnAdded(op);
            Update();
        }

        public override void Update()
        {
            // Properties must be set before base.Update so they are saved with it.
            SetCustomProperty("StringConnection", ConeectionString);
            SetCustomProperty("StringSelect", SelectString);

            base.Update();

            // Removal happens only after base.Update returns, so an exception there leaves the
            // staged values in place.
            if (mDicConnectionStriong.ContainsKey(GetContextId))
            {
                mDicConnectionStriong.Remove(GetContextId);
            }

            if (mDicSelectString.ContainsKey(GetContextId))
            {
                mDicSelectString.Remove(GetContextId);
            }
        }

        public override BaseFieldControl FieldRenderingControl
        {
            get
            {
                // A new control is built on every access, tied to this field by its InternalName.
                BaseFieldControl lControl = new BdcWssFieldType();
                lControl.FieldName = InternalName;
                return (lControl);
            }
        }
    }
}
