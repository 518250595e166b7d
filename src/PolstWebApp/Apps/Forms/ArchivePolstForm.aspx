<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ArchivePolstForm.aspx.cs" Inherits="PolstWebApp.Apps.Forms.ArchivePolstForm" %>
<%@ Register Assembly="txtBoxLengthValidator" Namespace="txtBoxLengthValidator" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Archive POLST Form</title>
    <script type="text/javascript">
        function GetRadWindow() { return { BrowserWindow: window.opener, close: function (arg) { if (window.opener && !window.opener.closed && window.opener.__radWindows) window.opener.__radWindows.closed(window.name, arg); window.close(); } }; }
        function CloseAndRebind() { GetRadWindow().close(true); }
        function Close() { GetRadWindow().close(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="scm1" runat="server" EnablePartialRendering="false" />
        <asp:Panel ID="pnlForm" runat="server">
            <table>
                <tr><td id="tclHead" runat="server"><b>Archive POLST Form</b></td></tr>
                <tr><td>Reason:
                    <asp:RadioButtonList ID="rblArchiveReason" runat="server" />
                    <asp:RequiredFieldValidator ID="rfvArchiveReason" runat="server" ControlToValidate="rblArchiveReason" ErrorMessage="Choose a reason." Display="Dynamic" ForeColor="DarkRed" /></td></tr>
                <tr><td>Notes:<br />
                    <asp:TextBox ID="txtNote" runat="server" TextMode="MultiLine" Rows="4" Columns="50" />
                    <cc1:TextBoxLengthValidator ID="tlvNote" runat="server" ControlToValidate="txtNote" MaximumLength="500" ErrorMessage="Notes may hold 500 characters at most." Display="Dynamic" ForeColor="DarkRed" />
                    <asp:Label ID="lblMessage" runat="server" Visible="false" ForeColor="DarkRed" Text="Notes are required for this reason." /></td></tr>
                <tr><td><asp:Button ID="btnSubmit" runat="server" Text="Archive" OnClick="btnSubmit_Click" />
                    <asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" /></td></tr>
            </table>
        </asp:Panel>
    </form>
</body>
</html>
