<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PF_CallForm.aspx.cs" Inherits="PolstWebApp.Apps.Search.PF_CallForm" %>
<%@ Register Assembly="txtBoxLengthValidator" Namespace="txtBoxLengthValidator" TagPrefix="cc1" %>
<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server" id="Head1">
    <title>Call Form</title>
    <script type="text/javascript">
        function GetRadWindow() { return { BrowserWindow: window.opener, close: function (arg) { if (window.opener && !window.opener.closed && window.opener.__radWindows) window.opener.__radWindows.closed(window.name, arg); window.close(); } }; }
        function CloseAndRebind(arg) { GetRadWindow().close(arg); }
        function CloseAndReset() { GetRadWindow().close('reset'); }
        function openPolstForm(id) { var url = '<%= ResolveUrl("~/apps/ViewDocument.aspx") %>?item=' + id; if (!window.open(url, '_blank')) location.href = url; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="scm1" runat="server" EnablePartialRendering="false" />
        <asp:Panel ID="pnlForm" runat="server">
            <table>
                <tr><td id="tclHead" runat="server" colspan="2"><strong>Call Form: Participant Found</strong></td></tr>
                <tr id="trwDelete" runat="server"><td colspan="2">
                    <asp:LinkButton ID="btnlDelete" runat="server" Text="Delete this call" CausesValidation="false" OnClick="btnlDelete_Click" OnClientClick="return confirm('Delete this call?');" /></td></tr>
                <tr><td>Registry ID:</td><td><asp:Label ID="lblRegistryID" runat="server" />
                    <asp:Button ID="btnForm" runat="server" Text="View POLST Form" CausesValidation="false" OnClick="btnForm_Click" /></td></tr>
                <tr><td>Search began:</td><td><telerik:RadDateTimePicker ID="rtpSearchBegan" runat="server" />
                    <asp:CustomValidator ID="cvSearchBegan" runat="server" OnServerValidate="cvSearchBegan_ServerValidate" ErrorMessage="Enter the time the search began." Text="*" /></td></tr>
                <tr><td>Search ended:</td><td><telerik:RadDateTimePicker ID="rtpSearchEnded" runat="server" />
                    <asp:CustomValidator ID="cvSearchEnded" runat="server" OnServerValidate="cvSearchEnded_ServerValidate" ErrorMessage="Enter the time the search ended." Text="*" /></td></tr>
                <tr><td>Medic unit:</td><td><asp:DropDownList ID="ddlMedicUnit" runat="server" />
                    <asp:CustomValidator ID="rvMedicUnit" runat="server" OnServerValidate="rvMedicUnit_ServerValidate" ErrorMessage="Choose either a medic unit or a hospital." Text="*" /></td></tr>
                <tr><td>Hospital:</td><td><asp:DropDownList ID="ddlHospital" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlHospital_SelectedIndexChanged" /></td></tr>
                <tr><td>ED fax:</td><td><asp:UpdatePanel ID="updFax" runat="server"><ContentTemplate>
                    <telerik:RadMaskedTextBox ID="txtFaxNumber" runat="server" Mask="(###) ###-####" /></ContentTemplate></asp:UpdatePanel></td></tr>
                <tr><td>MD name:</td><td><asp:TextBox ID="txtMDName" runat="server" MaxLength="200" />
                    <asp:CustomValidator ID="rfMDName" runat="server" OnServerValidate="rfMDName_ServerValidate" ErrorMessage="Enter the MD name for a hospital." Text="*" /></td></tr>
                <tr><td>Request reason:</td><td><asp:DropDownList ID="ddlRequestReason" runat="server" />
                    <asp:RangeValidator ID="rvRequestReason" runat="server" ControlToValidate="ddlRequestReason" Type="Integer" MinimumValue="1" MaximumValue="2147483647" ErrorMessage="Choose a request reason." Text="*" /></td></tr>
                <tr><td>MR/H consult:</td><td><asp:RadioButtonList ID="rblMRHConsult" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="1" Text="Yes" /><asp:ListItem Value="0" Text="No" /></asp:RadioButtonList>
                    <asp:CustomValidator ID="cvMRHConsult" runat="server" OnServerValidate="cvMRHConsult_ServerValidate" ErrorMessage="Answer MR/H consult for a medic unit." Text="*" /></td></tr>
                <tr><td>Call taken by:</td><td><asp:DropDownList ID="ddlTakenBy" runat="server" /></td></tr>
                <tr><td>Call recorded by:</td><td><asp:DropDownList ID="ddlRecordedBy" runat="server" /></td></tr>
                <tr><td>Call taken at:</td><td><asp:DropDownList ID="ddlCallTakenAt" runat="server" />
                    <asp:RangeValidator ID="RangeValidator2" runat="server" ControlToValidate="ddlCallTakenAt" Type="Integer" MinimumValue="1" MaximumValue="2147483647" ErrorMessage="Choose where the call was taken." Text="*" /></td></tr>
                <tr><td>Notes:</td><td><asp:TextBox ID="txtNote" runat="server" TextMode="MultiLine" Rows="4" Columns="50" />
                    <cc1:TextBoxLengthValidator ID="tblvNotes" runat="server" ControlToValidate="txtNote" MaximumLength="2000" ErrorMessage="Notes may hold at most 2000 characters." Text="*" /></td></tr>
                <tr><td colspan="2"><asp:ValidationSummary ID="ValidationSummary1" runat="server" />
                    <asp:Label ID="lblMessage" runat="server" Visible="false" ForeColor="Red" /></td></tr>
                <tr><td colspan="2"><asp:Button ID="btnSubmit" runat="server" Text="Save" OnClick="btnSubmit_Click" />
                    <input type="hidden" id="txtMode" runat="server" /></td></tr>
            </table>
        </asp:Panel>
    </form>
</body>
</html>
