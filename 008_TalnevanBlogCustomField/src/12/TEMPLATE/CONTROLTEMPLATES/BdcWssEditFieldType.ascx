<%@ Control Language="C#" AutoEventWireup="false" Inherits="Talnevan.Blog.CustomField.BdcWssEditFieldType, Talnevan.Blog.CustomField.BdcWss" %>
<table class="ms-authoringcontrols">
    <tr>
        <td>Cadena de conexión (OleDb):</td>
        <td><asp:TextBox ID="txtConnectionString" runat="server" Columns="60" />
            <asp:Button ID="cmdTestConnection" runat="server" Text="Probar conexión" />
            <asp:Label ID="lblTestConnection" runat="server" /></td>
    </tr>
    <tr>
        <td>Consulta (primera columna):</td>
        <td><asp:TextBox ID="txtSelect" runat="server" Columns="60" />
            <asp:Button ID="cmdTestSelect" runat="server" Text="Probar consulta" />
            <asp:Label ID="lblTestSelect" runat="server" /></td>
    </tr>
    <tr>
        <td></td>
        <td><asp:DropDownList ID="ddlSelectResult" runat="server" Visible="false" /></td>
    </tr>
</table>
