<%@ Control Language="C#" ClassName="navigation" %>
<%@ Import Namespace="framework_business" %>
<script runat="server">
    public void ReloadControl()
    {
        rptCanvas.DataSource = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "isActive", "1", "sequence");
        rptCanvas.DataBind();
    }
</script>
<ul class="nav navbar-nav">
    <asp:Repeater ID="rptCanvas" runat="server">
        <ItemTemplate><li><a href="/pages/<%# ((oCanvas)Container.DataItem).name %>"><%# ((oCanvas)Container.DataItem).name %></a></li></ItemTemplate>
    </asp:Repeater>
</ul>
