<%@ Control Language="C#" AutoEventWireup="true" Inherits="Talnevan.Search.Managed.Metadata.AdminPage.UCImportManagedPorperties, Talnevan.Search.Managed.Metadata.AdminPage" %>
<p>XML file of managed properties (as the export writes it):</p>
<p><asp:FileUpload ID="mUploadXml" runat="server" />
    <%-- The page's Import link runs the import; this button sends the file the same way. --%>
    <asp:Button ID="mBtnImport" runat="server" Text="Import" OnClientClick="__doPostBack('lkbExpImp', ''); return false;" /></p>
<div id="mError" runat="server" class="ms-error"></div>
