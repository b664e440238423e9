<%@ Control Language="C#" AutoEventWireup="true" Inherits="Talnevan.Search.Managed.Metadata.AdminPage.UCManagedPorpertiesList, Talnevan.Search.Managed.Metadata.AdminPage" %>
<script type="text/javascript">
    // Keeps the hidden propSelected field as the ticked rows' MetadataProperty_Id values joined by ";".
    function TogglePropertySelected(pCheck, pId) {
        var lField = document.getElementById('propSelected');
        var lIds = lField.value.split(';').filter(function (x) { return x !== '' && x !== pId; });
        if (pCheck.checked) lIds.push(pId);
        lField.value = lIds.join(';');
    }

    // Ticks again, after a page change, the rows already chosen.
    window.addEventListener('load', function () {
        var lIds = ';' + document.getElementById('propSelected').value + ';';
        var lChecks = document.querySelectorAll('input[data-property-id]');
        for (var i = 0; i < lChecks.length; i++) {
            lChecks[i].checked = lIds.indexOf(';' + lChecks[i].getAttribute('data-property-id') + ';') >= 0;
        }
    });
</script>
<asp:Literal ID="propSelected" runat="server" EnableViewState="false" />
<div id="lError" runat="server" class="ms-error"></div>
<asp:Xml ID="mXmlCtoProperties" runat="server" />
<SharePoint:SPGridView ID="mSpGridProperties" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10">
    <Columns>
        <asp:TemplateField>
            <ItemTemplate>
                <input type="checkbox" data-property-id="<%# Eval("MetadataProperty_Id") %>" onclick="TogglePropertySelected(this, '<%# Eval("MetadataProperty_Id") %>')" />
            </ItemTemplate>
        </asp:TemplateField>
        <asp:BoundField DataField="PropertyName" HeaderText="Property" />
        <asp:BoundField DataField="Type" HeaderText="Type" />
        <asp:BoundField DataField="UseInScope" HeaderText="Use in scopes" />
        <asp:BoundField DataField="MayBeDeleted" HeaderText="May be deleted" />
    </Columns>
</SharePoint:SPGridView>
