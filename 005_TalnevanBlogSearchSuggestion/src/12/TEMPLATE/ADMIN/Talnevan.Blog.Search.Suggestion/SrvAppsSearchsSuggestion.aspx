<%@ Page Language="C#" AutoEventWireup="true" Inherits="Talnevan.Blog.Search.Suggestion.SrvAppsSearchsSuggestions, Talnevan.Blog.Search.Suggestion" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Search Service Applications</title>
    <script type="text/javascript">
        // Hands the clicked row's ids back to AddSuggestions.aspx.
        function SelectSearchEngineID(idSearchService, idSearchApp) {
            if (window.opener && window.opener.ChangedSvcApp) {
                window.opener.ChangedSvcApp(idSearchService, idSearchApp);
            }
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <p>Search Service:
            <asp:DropDownList ID="mDdlSearchService" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSearchSvc_SelectedIndexChanged" /></p>
        <%-- Without view state the rows are only made while binding, when they have their data item. --%>
        <SharePoint:SPGridView ID="lSpGridSuggestion" runat="server" AutoGenerateColumns="false" EnableViewState="false" OnRowCreated="lSpGridSuggestion_RowCreated">
            <Columns>
                <asp:BoundField DataField="DisplayName" HeaderText="Service Application" />
                <asp:BoundField DataField="Name" HeaderText="Name" />
            </Columns>
        </SharePoint:SPGridView>
    </form>
</body>
</html>
