<%@ Control Language="C#" ClassName="setup" %>
<%@ Import Namespace="framework_business" %>
<script runat="server">
    public string ActivePanel = string.Empty;
    protected oSetup cSetup = new oSetup();

    /// <summary>Shows the site's setup values in the panel that ActivePanel names (site, website or email).</summary>
    public void ReloadControl()
    {
        cSetup = handler.ReturnSetup(false);
        pnlSite.Visible = ActivePanel == "site";
        pnlWebsite.Visible = ActivePanel == "website";
        pnlEmail.Visible = ActivePanel == "email";
        DataBind();
    }
</script>
<asp:Panel ID="pnlSite" runat="server" Visible="false">
    <dl><dt>Customer</dt><dd><%# cSetup.customer %></dd><dt>Trading as</dt><dd><%# cSetup.tradingAs %></dd><dt>Code</dt><dd><%# cSetup.code %></dd></dl>
</asp:Panel>
<asp:Panel ID="pnlWebsite" runat="server" Visible="false">
    <dl><dt>Website</dt><dd><%# cSetup.isWebsite %></dd><dt>Secure path</dt><dd><%# cSetup.securePath %></dd><dt>Theme</dt><dd><%# cSetup.theme %></dd><dt>Logo</dt><dd><%# cSetup.logoUploaded %></dd></dl>
</asp:Panel>
<asp:Panel ID="pnlEmail" runat="server" Visible="false">
    <dl><dt>Communication email</dt><dd><%# cSetup.communicationEmail %></dd><dt>Sending name</dt><dd><%# cSetup.sendingEmailName %></dd></dl>
</asp:Panel>
