<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="FailRecord.aspx.cs" Inherits="PolstWebApp.Apps.EPolst.FailRecord" %>
<%@ Register Assembly="txtBoxLengthValidator" Namespace="txtBoxLengthValidator" TagPrefix="cc1" %>
<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server" id="Head1">
    <title>Fail ePOLST Submission</title>
    <script type="text/javascript">
        function GetRadWindow() { return { BrowserWindow: window.opener, close: function (arg) { if (window.opener && !window.opener.closed && window.opener.__radWindows) window.opener.__radWindows.closed(window.name, arg); window.close(); } }; }
        function CloseAndRebind(arg) { GetRadWindow().close(arg); }
        function CloseAndRedirect(arg) { GetRadWindow().close('failed'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="scm1" runat="server" EnablePartialRendering="false" />
        <asp:Panel ID="pnlForm" runat="server">
            <table>
                <tr><td id="tclHead" runat="server">Why does this submission fail?</td></tr>
                <tr><td><asp:TextBox ID="txtNote" runat="server" TextMode="MultiLine" Rows="5" Columns="50" />
                    <asp:RequiredFieldValidator ID="rfvNote" runat="server" ControlToValidate="txtNote" ErrorMessage="A note is required." Display="Dynamic" />
                    <cc1:TextBoxLengthValidator ID="tlvNote" runat="server" ControlToValidate="txtNote" MaximumLength="500" ErrorMessage="The note may be at most 500 characters." Display="Dynamic" /></td></tr>
                <tr><td><asp:Label ID="lblMessage" runat="server" Visible="false" ForeColor="Red" Text="Only a submission with possible matches (not yet matched, pending or failed) can be failed." /></td></tr>
                <tr><td><asp:Button ID="btnSubmit" runat="server" Text="Fail Submission" OnClick="btnSubmit_Click" />
                    <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" CausesValidation="false" /></td></tr>
            </table>
        </asp:Panel>
    </form>
</body>
</html>
