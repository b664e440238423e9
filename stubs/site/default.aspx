<%@ Page Language="C#" %>
<%@ Register TagPrefix="Search" Namespace="Talnevan.Blog.Search.UI.WebParts" Assembly="Talnevan.Blog.Search.UI.WebParts" %>
<%@ Register TagPrefix="Map" Namespace="Talnevan.Blog.VirtualEarth.WSP" Assembly="Talnevan.Blog.VirtualEarth.WSP" %>
<%-- Stand-in for a SharePoint web part page holding the project's three web parts. Its plain tool
     pane sets the map web part's list name, showing the error when the web part refuses it. As
     SharePoint's shared personalization does, the applied name is kept with the site (in the root
     web's property bag) and the web part is built with it on every request. --%>
<script runat="server">
    protected void Page_Init(object sender, EventArgs e)
    {
        Microsoft.SharePoint.SPWeb web = Microsoft.SharePoint.SPContext.Current.Web;
        string list = Request.Form["MapList"];
        try
        {
            if (web.AllProperties["MapList"] != null)
                TalnevanBlogVirtualEarthWebPart.NombreLista = (string)web.AllProperties["MapList"];
            if (string.IsNullOrEmpty(list)) return;
            TalnevanBlogVirtualEarthWebPart.NombreLista = list;
            web.AllProperties["MapList"] = list;
            web.Update();
        }
        catch (Exception ex)
        {
            ToolPaneError.Text = ex.Message;
            return;
        }
        // The page is built again with the kept setting, as on a later visit.
        Response.Redirect(Request.RawUrl);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Talnevan Blog</title></head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" />
  <h1><%= Microsoft.SharePoint.SPContext.Current.Web.Title %></h1>
  <p><a href="?k=ventas">?k=ventas</a> | <a href="?k=mapas&amp;s=Blogs">?k=mapas&amp;s=Blogs</a> | <a href="_layouts/settings.aspx">Site settings</a></p>
  <h2>Search results (keyword)</h2>
  <Search:WebPartResultadoSearch ID="WebPartResultadoSearch" runat="server" />
  <h2>Search results (SQL)</h2>
  <Search:WebPartResultadoSearchSql ID="WebPartResultadoSearchSql" runat="server" />
  <h2>Map</h2>
  <Map:TalnevanBlogVirtualEarthWebPart ID="TalnevanBlogVirtualEarthWebPart" runat="server" NombreLista="Puntos" />
  <p>Tool pane, List Map: <asp:TextBox ID="MapList" runat="server" /> <asp:Button ID="ApplyMapList" runat="server" Text="Apply" />
  <asp:Label ID="ToolPaneError" runat="server" CssClass="ms-error" /></p>
</form>
</body>
</html>
