<%@ Page Language="C#" AutoEventWireup="true" Inherits="Talnevan.Jobs.RunJobs.AdminPage.RunJobsSharePoint, Talnevan.Jobs.RunJobs.AdminPage" %>
<%@ Register TagPrefix="Admin" Namespace="Microsoft.SharePoint.ApplicationPages.Administration" Assembly="Microsoft.SharePoint" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Timer Job Definitions</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Timer Job Definitions</h1>
        <p>View:
            <SharePoint:Menu ID="MenuViewSelector" runat="server">
                <SharePoint:MenuItemTemplate runat="server" Text="All" ClientOnClickNavigateUrl="RunJobsSharePoint.aspx?View=All" />
                <SharePoint:MenuItemTemplate runat="server" Text="Service" ClientOnClickNavigateUrl="RunJobsSharePoint.aspx?View=Service" />
                <SharePoint:MenuItemTemplate runat="server" Text="Web Application" ClientOnClickNavigateUrl="RunJobsSharePoint.aspx?View=WebApplication" />
            </SharePoint:Menu>
            <SharePoint:ServiceSelector ID="ServiceSelector" runat="server" />
            <SharePoint:WebApplicationSelector ID="WebApplicationSelector" runat="server" />
        </p>
        <Admin:AdministrationDataSourceControl ID="JobDefinitionsDS" runat="server" />
        <%-- Bound on every request, so a new choice in a selector shows at once. --%>
        <SharePoint:SPGridView ID="JobDefinitionsGrid" runat="server" DataSourceID="JobDefinitionsDS" AutoGenerateColumns="false" EnableViewState="false">
            <Columns>
                <asp:TemplateField HeaderText="Title">
                    <ItemTemplate>
                        <a href="RunEditJobSharePoint.aspx?JobId=<%# GetUrlJob((string)Eval("EditUrl")) %>"><%# HttpUtility.HtmlEncode((string)Eval("Title")) %></a>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="WebApplicationName" HeaderText="Web Application" />
                <asp:BoundField DataField="ServiceName" HeaderText="Service" />
                <asp:BoundField DataField="Schedule" HeaderText="Schedule Type" />
                <asp:BoundField DataField="LastRunTime" HeaderText="Last Run" />
                <asp:CheckBoxField DataField="IsDisabled" HeaderText="Disabled" />
            </Columns>
        </SharePoint:SPGridView>
    </form>
</body>
</html>
