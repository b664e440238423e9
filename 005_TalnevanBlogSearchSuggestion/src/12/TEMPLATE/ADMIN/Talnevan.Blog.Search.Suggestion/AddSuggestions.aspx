<%@ Page Language="C#" AutoEventWireup="true" Inherits="Talnevan.Blog.Search.Suggestion.AddSuggestions, Talnevan.Blog.Search.Suggestion" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Query Suggestions</title>
    <script type="text/javascript">
        function IdSearchService() { return document.getElementById('<%= mIdSeachSvcSelected.ClientID %>').value; }
        function IdSearchApp() { return document.getElementById('<%= mIdAppSelected.ClientID %>').value; }

        // Reply of every operation: service id, service name, application id and application name
        // joined by ":|". The ids are kept and the page posts back so the grid reloads.
        function GetResultSuggestion(result, context) {
            var lParts = result.split(':|');
            document.getElementById('<%= mIdSeachSvcSelected.ClientID %>').value = lParts[0];
            document.getElementById('<%= mIdAppSelected.ClientID %>').value = lParts[2];
            __doPostBack('', 'ReloadUpdatePanelGrid');
        }

        function GetResultSuggestionError(message, context) {
            document.getElementById('suggestionError').innerText = message;
        }

        function NewSuggestion() {
            window.open('AddNewWordSuggestion.aspx', 'AddNewWordSuggestion', 'width=500,height=220');
        }

        // Called by AddNewWordSuggestion.aspx with the phrase typed there.
        function AddWordSuggestion(phrase) {
            SendSuggestionToTheServer('addWord:|' + IdSearchService() + ':|' + IdSearchApp() + ':|' + phrase, '');
        }

        function DeleteSuggestion() {
            SendSuggestionToTheServer('deleteWord:|' + IdSearchService() + ':|' + IdSearchApp(), '');
        }

        function RunJobSuggestion() {
            SendSuggestionToTheServer('runJob:|' + IdSearchService() + ':|' + IdSearchApp(), '');
        }

        function ChangeSearchApplication() {
            window.open('SrvAppsSearchsSuggestion.aspx', 'SrvAppsSearchsSuggestion', 'width=600,height=400');
        }

        // Called by SrvAppsSearchsSuggestion.aspx with the ids of the clicked row.
        function ChangedSvcApp(idSearchService, idSearchApp) {
            SendSuggestionToTheServer('changedSvcApp:|' + idSearchService + ':|' + idSearchApp, '');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <SharePoint:SPRibbon ID="Ribbon" runat="server">
            <input type="button" value="New Suggestion" onclick="NewSuggestion()" />
            <input type="button" value="Delete Suggestion" onclick="DeleteSuggestion()" />
            <input type="button" value="Prepare Query Suggestions" onclick="RunJobSuggestion()" />
            <input type="button" value="Change Service Application" onclick="ChangeSearchApplication()" />
        </SharePoint:SPRibbon>
        <h2><asp:Label ID="lblSearchApp" runat="server" /></h2>
        <div id="suggestionError" class="ms-error"></div>
        <asp:HiddenField ID="mIdSeachSvcSelected" runat="server" />
        <asp:HiddenField ID="mIdAppSelected" runat="server" />
        <SharePoint:SPGridView ID="lSpGridSuggestion" runat="server" AutoGenerateColumns="false" SelectedRowStyle-CssClass="ms-selectednav">
            <Columns>
                <asp:BoundField DataField="Phrase" HeaderText="Always Suggest Phrases" HtmlEncode="false" />
                <asp:CommandField ShowSelectButton="true" SelectText="Select" />
            </Columns>
        </SharePoint:SPGridView>
    </form>
</body>
</html>
