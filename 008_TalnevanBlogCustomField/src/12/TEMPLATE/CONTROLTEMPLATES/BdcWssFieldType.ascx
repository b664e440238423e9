<%@ Control Language="C#" AutoEventWireup="false" %>
<SharePoint:RenderingTemplate ID="BdcWss" runat="server">
    <Template>
        <asp:DropDownList ID="ddlResultSelect" runat="server" />
    </Template>
</SharePoint:RenderingTemplate>
