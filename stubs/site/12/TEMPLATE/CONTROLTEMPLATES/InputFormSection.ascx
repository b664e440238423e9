<%@ Control Language="C#" ClassName="InputFormSection" %>
<%-- Stand-in for SharePoint's InputFormSection control template: a titled section of a form whose
     InputFormControls template is instantiated once, so its controls belong to the page. --%>
<script runat="server">
    public string Title { get; set; }
    public string Description { get; set; }

    [TemplateInstance(TemplateInstance.Single), PersistenceMode(PersistenceMode.InnerProperty)]
    public ITemplate InputFormControls { get; set; }

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        if (InputFormControls != null) InputFormControls.InstantiateIn(Holder);
    }
</script>
<div class="ms-inputformsection">
    <h3 class="ms-standardheader"><%= Title %></h3>
    <div class="ms-descriptiontext"><%= Description %></div>
    <asp:PlaceHolder ID="Holder" runat="server" />
</div>
