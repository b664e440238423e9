// Stand-in for SharePoint's fields (Microsoft.SharePoint.SPField and kin) and feature receivers. A
// field of a custom type is built, as SharePoint does, as the class its fldtypes XML names in the
// hive's TEMPLATE/XML folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public enum SPAddFieldOptions { Default = 0, AddToDefaultContentType = 1, AddToNoContentType = 2, AddToAllContentTypes = 4, AddFieldInternalNameHint = 8, AddFieldToDefaultView = 16, AddFieldCheckDisplayName = 32 }

    public class SPField
    {
        internal XElement X;
        private SPFieldCollection mFields;

        public SPField(SPFieldCollection fields, string fieldName)
        {
            mFields = fields;
            X = fields.Find(fieldName);
            if (X == null) throw new ArgumentException("Field '" + fieldName + "' does not exist.");
        }

        public SPField(SPFieldCollection fields, string typeName, string displayName)
        {
            mFields = fields;
            // The internal name is the display name exactly as given. SharePoint derives the
            // internal name from the display name and encodes characters such as a space as
            // _x0020_.
            X = new XElement("Field", new XAttribute("name", displayName), new XAttribute("type", typeName));
        }

        public string InternalName { get { return FarmStore.Get(X, "name"); } }
        public string Title { get { return FarmStore.Get(X, "title", InternalName); } }
        public string TypeAsString { get { return FarmStore.Get(X, "type"); } }
        public bool Required { get { return FarmStore.GetBool(X, "required"); } set { FarmStore.Set(X, "required", value); } }

        public object GetCustomProperty(string propertyName)
        {
            XElement p = X.Elements("Property").FirstOrDefault(e => FarmStore.Get(e, "name") == propertyName);
            return p == null ? null : p.Value;
        }

        public void SetCustomProperty(string propertyName, object propertyValue)
        {
            XElement p = X.Elements("Property").FirstOrDefault(e => FarmStore.Get(e, "name") == propertyName);
            if (p == null)
            {
                p = new XElement("Property", new XAttribute("name", propertyName));
                X.Add(p);
            }
            p.Value = propertyValue == null ? string.Empty : propertyValue.ToString();
        }

        public virtual string GetValidatedString(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }

        public virtual BaseFieldControl FieldRenderingControl { get { return null; } }

        public virtual void OnAdded(SPAddFieldOptions op) { }

        /// <summary>Saves the field; a field not yet in its list is added there.</summary>
        public virtual void Update()
        {
            if (X.Parent == null) mFields.List.X.Add(X);
            FarmStore.Save();
        }
    }

    public class SPFieldText : SPField
    {
        public SPFieldText(SPFieldCollection fields, string fieldName) : base(fields, fieldName) { }
        public SPFieldText(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }
    }

    public class SPFieldCollection : IEnumerable
    {
        private SPList mList;

        internal SPFieldCollection(SPList pList) { mList = pList; }

        public SPList List { get { return mList; } }

        internal XElement Find(string pName)
        {
            return mList.X.Elements("Field").FirstOrDefault(f => FarmStore.Get(f, "name") == pName || FarmStore.Get(f, "title") == pName);
        }

        public SPField this[string name]
        {
            get
            {
                XElement x = Find(name);
                if (x == null) throw new ArgumentException("Value does not fall within the expected range.");
                return Wrap(x);
            }
        }

        private SPField Wrap(XElement x)
        {
            return Build(FarmStore.Get(x, "type"), new object[] { this, FarmStore.Get(x, "name") });
        }

        /// <summary>Makes a new field of the type; it is saved by Add.</summary>
        public SPField CreateNewField(string typeName, string displayName)
        {
            return Build(typeName, new object[] { this, typeName, displayName });
        }

        public string Add(SPField field)
        {
            if (Find(field.InternalName) != null)
                throw new SPException("A duplicate field name \"" + field.InternalName + "\" was found.");
            mList.X.Add(field.X);
            FarmStore.Save();
            field.OnAdded(SPAddFieldOptions.Default);
            return field.InternalName;
        }

        public IEnumerator GetEnumerator()
        {
            return mList.X.Elements("Field").Select(Wrap).ToList().GetEnumerator();
        }

        private SPField Build(string pType, object[] pArgs)
        {
            FieldTypeDefinition def = FieldTypeDefinition.Find(pType);
            if (def == null || def.FieldTypeClass == null) return (SPField)Activator.CreateInstance(typeof(SPFieldText), pArgs);
            return (SPField)Activator.CreateInstance(def.FieldTypeClass, pArgs);
        }
    }

    /// <summary>One FieldType of the hive's TEMPLATE/XML/fldtypes*.xml files, read once per hive.</summary>
    public class FieldTypeDefinition
    {
        private static readonly Dictionary<string, Dictionary<string, FieldTypeDefinition>> sByHive = new Dictionary<string, Dictionary<string, FieldTypeDefinition>>();

        private string mClassName;
        private Type mClass;

        /// <summary>The field class its FieldTypeClass names, loaded on first use.</summary>
        public Type FieldTypeClass { get { return mClass ?? (mClassName == null ? null : mClass = LoadType(mClassName)); } }
        public string FieldEditorUserControl { get; private set; }

        public static FieldTypeDefinition Find(string pTypeName)
        {
            string folder = SPUtility.GetGenericSetupPath(@"TEMPLATE\XML");
            Dictionary<string, FieldTypeDefinition> types;
            lock (sByHive)
            {
                if (!sByHive.TryGetValue(folder, out types))
                {
                    types = new Dictionary<string, FieldTypeDefinition>();
                    if (Directory.Exists(folder))
                        foreach (string file in Directory.GetFiles(folder, "fldtypes*.xml"))
                            foreach (XElement ft in XDocument.Load(file).Root.Elements("FieldType"))
                            {
                                Func<string, string> field = n => ft.Elements("Field").Where(f => (string)f.Attribute("Name") == n).Select(f => f.Value.Trim()).FirstOrDefault();
                                string name = field("TypeName");
                                if (name != null && !types.ContainsKey(name))
                                    types[name] = new FieldTypeDefinition { mClassName = field("FieldTypeClass"), FieldEditorUserControl = field("FieldEditorUserControl") };
                            }
                    sByHive[folder] = types;
                }
            }
            FieldTypeDefinition definition;
            return types.TryGetValue(pTypeName ?? string.Empty, out definition) ? definition : null;
        }

        private static Type LoadType(string pQualifiedName)
        {
            Type t = Type.GetType(pQualifiedName);
            if (t != null) return t;
            string[] parts = pQualifiedName.Split(new[] { ',' }, 2);
            return Assembly.Load(parts[1].Trim()).GetType(parts[0].Trim(), true);
        }
    }

    public abstract class SPFeatureReceiver
    {
        public abstract void FeatureActivated(SPFeatureReceiverProperties properties);
        public abstract void FeatureDeactivating(SPFeatureReceiverProperties properties);
        public abstract void FeatureInstalled(SPFeatureReceiverProperties properties);
        public abstract void FeatureUninstalling(SPFeatureReceiverProperties properties);
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }
    }

    public class SPFeature
    {
        /// <summary>The site or web the feature is activated on.</summary>
        public object Parent { get; set; }
        public Guid DefinitionId { get; set; }
    }

    /// <summary>The features active on a site collection, kept as its Feature elements. Add and
    /// Remove only record that state: stsadm calls the feature's receiver.</summary>
    public class SPFeatureCollection
    {
        private readonly SPSite mSite;

        internal SPFeatureCollection(SPSite pSite) { mSite = pSite; }

        public SPFeature this[Guid featureId]
        {
            get { return mSite.X.Elements("Feature").Any(f => FarmStore.GetId(f) == featureId) ? new SPFeature { Parent = mSite, DefinitionId = featureId } : null; }
        }

        public SPFeature Add(Guid featureId)
        {
            // A feature that is already active is left as it is and returned. SharePoint's Add
            // throws for an active feature unless the overload taking force is used.
            if (this[featureId] == null) mSite.X.Add(new XElement("Feature", new XAttribute("id", featureId)));
            FarmStore.Save();
            return this[featureId];
        }

        public void Remove(Guid featureId)
        {
            mSite.X.Elements("Feature").Where(f => FarmStore.GetId(f) == featureId).Remove();
            FarmStore.Save();
        }
    }
}
