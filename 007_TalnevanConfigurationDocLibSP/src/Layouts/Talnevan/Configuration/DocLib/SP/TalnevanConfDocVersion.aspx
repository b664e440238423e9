<%@ Page Language="C#" AutoEventWireup="true" Inherits="Talnevan.Configuration.DocLib.SP.Layouts.Talnevan.Configuration.DocLib.SP.TalnevanConfDocVersion, Talnevan.Configuration.DocLib.SP" %>
<%@ Register TagPrefix="wssuc" TagName="InputFormSection" Src="/_controltemplates/InputFormSection.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title><asp:Literal runat="server" Text="<%$Resources:TalnevanConfigDocLib,ConfVer_Title%>" /></title>
    <script type="text/javascript">
        function Radio(pList, pIndex) { return document.getElementById(pList + '_' + pIndex); }

        // Draft item security only applies while content approval is required.
        function docApprovalChangeOptionsHandler() {
            var lApproval = Radio('<%= docApproval.ClientID %>', 0).checked;
            for (var i = 0; i < 3; i++) {
                var lOption = Radio('<%= docSecurity.ClientID %>', i);
                if (lOption) lOption.disabled = !lApproval && !Radio('<%= docVersion.ClientID %>', 2).checked;
            }
        }

        // The version limits apply only when versions are kept; drafts only with minor versions.
        function docVersioningChangeOptionsHandler() {
            var lNone = Radio('<%= docVersion.ClientID %>', 0).checked;
            var lMinor = Radio('<%= docVersion.ClientID %>', 2).checked;
            document.getElementById('<%= chkMajorVersion.ClientID %>').disabled = lNone;
            document.getElementById('<%= txtNumberMajorVs.ClientID %>').disabled = lNone;
            document.getElementById('<%= chkDraftVersion.ClientID %>').disabled = !lMinor;
            document.getElementById('<%= txtNumberDraftVs.ClientID %>').disabled = !lMinor;
            docApprovalChangeOptionsHandler();
        }

        // Registered by the server after saving; it runs before the page's body exists.
        function OklVersioningConfiguration() {
            window.addEventListener('load', function () {
                document.getElementById('mStatusOk').innerText = 'The settings were saved on the chosen lists.';
            });
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="mScriptManager" runat="server" />
        <input type="hidden" name="mhdItemSelected" value="<%= HttpUtility.HtmlEncode(Request.Form["mhdItemSelected"]) %>" />
        <input type="hidden" id="mhdTypeList" runat="server" />
        <h1><SharePoint:EncodedLiteral ID="Encodedliteral1" runat="server" Text="<%$Resources:TalnevanConfigDocLib,ConfVer_Title%>" /></h1>
        <p><SharePoint:EncodedLiteral ID="Encodedliteral2" runat="server" Text="<%$Resources:TalnevanConfigDocLib,ConfVer_Desc%>" /></p>
        <div id="mStatusOk" class="ms-status-notification"></div>
        <asp:Label ID="mLblError" runat="server" CssClass="ms-error" />
        <wssuc:InputFormSection ID="mApprovalSection" runat="server" Title="<%$Resources:TalnevanConfigDocLib,ConfVerApproval_Title%>" Description="<%$Resources:TalnevanConfigDocLib,ConfVerApproval_Desc%>">
            <InputFormControls>
                <asp:Literal runat="server" Text="<%$Resources:TalnevanConfigDocLib,ContentApproval_LabelText%>" />
                <asp:RadioButtonList ID="docApproval" runat="server">
                    <asp:ListItem Text="<%$Resources:TalnevanConfigDocLib,docApproval_Option1%>" />
                    <asp:ListItem Text="<%$Resources:TalnevanConfigDocLib,docApproval_Option2%>" Selected="True" />
                </asp:RadioButtonList>
            </InputFormControls>
        </wssuc:InputFormSection>
        <wssuc:InputFormSection ID="mVersionSection" runat="server" Title="<%$Resources:TalnevanConfigDocLib,DocumentVersion_Title%>" Description="<%$Resources:TalnevanConfigDocLib,DocumentVersion_Desc%>">
            <InputFormControls>
                <asp:Literal runat="server" Text="<%$Resources:TalnevanConfigDocLib,DocVersion_LabelText_Versioning%>" />
                <asp:RadioButtonList ID="docVersion" runat="server">
                    <asp:ListItem Text="<%$Resources:TalnevanConfigDocLib,docVersion_Optioin1%>" Selected="True" />
                    <asp:ListItem Text="<%$Resources:TalnevanConfigDocLib,docVersion_Optioin2%>" />
                    <asp:ListItem Text="<%$Resources:TalnevanConfigDocLib,docVersion_Optioin3%>" />
                </asp:RadioButtonList>
                <p><asp:Literal runat="server" Text="<%$Resources:TalnevanConfigDocLib,DocumentMajorMinorLimit_Desc%>" /></p>
                <asp:CheckBox ID="chkMajorVersion" runat="server" Text="<%$Resources:TalnevanConfigDocLib,chkMajorVersion_Text%>" />
                <asp:TextBox ID="txtNumberMajorVs" runat="server" Columns="5" ToolTip="<%$Resources:TalnevanConfigDocLib,txtNumberMajorVs_Text%>" />
                <asp:RegularExpressionValidator ID="mReValidator" runat="server" ControlToValidate="txtNumberMajorVs" ValidationExpression="^\d+$" Display="Dynamic" ErrorMessage="<%$Resources:TalnevanConfigDocLib,txtNumberMajorVsValidation%>" /><br />
                <asp:CheckBox ID="chkDraftVersion" runat="server" Text="<%$Resources:TalnevanConfigDocLib,chkDraftVersion_Text%>" />
                <asp:TextBox ID="txtNumberDraftVs" runat="server" Columns="5" ToolTip="<%$Resources:TalnevanConfigDocLib,txtNumberDraftVs_Text%>" />
                <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txtNumberDraftVs" ValidationExpression="^\d+$" Display="Dynamic" ErrorMessage="<%$Resources:TalnevanConfigDocLib,txtNumberMajorVsValidation%>" />
            </InputFormControls>
        </wssuc:InputFormSection>
        <wssuc:InputFormSection ID="mSecuritySection" runat="server" Title="<%$Resources:TalnevanConfigDocLib,DocumentItemSecurity_Title%>" Description="<%$Resources:TalnevanConfigDocLib,DocumentItemSecurity_Desc%>">
            <InputFormControls>
                <asp:Literal runat="server" Text="<%$Resources:TalnevanConfigDocLib,DocSecurity_Labeltext%>" />
                <asp:RadioButtonList ID="docSecurity" runat="server">
                    <asp:ListItem Text="<%$Resources:TalnevanConfigDocLib,docSecurity_Option1%>" Selected="True" />
                    <asp:ListItem Text="<%$Resources:TalnevanConfigDocLib,docSecurity_Option2%>" />
                    <asp:ListItem Text="<%$Resources:TalnevanConfigDocLib,docSecurity_Option3%>" />
                </asp:RadioButtonList>
            </InputFormControls>
        </wssuc:InputFormSection>
        <wssuc:InputFormSection ID="mCheckOutSection" runat="server" Visible="false" Title="<%$Resources:TalnevanConfigDocLib,DocumentCheckOut_Title%>" Description="<%$Resources:TalnevanConfigDocLib,DocumentCheckOut_Desc%>">
            <InputFormControls>
                <asp:Literal runat="server" Text="<%$Resources:TalnevanConfigDocLib,DocCheckOut_LabelText%>" />
                <asp:RadioButtonList ID="docCheckOut" runat="server">
                    <asp:ListItem Text="<%$Resources:TalnevanConfigDocLib,docCheckOut_Option1%>" />
                    <asp:ListItem Text="<%$Resources:TalnevanConfigDocLib,docCheckOut_Option2%>" Selected="True" />
                </asp:RadioButtonList>
            </InputFormControls>
        </wssuc:InputFormSection>
        <asp:PlaceHolder ID="Placeholder1" runat="server">
            <asp:Button ID="mbtnOk" runat="server" Text="<%$Resources:TalnevanConfigDocLib,mbtnOk%>" OnClick="mBtnOk_Click" />
        </asp:PlaceHolder>
    </form>
</body>
</html>
