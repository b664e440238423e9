<%@ Control Language="C#" AutoEventWireup="false" %>
<SharePoint:RenderingTemplate ID="txtUniqueColumn" runat="server">
    <Template>
        <asp:TextBox ID="txtValueField" runat="server" />
        <asp:RequiredFieldValidator ID="rfvTxtValueField" runat="server" ControlToValidate="txtValueField" Display="Dynamic" ErrorMessage="Debe ingresar un valor." Enabled="false" />
        <span class="ms-formvalidation uniqueFieldMessage"></span>
        <script type="text/javascript">
            // Asks the server (CheckUniqeField, registered by the control) whether the list holds the value.
            function OnCallbackCheckField(pValue) {
                CheckUniqeField(pValue, '');
            }

            // Shows the reply beside the box: a message when the value exists, nothing otherwise.
            function OnCallbackComplete(pResult, pContext) {
                var lMessages = document.querySelectorAll('.uniqueFieldMessage');
                for (var i = 0; i < lMessages.length; i++) {
                    lMessages[i].innerText = pResult;
                }
            }
        </script>
    </Template>
</SharePoint:RenderingTemplate>
