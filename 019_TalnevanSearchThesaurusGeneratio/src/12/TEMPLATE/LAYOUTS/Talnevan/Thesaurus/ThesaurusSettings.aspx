<%@ Page Language="C#" AutoEventWireup="true" Inherits="Talnevan.Search.Thesaurus.Generation.AdminPage.ThesaurusSettings, Talnevan.Search.Thesaurus.Generation.AdminPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title><asp:Literal ID="pageTitle" runat="server" /></title>
    <asp:Literal ID="ltrStyle" runat="server" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="ms-pagebreadcrumb"><asp:Literal ID="pageBreadCrumb" runat="server" /></div>
        <h1><asp:Literal ID="pageHeader" runat="server" /></h1>
        <p class="ms-descriptiontext"><asp:Literal ID="pageDescription" runat="server" /></p>
        <p>Language: <asp:DropDownList ID="ddlLanguages" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlLanguages_SelectedIndexChanged" />
            <asp:CheckBox ID="cbSensitive" runat="server" Text="Diacritics sensitive" AutoPostBack="true" OnCheckedChanged="ddlLanguages_SelectedIndexChanged" /></p>
        <asp:Label ID="lblError" runat="server" CssClass="ms-error" />
        <asp:Menu ID="mnuTabs" runat="server" Orientation="Horizontal" CssClass="TabTitles" StaticMenuItemStyle-CssClass="TabTitle" StaticSelectedStyle-CssClass="TabTitleSelected" OnMenuItemClick="mnuTabs_MenuItemClick">
            <Items>
                <asp:MenuItem Text="Synonyms" Value="Synonyms" Selected="true" />
                <asp:MenuItem Text="Replacements" Value="Replacements" />
            </Items>
        </asp:Menu>
        <asp:Panel ID="pnlSynonyms" runat="server" CssClass="Tab">
            <table>
                <tr>
                    <td valign="top">
                        <b>Synonym groups</b><br />
                        <asp:TextBox ID="txtNewSynonymName" runat="server" />
                        <asp:ImageButton ID="cmdNewSynonymName" runat="server" ImageUrl="/_layouts/images/newitem.gif" AlternateText="Add group" OnClick="cmdNewSynonymName_Click" />
                        <asp:ImageButton ID="cmdDelteSynonymName" runat="server" ImageUrl="/_layouts/images/delitem.gif" AlternateText="Delete group" OnClick="cmdDelteSynonymName_Click" /><br />
                        <asp:ListBox ID="lstSynonyms" runat="server" Rows="10" Width="220px" AutoPostBack="true" OnSelectedIndexChanged="lstSynonyms_SelectedIndexChanged" />
                    </td>
                    <td valign="top">
                        <b>Words of the group</b><br />
                        <asp:TextBox ID="txtNewSynonym" runat="server" />
                        <asp:ImageButton ID="cmdNewSynonym" runat="server" ImageUrl="/_layouts/images/newitem.gif" AlternateText="Add word" OnClick="cmdNewSynonym_Click" />
                        <asp:ImageButton ID="cmdDeleteSynonym" runat="server" ImageUrl="/_layouts/images/delitem.gif" AlternateText="Delete word" OnClick="cmdDeleteSynonym_Click" /><br />
                        <asp:ListBox ID="lstWordSynonyms" runat="server" Rows="10" Width="220px" />
                    </td>
                </tr>
            </table>
        </asp:Panel>
        <asp:Panel ID="pnlReplacement" runat="server" CssClass="Tab">
            <table>
                <tr>
                    <td valign="top">
                        <b>Replacements</b><br />
                        <asp:TextBox ID="txtNewReplacemntName" runat="server" />
                        <asp:ImageButton ID="cmdNewReplacemntName" runat="server" ImageUrl="/_layouts/images/newitem.gif" AlternateText="Add replacement" OnClick="cmdNewReplacemntName_Click" />
                        <asp:ImageButton ID="cmdDeleteReplacemntName" runat="server" ImageUrl="/_layouts/images/delitem.gif" AlternateText="Delete replacement" OnClick="cmdDeleteReplacemntName_Click" /><br />
                        <asp:ListBox ID="lstReplacement" runat="server" Rows="10" Width="200px" AutoPostBack="true" OnSelectedIndexChanged="lstReplacement_SelectedIndexChanged" />
                    </td>
                    <td valign="top">
                        <b>Patterns</b><br />
                        <asp:TextBox ID="txtNewPattern" runat="server" />
                        <asp:ImageButton ID="cmdNewPattern" runat="server" ImageUrl="/_layouts/images/newitem.gif" AlternateText="Add pattern" OnClick="cmdNewPattern_Click" />
                        <asp:ImageButton ID="cmdDeletecmdNewPattern" runat="server" ImageUrl="/_layouts/images/delitem.gif" AlternateText="Delete pattern" OnClick="cmdDeletecmdNewPattern_Click" /><br />
                        <asp:ListBox ID="lstPattern" runat="server" Rows="10" Width="200px" />
                    </td>
                    <td valign="top">
                        <b>Substitutions</b><br />
                        <asp:TextBox ID="txtNewSubstitution" runat="server" />
                        <asp:ImageButton ID="cmdNewSubstitution" runat="server" ImageUrl="/_layouts/images/newitem.gif" AlternateText="Add substitution" OnClick="cmdNewSubstitution_Click" />
                        <asp:ImageButton ID="cmdDeleteSubstitution" runat="server" ImageUrl="/_layouts/images/delitem.gif" AlternateText="Delete substitution" OnClick="cmdDeleteSubstitution_Click" /><br />
                        <asp:ListBox ID="lstSubstitution" runat="server" Rows="10" Width="200px" />
                    </td>
                </tr>
            </table>
        </asp:Panel>
        <p>
            <asp:Button ID="cmdSave" runat="server" Text="Save" OnClick="cmdSave_Click" />
            <asp:Button ID="cmdCancel" runat="server" Text="Cancel" OnClick="cmdCancel_Click" />
        </p>
    </form>
</body>
</html>
