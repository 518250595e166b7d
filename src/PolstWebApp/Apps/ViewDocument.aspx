<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ViewDocument.aspx.cs" Inherits="PolstWebApp.Apps.ViewDocument" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1"><title>View Document</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
