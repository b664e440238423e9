<%@ Page Language="C#" AutoEventWireup="true" Inherits="Talnevan.Blog.Search.Suggestion.AddNewWordSuggestions, Talnevan.Blog.Search.Suggestion" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>New Suggestion</title>
    <script type="text/javascript">
        // Hands the phrase back to AddSuggestions.aspx, which sends it to the server.
        function AcceptNewWord() {
            var lPhrase = document.getElementById('txtNewWord').value;
            if (window.opener && window.opener.AddWordSuggestion) {
                window.opener.AddWordSuggestion(lPhrase);
            }
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <p>Phrase: <input type="text" id="txtNewWord" /></p>
        <p><input type="button" value="OK" onclick="AcceptNewWord()" /> <input type="button" value="Cancel" onclick="window.close()" /></p>
    </form>
</body>
</html>
