<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Registrant.aspx.cs" Inherits="PolstWebApp.Apps.Forms.Registrant" MasterPageFile="~/Apps/PolstMaster.master" %>
<%@ Register Assembly="txtBoxLengthValidator" Namespace="txtBoxLengthValidator" TagPrefix="cc1" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<asp:UpdatePanel ID="upd1" runat="server"><ContentTemplate>
<asp:Panel ID="pnlForm" runat="server">
<table>
<tr><td id="tclHead" runat="server" colspan="4"><h2>Registrant</h2></td></tr>
<tr><th>Registry ID:</th><td colspan="3"><asp:Label ID="lblRegistryID" runat="server" /></td></tr>
<tr><th>Last Name:</th><td><asp:TextBox ID="txtLastName" runat="server" MaxLength="100" /><asp:RequiredFieldValidator ID="rfvalLastName" runat="server" ControlToValidate="txtLastName" ErrorMessage="Last Name is required" Text="*" /></td>
 <th>First Name:</th><td><asp:TextBox ID="txtFirstName" runat="server" MaxLength="100" /><asp:RequiredFieldValidator ID="rfvFirstName" runat="server" ControlToValidate="txtFirstName" ErrorMessage="First Name is required" Text="*" /></td></tr>
<tr><th>Middle Name:</th><td><asp:TextBox ID="txtMiddleName" runat="server" MaxLength="100" /></td><th>Alias:</th><td><asp:TextBox ID="txtAlias" runat="server" MaxLength="200" /></td></tr>
<tr><th>Facility:</th><td colspan="3"><asp:UpdatePanel ID="updFacility" runat="server"><ContentTemplate>
 <asp:DropDownList ID="ddlFacility" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFacility_SelectedIndexChanged" /></ContentTemplate></asp:UpdatePanel></td></tr>
<tr><th>In Care Of:</th><td colspan="3"><asp:TextBox ID="txtInCareOf" runat="server" MaxLength="200" /></td></tr>
<tr><th>Address:</th><td><asp:TextBox ID="txtAddress" runat="server" MaxLength="200" /></td><th>Apt #:</th><td><asp:TextBox ID="txtApartmentNumber" runat="server" MaxLength="50" /></td></tr>
<tr><th>City:</th><td><asp:TextBox ID="txtCity" runat="server" MaxLength="100" /></td>
 <th>State:</th><td><asp:DropDownList ID="ddlState" runat="server" AppendDataBoundItems="true"><asp:ListItem Value="-1" Text="" /></asp:DropDownList></td></tr>
<tr><td colspan="4"><asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
 Zip: <asp:TextBox ID="txtZip" runat="server" MaxLength="10" AutoPostBack="true" OnTextChanged="txtZip_TextChanged" />
 <asp:RegularExpressionValidator ID="RegExVal" runat="server" ControlToValidate="txtZip" ValidationExpression="\d{5}(-\d{4})?" ErrorMessage="Zip must be 5 digits (or 5+4)" Text="*" />
 County: <asp:DropDownList ID="ddlCounty" runat="server" /></ContentTemplate></asp:UpdatePanel></td></tr>
<tr><td colspan="4"><asp:UpdatePanel ID="updMA" runat="server"><ContentTemplate>
 <asp:CheckBox ID="chkMailingAddress" runat="server" Text="Separate mailing address" AutoPostBack="true" OnCheckedChanged="chkMailingAddress_CheckedChanged" />
 <asp:Panel ID="pnlMailingAddress" runat="server"><table>
 <tr><th>In Care Of:</th><td colspan="3"><asp:TextBox ID="txtMailingInCareOf" runat="server" MaxLength="200" /></td></tr>
 <tr><th>Address:</th><td><asp:TextBox ID="txtMailingAddress" runat="server" MaxLength="200" /><asp:RequiredFieldValidator ID="rfvMA" runat="server" ControlToValidate="txtMailingAddress" ErrorMessage="Mailing Address is required" Text="*" /></td>
  <th>Apt #:</th><td><asp:TextBox ID="txtMailingApartmentNumber" runat="server" MaxLength="50" /></td></tr>
 <tr><th>City:</th><td><asp:TextBox ID="txtMailingCity" runat="server" MaxLength="100" /><asp:RequiredFieldValidator ID="rfvMACity" runat="server" ControlToValidate="txtMailingCity" ErrorMessage="Mailing City is required" Text="*" /></td>
  <th>State:</th><td><asp:DropDownList ID="ddlMailingState" runat="server" /><asp:RequiredFieldValidator ID="rfvMAState" runat="server" ControlToValidate="ddlMailingState" ErrorMessage="Mailing State is required" Text="*" /></td></tr>
 <tr><th>Zip:</th><td colspan="3"><asp:TextBox ID="txtMailingZip" runat="server" MaxLength="10" />
  <asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="txtMailingZip" ValidationExpression="\d{5}(-\d{4})?" ErrorMessage="Mailing Zip must be 5 digits (or 5+4)" Text="*" />
  <asp:RequiredFieldValidator ID="rfvMAZip" runat="server" ControlToValidate="txtMailingZip" ErrorMessage="Mailing Zip is required" Text="*" /></td></tr>
 </table></asp:Panel></ContentTemplate></asp:UpdatePanel></td></tr>
<tr><th>Date of Birth:</th><td><telerik:RadMaskedTextBox ID="txtDOB" runat="server" Mask="##/##/####" />
 <asp:RangeValidator ID="rvDOB" runat="server" ControlToValidate="txtDOB" Type="Date" MinimumValue="01/01/1880" ErrorMessage="Date of Birth must be a past date" Text="*" /></td>
 <th>Age:</th><td><asp:Label ID="lblAge" runat="server" /></td></tr>
<tr><th>SSN:</th><td><asp:TextBox ID="txtSSN" runat="server" MaxLength="11" /><asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txtSSN" ValidationExpression="\d{3}-?\d{2}-?\d{4}" ErrorMessage="SSN must be 9 digits" Text="*" /></td>
 <th>Email:</th><td><asp:TextBox ID="txtEmail" runat="server" MaxLength="200" /><asp:RegularExpressionValidator ID="RegularExpressionValidator3" runat="server" ControlToValidate="txtEmail" ValidationExpression="[^@\s]+@[^@\s]+\.[^@\s]+" ErrorMessage="Email is not valid" Text="*" /></td></tr>
<tr><th>Gender:</th><td><asp:RadioButtonList ID="rblGender" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="F" Text="Female" /><asp:ListItem Value="M" Text="Male" /><asp:ListItem Value="U" Text="Unknown" /></asp:RadioButtonList></td>
 <th>Hospice:</th><td><asp:DropDownList ID="ddlHospice" runat="server" /></td></tr>
<tr><th>Note:</th><td colspan="3"><asp:TextBox ID="txtNote" runat="server" TextMode="MultiLine" Rows="3" Columns="60" />
 <cc1:TextBoxLengthValidator ID="tlvNote" runat="server" ControlToValidate="txtNote" MaximumLength="1000" ErrorMessage="Note can not be longer than 1000 characters" Text="*" /></td></tr>
<tr><td colspan="4">
 <asp:Button ID="btnSaveNewReg" runat="server" Text="Save and New Registrant" Visible="false" />
 <asp:Button ID="btnSubmit2011" runat="server" Text="Save and Enter 2011 Form" CommandArgument="polstData" OnClick="btnSubmit2011_Click" />
 <asp:Button ID="btnSubmit" runat="server" Text="Save and Enter Original Form" CommandArgument="polstData" OnClick="btnSubmit_Click" /></td></tr>
</table>
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
<asp:Label ID="lblMessage" runat="server" Visible="false" />
<input type="hidden" id="txtMode" runat="server" />
</asp:Panel>
</ContentTemplate></asp:UpdatePanel>
</asp:Content>
