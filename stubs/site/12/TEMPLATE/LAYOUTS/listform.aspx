<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.WebControls" %>
<%-- Stand-in for SharePoint's list item form: New, Edit or Display (Mode) of one item (ID) of the
     list of the List query parameter. Each field renders its FieldRenderingControl (a text box for a
     field without one); Save validates, moves each value into the item and saves it. --%>
<script runat="server">
    SPList mList;
    SPListItem mItem;
    SPControlMode mMode;
    List<BaseFieldControl> mControls = new List<BaseFieldControl>();
    Dictionary<string, TextBox> mBoxes = new Dictionary<string, TextBox>();

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        mList = SPContext.Current.List;
        string id = Request.QueryString["ID"];
        mMode = (SPControlMode)Enum.Parse(typeof(SPControlMode), Request.QueryString["Mode"] ?? (id == null ? "New" : "Display"), true);
        mItem = id == null ? mList.AddItem() : mList.GetItemById(int.Parse(id));
        foreach (SPField field in mList.Fields)
        {
            Fields.Controls.Add(new LiteralControl("<tr><td class=\"ms-formlabel\">" + HttpUtility.HtmlEncode(field.Title) + (field.Required ? " *" : "") + "</td><td class=\"ms-formbody\">"));
            BaseFieldControl control = field.FieldRenderingControl;
            if (control == null)
            {
                object value = mItem[field.InternalName];
                if (mMode == SPControlMode.Display)
                    Fields.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(Convert.ToString(value))));
                else
                {
                    TextBox box = new TextBox { ID = "txt_" + field.InternalName };
                    if (!IsPostBack && value != null) box.Text = value.ToString();
                    mBoxes[field.InternalName] = box;
                    Fields.Controls.Add(box);
                    if (field.Required) Fields.Controls.Add(new RequiredFieldValidator { ControlToValidate = box.ID, ErrorMessage = "You must specify a value for this required field." });
                }
            }
            else
            {
                control.ID = "fld_" + field.InternalName;
                control.ControlMode = mMode;
                control.Field = field;
                control.ListItem = mItem;
                mControls.Add(control);
                Fields.Controls.Add(control);
            }
            Fields.Controls.Add(new LiteralControl("</td></tr>"));
        }
        SaveButton.Visible = mMode != SPControlMode.Display;
        EditLink.Visible = mMode == SPControlMode.Display;
        EditLink.NavigateUrl = "listform.aspx?List=" + mList.ID + "&ID=" + mItem.ID + "&Mode=Edit";
    }

    protected void SaveButton_Click(object sender, EventArgs e)
    {
        Page.Validate();
        if (!Page.IsValid) return;
        foreach (BaseFieldControl control in mControls) control.UpdateFieldValueInItem();
        foreach (KeyValuePair<string, TextBox> box in mBoxes) mItem[box.Key] = box.Value.Text;
        mItem.Update();
        Response.Redirect("listform.aspx?List=" + mList.ID + "&ID=" + mItem.ID + "&Mode=Display");
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title><%= HttpUtility.HtmlEncode(mList.Title) %></title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<h1><%= HttpUtility.HtmlEncode(mList.Title) %>: <%= mMode %><%= mMode == SPControlMode.New ? "" : " item " + mItem.ID %></h1>
<table class="ms-formtable"><asp:PlaceHolder ID="Fields" runat="server" /></table>
<asp:Button ID="SaveButton" runat="server" Text="Save" OnClick="SaveButton_Click" />
<asp:HyperLink ID="EditLink" runat="server" Text="Edit Item" />
<a href="settings.aspx">Site settings</a>
</form>
</body>
</html>
