<%@ Control Language="C#" AutoEventWireup="false" %>
<%-- The control adds its toolbar, map and hidden fields to this template's container. --%>
<SharePoint:RenderingTemplate ID="GeoLocation" runat="server">
    <Template></Template>
</SharePoint:RenderingTemplate>
