<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NewScannedForm.aspx.cs" Inherits="PolstWebApp.Apps.Forms.NewScannedForm" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Upload Scanned Forms</title>
<script type="text/javascript">
function GetRadWindow(){ return { BrowserWindow: window.opener, close: function(arg){ if (window.opener && !window.opener.closed && window.opener.__radWindows) window.opener.__radWindows.closed(window.name, arg); window.close(); } }; }
function CloseAndRefreshPage(arg){ GetRadWindow().close(arg); }
</script></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="scm1" runat="server" EnablePartialRendering="false" />
<asp:Panel ID="pnlForm" runat="server">
    <telerik:RadProgressManager ID="Radprogressmanager1" runat="server" />
    <asp:Panel ID="pnlInner" runat="server">
        <telerik:RadUpload ID="RadUpload1" runat="server" />
        <telerik:RadProgressArea ID="progressArea1" runat="server" />
        <asp:Button ID="btnSubmit" runat="server" Text="Upload" OnClick="btnSubmit_Click" />
        <asp:Button ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
    </asp:Panel>
    <asp:Label ID="lblMessage" runat="server" ForeColor="Red" Visible="false" EnableViewState="false" />
    <asp:Label ID="lblNoFiles" runat="server" />
    <asp:Repeater ID="repeaterValidResults" runat="server" Visible="false" EnableViewState="false">
        <HeaderTemplate><p>Uploaded:</p></HeaderTemplate>
        <ItemTemplate><div><%# Server.HtmlEncode((string)Eval("FileName")) %></div></ItemTemplate>
    </asp:Repeater>
</asp:Panel>
</form>
</body>
</html>
