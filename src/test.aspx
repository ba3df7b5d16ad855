<%@ Page Language="C#" AutoEventWireup="true" CodeFile="test.aspx.cs" Inherits="Test" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Import</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnImport" runat="server" Text="Import users" OnClick="btnImport_Click" />
    </form>
</body>
</html>
