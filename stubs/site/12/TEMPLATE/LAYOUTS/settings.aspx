<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%-- Stand-in for SharePoint's site settings page: the site's webs and lists, with their item forms. --%>
<script runat="server">
    void AddWeb(SPWeb web, int depth)
    {
        Webs.Text += "<li style=\"margin-left:" + (depth * 20) + "px\">" + HttpUtility.HtmlEncode(web.Title) + " (" + HttpUtility.HtmlEncode(web.Url) + ")<ul>";
        foreach (SPList list in web.Lists)
        {
            Webs.Text += "<li>" + HttpUtility.HtmlEncode(list.Title) + " [" + list.BaseType + (list.Hidden ? ", hidden" : "") + "]"
                + (web.ID == SPContext.Current.Web.ID ? " <a href=\"listform.aspx?List=" + list.ID + "\">new item</a>" : "") + "</li>";
        }
        Webs.Text += "</ul></li>";
        foreach (SPWeb sub in web.Webs) AddWeb(sub, depth + 1);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        AddWeb(SPContext.Current.Web, 0);
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Site Settings</title></head>
<body>
<h1>Site Settings: <%= HttpUtility.HtmlEncode(SPContext.Current.Web.Title) %></h1>
<ul><asp:Literal ID="Webs" runat="server" /></ul>
</body>
</html>
