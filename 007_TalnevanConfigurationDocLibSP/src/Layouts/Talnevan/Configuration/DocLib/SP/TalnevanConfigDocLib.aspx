<%@ Page Language="C#" AutoEventWireup="true" Inherits="Talnevan.Configuration.DocLib.SP.Layouts.Talnevan.Configuration.DocLib.SP.TalnevanConfigDocLib, Talnevan.Configuration.DocLib.SP" %>
<%@ Register TagPrefix="wssuc" TagName="InputFormSection" Src="/_controltemplates/InputFormSection.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title><asp:Literal runat="server" Text="<%$Resources:TalnevanConfigDocLib,ConfPage_Title%>" /></title>
    <script type="text/javascript">
        function AddStatusLog(pMessage, pClass) {
            var lEntry = document.createElement('div');
            lEntry.className = pClass;
            lEntry.innerText = pMessage;
            document.getElementById('mStatusLog').appendChild(lEntry);
        }

        function AddNotificationStatusLog(pMessage) { AddStatusLog(pMessage, 'ms-status-notification'); }

        function AddErrorStatusLog(pMessage) { AddStatusLog(pMessage, 'ms-status-error'); }

        // Sends VerConf with the form as it is now (partial postbacks changed its view state).
        function ConfigureLists() {
            window.__theFormPostData = '';
            WebForm_InitCallback();
            SendToTheServer('VerConf', '');
        }

        // The reply is the chosen lists as XML: the versioning page gets it in mhdItemSelected.
        function GetResult(pResult, pContext) {
            if (pResult == 'Error') {
                GetResultError(pResult, pContext);
                return;
            }
            var lForm = document.createElement('form');
            lForm.method = 'post';
            lForm.action = 'TalnevanConfDocVersion.aspx?Type=' + encodeURIComponent(document.getElementById('<%= mCmbLst.ClientID %>').value);
            var lField = document.createElement('input');
            lField.type = 'hidden';
            lField.name = 'mhdItemSelected';
            lField.value = pResult;
            lForm.appendChild(lField);
            document.body.appendChild(lForm);
            lForm.submit();
        }

        function GetResultError(pError, pContext) {
            AddErrorStatusLog('No list has been chosen to configure.');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="mScriptManager" runat="server" />
        <h1><SharePoint:EncodedLiteral ID="Encodedliteral1" runat="server" Text="<%$Resources:TalnevanConfigDocLib,ConfPage_Title%>" /></h1>
        <p><SharePoint:EncodedLiteral ID="Encodedliteral2" runat="server" Text="<%$Resources:TalnevanConfigDocLib,ConfPage_Desc%>" /></p>
        <div id="mStatusLog"></div>
        <wssuc:InputFormSection ID="onetidMngFieldTB" runat="server" Title="<%$Resources:TalnevanConfigDocLib,ConfPage_lblCmbLst%>">
            <InputFormControls>
                <asp:Label ID="lblCmbLst" runat="server" Text="<%$Resources:TalnevanConfigDocLib,ConfPage_lblCmbLst%>" AssociatedControlID="mCmbLst" />
                <asp:DropDownList ID="mCmbLst" runat="server" AutoPostBack="true" OnSelectedIndexChanged="mCmbLst_SelectedIndexChanged" />
            </InputFormControls>
        </wssuc:InputFormSection>
        <asp:UpdatePanel ID="mUpPanel" runat="server">
            <ContentTemplate>
                <table>
                    <tr>
                        <td valign="top">
                            <SharePoint:SPTreeView ID="mTrvWebs" runat="server" OnSelectedNodeChanged="mTreeViewSite_SelectedNodeChanged" />
                        </td>
                        <td valign="top">
                            <h3><asp:Label ID="mLblTitleDocList" runat="server" Text="<%$Resources:TalnevanConfigDocLib,ConfPage_mLblTitleDocList%>" /></h3>
                            <asp:ListView ID="mLstViewDocList" runat="server" DataKeyNames="GuidSite,GuidWeb,GuidList" OnItemCommand="mLstViewDocList_ItemCommand">
                                <LayoutTemplate><table class="ms-listviewtable"><tr runat="server" id="itemPlaceholder" /></table></LayoutTemplate>
                                <ItemTemplate>
                                    <tr>
                                        <td><%# Eval("TitleWeb") %></td>
                                        <td><%# Eval("TitleList") %></td>
                                        <td><asp:LinkButton ID="mLnkAdd" runat="server" CommandName="Add" CommandArgument='<%# Eval("GuidList") %>' Text="<%$Resources:TalnevanConfigDocLib,AddAction%>" /></td>
                                    </tr>
                                </ItemTemplate>
                            </asp:ListView>
                        </td>
                        <td valign="top">
                            <h3><asp:Label ID="mLblLsitToConfigure" runat="server" Text="<%$Resources:TalnevanConfigDocLib,MenuSharePointTitleCustomAction%>" /></h3>
                            <asp:ListView ID="mLstViewListsToConfigured" runat="server" DataKeyNames="GuidSite,GuidWeb,GuidList" OnItemCommand="mLstListstoconfigured_ItemCommand">
                                <LayoutTemplate><table class="ms-listviewtable"><tr runat="server" id="itemPlaceholder" /></table></LayoutTemplate>
                                <ItemTemplate>
                                    <tr>
                                        <td><%# Eval("TitleWeb") %></td>
                                        <td><%# Eval("TitleList") %></td>
                                        <td><asp:LinkButton ID="mLnkRemove" runat="server" CommandName="Remove" CommandArgument='<%# Eval("GuidList") %>' Text="<%$Resources:TalnevanConfigDocLib,RemoveAction%>" /></td>
                                    </tr>
                                </ItemTemplate>
                            </asp:ListView>
                        </td>
                    </tr>
                </table>
            </ContentTemplate>
        </asp:UpdatePanel>
        <p>
            <span id="Span1" runat="server"><input type="button" value="<%$Resources:TalnevanConfigDocLib,RibbonGroupVersioningCommandLabel%>" runat="server" onclick="ConfigureLists()" /></span>
            <SharePoint:EncodedLiteral ID="Encodedliteral3" runat="server" Text="<%$Resources:TalnevanConfigDocLib,RibbonGroupVersioningCommandDesc%>" />
        </p>
    </form>
</body>
</html>
