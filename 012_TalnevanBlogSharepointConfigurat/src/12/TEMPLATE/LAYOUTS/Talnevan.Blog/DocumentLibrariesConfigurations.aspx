<%@ Page Language="C#" AutoEventWireup="true" Inherits="Talnevan.Blog.Sharepoint.Configuration.DocLibConfigurations.DocumentLibrariesConfigurations, Talnevan.Blog.Sharepoint.Configuration" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_ConfPage_Title%>" /></title>
    <script type="text/javascript">
        function Option(pList, pIndex) { return document.getElementById(pList + '_' + pIndex); }

        // Draft security can be chosen with approval or with minor versions; "approvers" only with approval.
        function docApprovalChangeOptionsHandler() {
            var lApproval = Option('<%= docApproval.ClientID %>', 0).checked;
            var lMinor = Option('<%= docVersion.ClientID %>', 2).checked;
            for (var i = 0; i < 3; i++) {
                Option('<%= docSecurity.ClientID %>', i).disabled = !(lApproval || lMinor) || (i == 2 && !lApproval);
            }
            document.getElementById('<%= docSecurity.ClientID %>').disabled = !(lApproval || lMinor);
        }

        // Version limits apply while versions are kept; draft limits only with minor versions.
        // The server disables these controls for the page it renders only (they keep no view state,
        // so what the user enables here is read on the next post); the choices decide them on load.
        window.addEventListener('load', function () { docVersioningChangeOptionsHandler(); });

        function docVersioningChangeOptionsHandler() {
            var lNone = Option('<%= docVersion.ClientID %>', 0).checked;
            var lMinor = Option('<%= docVersion.ClientID %>', 2).checked;
            document.getElementById('<%= chkMajorVersion.ClientID %>').disabled = lNone;
            document.getElementById('<%= txtNumberMajorVs.ClientID %>').disabled = lNone;
            document.getElementById('<%= chkDraftVersion.ClientID %>').disabled = !lMinor;
            document.getElementById('<%= txtNumberDraftVs.ClientID %>').disabled = !lMinor;
            docApprovalChangeOptionsHandler();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h1><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_ConfPage_Title%>" /></h1>
        <p><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_ConfPage_Description%>" /></p>
        <asp:Label ID="docError" runat="server" CssClass="ms-error" />
        <table>
            <tr>
                <td valign="top"><asp:TreeView ID="trvWebs" runat="server" OnSelectedNodeChanged="lTreeViewSite_SelectedNodeChanged" /></td>
                <td valign="top">
                    <h3><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_lblTitleDocsLib%>" /></h3>
                    <asp:ListBox ID="lstDocsLib" runat="server" SelectionMode="Multiple" Rows="8" Width="220px" />
                </td>
                <td valign="middle">
                    <asp:Button ID="btnLoadDoc" runat="server" Text="&gt;&gt;" OnClick="btnLoadDoc_Click" /><br />
                    <asp:Button ID="btnDeleteDoc" runat="server" Text="&lt;&lt;" OnClick="btnDeleteDoc_Click" />
                </td>
                <td valign="top">
                    <h3><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_lblTitleDocsToConfig%>" /></h3>
                    <asp:ListBox ID="lstDocsToConfig" runat="server" SelectionMode="Multiple" Rows="8" Width="220px" AutoPostBack="true" OnSelectedIndexChanged="lstDocsToConfig_SelectedIndexChanged" />
                </td>
            </tr>
        </table>
        <h3><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_ContentApproval_LabelText%>" /></h3>
        <p class="ms-descriptiontext"><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_ContentApproval_Desc%>" /></p>
        <asp:RadioButtonList ID="docApproval" runat="server">
            <asp:ListItem Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_docApproval_Option1%>" Value="Yes" />
            <asp:ListItem Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_docApproval_Option2%>" Value="No" Selected="True" />
        </asp:RadioButtonList>
        <h3><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_DocVersion_LabelText_Versioning%>" /></h3>
        <p class="ms-descriptiontext"><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_DocumentVersion_Desc%>" /></p>
        <asp:RadioButtonList ID="docVersion" runat="server">
            <asp:ListItem Text="No versioning" Value="None" Selected="True" />
            <asp:ListItem Text="Create major versions" Value="Major" />
            <asp:ListItem Text="Create major and minor (draft) versions" Value="Minor" />
        </asp:RadioButtonList>
        <p class="ms-descriptiontext"><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_DocumentMajorMinorLimit_Desc%>" /></p>
        <asp:CheckBox ID="chkMajorVersion" runat="server" EnableViewState="false" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_chkMajorVersion_Text%>" />
        <asp:TextBox ID="txtNumberMajorVs" runat="server" EnableViewState="false" Columns="5" />
        <asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_txtNumberMajorVs_Text%>" /><br />
        <asp:CheckBox ID="chkDraftVersion" runat="server" EnableViewState="false" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_txtNumberDraftVs_Text%>" />
        <asp:TextBox ID="txtNumberDraftVs" runat="server" EnableViewState="false" Columns="5" />
        <asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_txtNumberMajorVs_Text%>" />
        <h3><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_DocSecurity_Labeltext%>" /></h3>
        <p class="ms-descriptiontext"><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_DocumentItemSecurity_Desc%>" /></p>
        <asp:RadioButtonList ID="docSecurity" runat="server" EnableViewState="false">
            <asp:ListItem Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_docSecurity_Option3%>" Value="Reader" Selected="True" />
            <asp:ListItem Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_docSecurity_Option2%>" Value="Author" />
            <asp:ListItem Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_docSecurity_Option1%>" Value="Approver" />
        </asp:RadioButtonList>
        <h3><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_DocCheckOut_LabelText%>" /></h3>
        <p class="ms-descriptiontext"><asp:Literal runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_DocumentCheckOut_Desc%>" /></p>
        <asp:RadioButtonList ID="docCheckOut" runat="server">
            <asp:ListItem Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_docCheckOut_Option1%>" Value="Yes" />
            <asp:ListItem Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_docCheckOut_Option2%>" Value="No" Selected="True" />
        </asp:RadioButtonList>
        <p>
            <asp:Button ID="btnOk" runat="server" Text="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_ConfPage_BtnOk%>" OnClick="BtnOk_Click" />
            <input type="button" value="<%$Resources:Talnevan.Blog.Configuration,DocLibConfiguration_ConfPage_BtnCancel%>" runat="server" onclick="window.location.href='/_layouts/settings.aspx'" />
        </p>
    </form>
</body>
</html>
