<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.WebControls" %>
<%-- Stand-in for SharePoint's new/edit column page: a column of the list of the List query
     parameter, new of the type Type or the existing one named Field. It hosts the field type's
     editor (FieldEditorUserControl of its fldtypes XML), then adds or updates the field. --%>
<script runat="server">
    SPList mList;
    SPField mField;
    string mType;
    IFieldEditor mEditor;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        mList = SPContext.Current.List;
        if (!string.IsNullOrEmpty(Request.QueryString["Field"])) mField = mList.Fields[Request.QueryString["Field"]];
        mType = mField != null ? mField.TypeAsString : Request.QueryString["Type"];
        FieldTypeDefinition definition = FieldTypeDefinition.Find(mType);
        if (definition != null && !string.IsNullOrEmpty(definition.FieldEditorUserControl))
        {
            mEditor = (IFieldEditor)LoadControl(definition.FieldEditorUserControl);
            Editor.Controls.Add((Control)mEditor);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack) return;
        if (mField != null)
        {
            FieldName.Text = mField.InternalName;
            FieldName.Enabled = false;
            Required.Checked = mField.Required;
        }
        if (mEditor != null) mEditor.InitializeWithField(mField);
    }

    protected void SaveButton_Click(object sender, EventArgs e)
    {
        bool isNew = mField == null;
        SPField field = isNew ? mList.Fields.CreateNewField(mType, FieldName.Text) : mField;
        field.Required = Required.Checked;
        if (mEditor != null) mEditor.OnSaveChange(field, isNew);
        if (isNew) mList.Fields.Add(field);
        else field.Update();
        Response.Redirect("listform.aspx?List=" + mList.ID);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Column</title></head>
<body>
<form id="form1" runat="server">
<h1><%= HttpUtility.HtmlEncode(mList.Title) %>: <%= mField == null ? "new" : "change" %> column (<%= HttpUtility.HtmlEncode(mType) %>)</h1>
<p>Column name: <asp:TextBox ID="FieldName" runat="server" />
<asp:CheckBox ID="Required" runat="server" Text="Require that this column contains information" /></p>
<asp:PlaceHolder ID="Editor" runat="server" />
<p><asp:Button ID="SaveButton" runat="server" Text="OK" OnClick="SaveButton_Click" /></p>
</form>
</body>
</html>
