<%@ Page Language="C#" AutoEventWireup="true" Inherits="Talnevan.Search.Managed.Metadata.AdminPage.MangaedPropertiesManager, Talnevan.Search.Managed.Metadata.AdminPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Managed Properties Manager</title>
    <asp:Literal ID="ltrStyle" runat="server" />
</head>
<body>
    <form id="form1" runat="server">
        <h1>Managed Properties Manager</h1>
        <div id="divManProp" runat="server" class="TabsMain">
            <p>Shared Services Provider:
                <asp:DropDownList ID="ddlShared" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlShared_SelectedIndexChanged" /></p>
            <asp:Menu ID="mnuTabs" runat="server" Orientation="Horizontal" CssClass="TabTitles" StaticMenuItemStyle-CssClass="TabTitle" StaticSelectedStyle-CssClass="TabTitleSelected" OnMenuItemClick="mnuTabs_MenuItemClick">
                <Items>
                    <asp:MenuItem Text="Export" Value="export" Selected="true" />
                    <asp:MenuItem Text="Import" Value="import" />
                </Items>
            </asp:Menu>
            <div class="Tab">
                <asp:Panel ID="pnlExport" runat="server" />
                <asp:Panel ID="pnlImport" runat="server" />
                <asp:Xml ID="mXmlProperties" runat="server" />
                <p><asp:LinkButton ID="lkbExpImp" runat="server" OnClick="lkbExpImp_Click" /></p>
            </div>
        </div>
    </form>
</body>
</html>
