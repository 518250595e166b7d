<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PolstForm2011.aspx.cs" Inherits="PolstWebApp.Apps.Forms.PolstForm2011" MasterPageFile="~/Apps/PolstMaster.master" %>
<%@ Register Src="~/Apps/Controls/ParticipantDemographics.ascx" TagPrefix="uc" TagName="ParticipantDemographics" %>
<%@ Register Assembly="txtBoxLengthValidator" Namespace="txtBoxLengthValidator" TagPrefix="cc1" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<style type="text/css">.selectedRed{background:#f4cccc}.selectedYellow{background:#fff2cc}.selectedGreen{background:#d9ead3}.selectedBlue{background:#cfe2f3}</style>
<asp:UpdatePanel ID="upd1" runat="server"><ContentTemplate>
<telerik:RadWindowManager ID="RadWindowManager2" runat="server"><Windows>
 <telerik:RadWindow ID="rwArchive" runat="server" Title="Archive POLST Form" />
 <telerik:RadWindow ID="rwNewScannedForm" runat="server" NavigateUrl="~/Apps/Forms/NewScannedForm.aspx?rid=1" Title="New Scanned Form" Width="600px" Height="450px" OnClientClose="onScannedFormClose" />
</Windows></telerik:RadWindowManager>
<asp:Panel ID="pnlForm" runat="server">
<table>
<tr><td id="tclHead" runat="server"><h2>POLST Form (2011)</h2></td>
 <td><asp:LinkButton ID="btnlEditParticipant" runat="server" Text="Edit Registrant" CausesValidation="false" OnClientClick="openRegistrant(); return false;" /></td></tr>
<tr><td colspan="2"><uc:ParticipantDemographics ID="ParticDemographics1" runat="server" /></td></tr>
<tr><th>Form Status:</th><td><asp:Label ID="lblFormStatus" runat="server" /></td></tr>
<tr><th>Scanned Form:</th><td><asp:CustomValidator ID="cvScannedForm" runat="server" OnServerValidate="cvScannedForm_ServerValidate" ErrorMessage="Select a Scanned Form" Text="*" />
 <asp:Panel ID="pnlddlScannedForm" runat="server"><asp:UpdatePanel ID="updScannedForm" runat="server"><ContentTemplate>
  <asp:DropDownList ID="ddlScannedForm" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlScannedForm_SelectedIndexChanged" />
  <asp:HyperLink ID="lnkScannedForm" runat="server" Text="View" Target="_blank" Enabled="false" />
  <asp:LinkButton ID="btnlNewScannedForm" runat="server" Text="Upload a new Scanned Form" CausesValidation="false" OnClientClick="radopen(null, 'rwNewScannedForm'); return false;" />
 </ContentTemplate></asp:UpdatePanel></asp:Panel>
 <asp:Panel ID="pnlLnkScannedForm" runat="server" Visible="false"><asp:HyperLink ID="lnkScannedForm2" runat="server" Target="_blank" /></asp:Panel></td></tr>
<tr class="<%= _RedClass %>"><th>A. CPR:</th><td><asp:CustomValidator ID="cvCPR" runat="server" OnServerValidate="cvCPR_ServerValidate" ErrorMessage="Section A: choose a CPR option" Text="*" />
 <asp:RadioButtonList ID="rblCPR" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="rblCPR" ErrorMessage="Section A: choose a CPR option" Text="*" /></td></tr>
<tr class="<%= _YellowClass %>"><th>B. Medical Interventions:</th><td><asp:CustomValidator ID="cvMedIntervention" runat="server" OnServerValidate="cvMedIntervention_ServerValidate" ErrorMessage="Attempt Resuscitation can not go with Comfort Measures Only" Text="*" />
 <asp:RadioButtonList ID="rblMedIntervention" runat="server" />
 Additional orders: <asp:TextBox ID="txtMedicalInterventionAO" runat="server" Columns="60" />
 <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="rblMedIntervention" ErrorMessage="Section B: choose a Medical Interventions option" Text="*" /></td></tr>
<tr class="<%= _GreenClass %>"><th>C. Artificially Administered Nutrition:</th><td><asp:RadioButtonList ID="rblAANutrition" runat="server" />
 Additional orders: <asp:TextBox ID="txtAANutritionAO" runat="server" Columns="60" /></td></tr>
<tr class="<%= _BlueClass %>"><th>D. Discussed with:</th><td><asp:CustomValidator ID="cvDiscussedWith" runat="server" OnServerValidate="cvDiscussedWith_ServerValidate" ErrorMessage="Section D: check whom the form was discussed with" Text="*" />
 <asp:CheckBox ID="cbROSPatient" runat="server" Value="1" Text="Patient" AutoPostBack="true" OnCheckedChanged="cbROSPatient_CheckedChanged" />
 <asp:CheckBox ID="cbROHCR" runat="server" Value="2" Text="Health Care Representative" AutoPostBack="true" OnCheckedChanged="cbROSPatient_CheckedChanged" />
 <asp:CheckBox ID="cbROSOther" runat="server" Value="6" Text="Other" AutoPostBack="true" OnCheckedChanged="cbROSPatient_CheckedChanged" />
 <asp:TextBox ID="txtROSOther" runat="server" MaxLength="500" AutoPostBack="true" OnTextChanged="txtROSOther_TextChanged" />
 <asp:CheckBox ID="cbROSParentOfMinor" runat="server" Value="3" Text="Parent of Minor" AutoPostBack="true" OnCheckedChanged="cbROSPatient_CheckedChanged" />
 <asp:CheckBox ID="cbROSCAG" runat="server" Value="4" Text="Court-Appointed Guardian" AutoPostBack="true" OnCheckedChanged="cbROSPatient_CheckedChanged" />
 <asp:CheckBox ID="cbROSNotFilledOut" runat="server" Value="7" Text="Not Filled Out" AutoPostBack="true" OnCheckedChanged="cbROSNotFilledOut_CheckedChanged" />
 <asp:CheckBox ID="cbROSSurrogate" runat="server" Value="5" Text="Surrogate" AutoPostBack="true" OnCheckedChanged="cbROSPatient_CheckedChanged" /></td></tr>
<tr><th>Signed by:</th><td><asp:Panel ID="pnlFormSigned" runat="server"><asp:UpdatePanel ID="updFormSigned" runat="server"><ContentTemplate>
 <asp:CustomValidator ID="cvFormIsSigned" runat="server" OnServerValidate="cvFormIsSigned_ServerValidate" ErrorMessage="Is the form signed by the patient or representative?" Text="*" />
 Form is signed: <asp:RadioButtonList ID="rblFormSigned" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rblFormSigned_SelectedIndexChanged"><asp:ListItem Value="1" Text="Yes" /><asp:ListItem Value="0" Text="No" /></asp:RadioButtonList>
 Relationship: <asp:DropDownList ID="ddlSignedRelationship" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSignedRelationship_SelectedIndexChanged" />
 <asp:Panel ID="pnlSigRelationDesc" runat="server" Enabled="false">Description: <asp:TextBox ID="txtSigRelationDesc" runat="server" MaxLength="200" /></asp:Panel>
 </ContentTemplate></asp:UpdatePanel></asp:Panel></td></tr>
<tr><th>Signing physician/NP/PA:</th><td><asp:UpdatePanel ID="updSigningPhys" runat="server"><ContentTemplate>
 <asp:RequiredFieldValidator ID="rfvSignName" runat="server" ControlToValidate="rcbSigningPhys" ErrorMessage="The signer's name is required" Text="*" />
 Name: <telerik:RadComboBox ID="rcbSigningPhys" runat="server" EnableLoadOnDemand="true" AutoPostBack="true" Width="250px" OnItemsRequested="rcbSigningPhys_ItemsRequested" OnSelectedIndexChanged="rcbSigningPhys_SelectedIndexChanged" />
 <asp:CustomValidator ID="cvSignerCert" runat="server" OnServerValidate="cvSignerCert_ServerValidate" ErrorMessage="Select the signer's certification" Text="*" />
 Cert: <asp:DropDownList ID="ddlSigningPhysCert" runat="server" />
 Licenses: <asp:TextBox ID="txtSigningPhysLicenses" runat="server" MaxLength="200" /><br />
 <asp:RangeValidator ID="rvDateSigned" runat="server" ControlToValidate="txtDateSigned" Type="Date" MinimumValue="01/01/1900" ErrorMessage="A valid Date Signed is Required and can not be a future date" Text="*" />
 Date Signed: <telerik:RadMaskedTextBox ID="txtDateSigned" runat="server" Mask="##/##/####" />
 <asp:CheckBox ID="chkSignerVerified" runat="server" Text="Signer verified" AutoPostBack="true" OnCheckedChanged="chkSignerVerified_CheckedChanged" />
 <asp:CustomValidator ID="cv_licenseExpire" runat="server" OnServerValidate="cvLicenseExpire_ServerValidate" ErrorMessage="A verified signer needs a License Expire Date on or after Date Signed" Text="*" />
 License expires: <telerik:RadMaskedTextBox ID="txtLicenseExpireDate" runat="server" Mask="##/##/####" />
 </ContentTemplate></asp:UpdatePanel></td></tr>
<tr><th>Additional information:</th><td><cc1:TextBoxLengthValidator ID="TextBoxLengthValidator1" runat="server" ControlToValidate="txtAdditionalInformation" MaximumLength="2000" ErrorMessage="Additional information can not be longer than 2000 characters" Text="*" />
 <asp:TextBox ID="txtAdditionalInformation" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
<tr><th>Back page:</th><td><asp:CheckBox ID="chkBackPageIsMissing" runat="server" Text="Back page is missing" AutoPostBack="true" OnCheckedChanged="chkBackPageIsMissing_CheckedChanged" />
 <asp:Panel ID="pnlHCP" runat="server">
 <asp:CustomValidator ID="cvFilledOutByHCP" runat="server" OnServerValidate="cvFilledOutByHCP_ServerValidate" ErrorMessage="Was the form filled out by a health care professional?" Text="*" />
 Filled out by a health care professional: <asp:RadioButtonList ID="rblHCPFiller" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rblHCPFiller_SelectedIndexChanged"><asp:ListItem Value="1" Text="Yes" /><asp:ListItem Value="0" Text="No" /></asp:RadioButtonList>
 Title: <asp:DropDownList ID="ddlHCPTitle" runat="server" /><br />
 <asp:CustomValidator ID="cvPCPIsSigner" runat="server" OnServerValidate="cvPCPIsSigner_ServerValidate" ErrorMessage="Is the primary care provider the signer?" Text="*" />
 Primary care provider is the signer: <asp:RadioButtonList ID="rblPCPIsSigner" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow" /></asp:Panel></td></tr>
<tr><th>Sender:</th><td><asp:UpdatePanel ID="updSender" runat="server"><ContentTemplate>
 <asp:RangeValidator ID="rvDateReceived" runat="server" ControlToValidate="txtDateReceived" Type="Date" MinimumValue="01/01/1900" ErrorMessage="A valid Date Received is Required and can not be a future date" Text="*" />
 Date Received: <telerik:RadMaskedTextBox ID="txtDateReceived" runat="server" Mask="##/##/####" /><br />
 <asp:RequiredFieldValidator ID="rfvSendersName" runat="server" ControlToValidate="rcbProposedSender" ErrorMessage="The sender's name is required" Text="*" />
 Name: <telerik:RadComboBox ID="rcbProposedSender" runat="server" EnableLoadOnDemand="true" AutoPostBack="true" Width="250px" OnItemsRequested="rcbProposedSender_ItemsRequested" OnSelectedIndexChanged="rcbProposedSender_SelectedIndexChanged" /><br />
 <asp:Label ID="txtAddress1" runat="server" /> <asp:Label ID="txtAddress2" runat="server" /> <asp:Label ID="txtCity" runat="server" /> <asp:Label ID="txtStates" runat="server" /> <asp:Label ID="txtZip" runat="server" /><br />
 Phone: <asp:Label ID="txtPhone" runat="server" /> Ext: <asp:Label ID="txtExt" runat="server" /> Fax: <asp:Label ID="txtFax" runat="server" /><br />
 <asp:CheckBox ID="chkNoSender" runat="server" Text="No sender required" AutoPostBack="true" OnCheckedChanged="chkNoSender_CheckedChanged" />
 <asp:CheckBox ID="chkNoSignerInfo" runat="server" Text="No signer info" AutoPostBack="true" OnCheckedChanged="chkNoSignerInfo_CheckedChanged" />
 </ContentTemplate></asp:UpdatePanel></td></tr>
</table>
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
<asp:Label ID="lblMessage" runat="server" Visible="false" />
<asp:Button ID="btnSubmit" runat="server" Text="Save" OnClick="btnSubmit_Click" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />
</asp:Panel>
<telerik:RadWindowManager ID="RadWindowManager1" runat="server"><Windows>
 <telerik:RadWindow ID="rwEditRegistrant" runat="server" Title="Edit Registrant" Width="800px" Height="600px" OnClientClose="onRegistrantClose" />
</Windows></telerik:RadWindowManager>
</ContentTemplate></asp:UpdatePanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="cpScripts" runat="server">
<script type="text/javascript">
function openRegistrant() { radopen('Registrant.aspx?pid=<%= _objP == null ? 0 : _objP.ParticipantID %>', 'rwEditRegistrant'); }
function onRegistrantClose() { __doPostBack('registrant', 'refresh'); }
function onScannedFormClose(sender, args) { var id = args.get_argument(); if (id && id !== true && id !== 'true') __doPostBack('scannedForm', id); }
</script>
</asp:Content>
