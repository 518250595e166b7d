<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PolstFormView2011.aspx.cs" Inherits="PolstWebApp.Apps.Forms.PolstFormView2011" MasterPageFile="~/Apps/PolstMaster.master" %>
<%@ Register Src="~/Apps/Controls/ParticipantDemographics.ascx" TagPrefix="uc" TagName="ParticipantDemographics" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <style type="text/css">.selectedRed{background:#f99}.selectedYellow{background:#ff9}.selectedGreen{background:#9e9}.selectedBlue{background:#9cf}</style>
    <telerik:RadWindowManager ID="RadWindowManager1" runat="server"><Windows>
        <telerik:RadWindow ID="rwArchive" runat="server" Width="520px" Height="420px" Title="Archive POLST Form" OnClientClose="onArchiveClose" />
    </Windows></telerik:RadWindowManager>
    <asp:Panel ID="pnlForm" runat="server">
    <table>
        <tr><td id="tclHead" runat="server" colspan="4"><h2>POLST Form (2011)</h2>
            <span id="spBack" runat="server"><asp:HyperLink ID="lnkBack" runat="server" /></span></td></tr>
        <tr id="trwAddEdit" runat="server"><td colspan="4">
            <asp:HyperLink ID="lnkEdit" runat="server" Text="Edit Form" /> |
            <asp:LinkButton ID="btnlNew2011" runat="server" Text="New 2011 Form" OnClick="btnlNew2011_Click" /> |
            <asp:LinkButton ID="btnlNew" runat="server" Text="New Original Form" OnClick="btnlNew_Click" />
            <asp:Label ID="lblMessageNewForm" runat="server" Visible="false" ForeColor="DarkRed" Text="This registrant already has a pending form: activate or archive it first." /></td></tr>
        <tr><td colspan="4"><asp:Label ID="lblNoForm" runat="server" Visible="false" ForeColor="DarkRed" />
            <uc:ParticipantDemographics ID="ParticipantDemographics1" runat="server" />
            <asp:Label ID="lblMessage" runat="server" Visible="false" ForeColor="DarkRed" /></td></tr>
        <tr><td colspan="4"><asp:Button ID="btnActivate" runat="server" Text="Activate" OnClick="btnActivate_Click" />
            <asp:Button ID="btnArchive" runat="server" Text="Archive" OnClientClick="radopen('ArchivePolstForm.aspx' + location.search, 'rwArchive'); return false;" /></td></tr>
        <tr id="trwNoPolstForm" runat="server" visible="false"><td colspan="4"><asp:Label ID="lblNoPlostForm" runat="server" Text="No POLST form." /></td></tr>
        <tr id="trwSelectedForm" runat="server"><th>Form:</th><td colspan="3">
            <asp:DropDownList ID="ddlPostForms" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlPostForms_SelectedIndexChanged" /></td></tr>
        <tr><th>Status:</th><td><asp:Label ID="lblFormStatus" runat="server" Font-Bold="true" /></td>
            <th>Scanned Form:</th><td><asp:HyperLink ID="lnkScannedForm" runat="server" Target="_blank" /></td></tr>
        <tr id="trwArchiveDetails" runat="server" visible="false"><th>Archived:</th><td colspan="3">
            <asp:Label ID="lblArchivedReason" runat="server" /> - <asp:Label ID="lblArchiveNotes" runat="server" />
            (<asp:Label ID="lblArchivedDate" runat="server" />, <asp:Label ID="lblArchivedBy" runat="server" />)</td></tr>
        <tr><th>A. CPR:</th><td colspan="3"><div id="divCPR" runat="server"></div></td></tr>
        <tr><th>B. Medical Interventions:</th><td><div id="divMedIntervention" runat="server"></div></td>
            <th>Additional Orders:</th><td><asp:Label ID="lblMedInterventionAO" runat="server" /></td></tr>
        <tr><th>C. Artificially Administered Nutrition:</th><td><div id="divAAN" runat="server"></div></td>
            <th>Additional Orders:</th><td><asp:Label ID="lblAANutritionAO" runat="server" /></td></tr>
        <tr><th>Additional Information:</th><td colspan="3"><asp:Label ID="lblAdditionInformation" runat="server" /></td></tr>
        <tr><th>D. Discussed With:</th><td colspan="3"><table><tr>
            <td><asp:Image ID="imgROSPatient" runat="server" /> Patient</td>
            <td><asp:Image ID="imgROSHCR" runat="server" /> Health Care Representative</td>
            <td><asp:Image ID="imgROSParentOfMinor" runat="server" /> Parent of Minor</td>
            <td><asp:Image ID="imgROSGaurdian" runat="server" /> Guardian</td>
            <td><asp:Image ID="imgROSSurrogate" runat="server" /> Surrogate</td>
            <td><asp:Image ID="imgROSOther" runat="server" /> Other</td><td id="tclOtherText" runat="server"></td>
            <td><asp:Image ID="imgROSNotFilledOut" runat="server" /> Not Filled Out</td></tr></table></td></tr>
        <tr><th>Form Signed:</th><td><asp:Image ID="imgFormIsSignedYes" runat="server" /> Yes <asp:Image ID="imgFormIsSignedNo" runat="server" /> No</td>
            <th>Relationship:</th><td><asp:Label ID="lblSignedRelationship" runat="server" /></td></tr>
        <tr><th>E. Signing Physician:</th><td><asp:Label ID="lblSigningPhys" runat="server" /> <asp:Label ID="lblSigningPhysCert" runat="server" /></td>
            <th>Licenses:</th><td><asp:Label ID="lblSigningPhysLicenses" runat="server" /></td></tr>
        <tr><th>Date Signed:</th><td><asp:Label ID="lblDateSigned" runat="server" />
            <asp:Image ID="imgSignerVerified" runat="server" ImageUrl="~/images/cbEmpty.gif" /> Signer Verified</td>
            <th>License Expires:</th><td><asp:Label ID="lblLicenseExpireDate" runat="server" /></td></tr>
        <tr><th>Back Page:</th><td colspan="3"><asp:Image ID="imgBackPageIsMissing" runat="server" /> Back page is missing</td></tr>
        <tr><th>Filled Out by HCP:</th><td><asp:Image ID="imgHCPYes" runat="server" /> Yes <asp:Image ID="imgHCPNo" runat="server" /> No</td>
            <th>HCP Title:</th><td><asp:Label ID="lblHCPFillerTitle" runat="server" /></td></tr>
        <tr><th>PCP Is Signer:</th><td id="tclPCPIsFormSigner" runat="server" colspan="3"></td></tr>
        <tr><th>Date Received:</th><td><asp:Label ID="lblDateRcvd" runat="server" /></td>
            <td colspan="2"><asp:Image ID="imgNoSenderRequired" runat="server" ImageUrl="~/images/cbEmpty.gif" /> No Sender Required
            <asp:Image ID="imgNoSignerInfo" runat="server" ImageUrl="~/images/cbEmpty.gif" /> No Signer Info</td></tr>
        <tr><th>Sender:</th><td colspan="3"><asp:Label ID="lblSenderName" runat="server" /> <asp:Label ID="lblAddress1" runat="server" />
            <asp:Label ID="lblAddress2" runat="server" /> <asp:Label ID="lblCity" runat="server" /> <asp:Label ID="lblState" runat="server" />
            <asp:Label ID="lblZip" runat="server" /> Phone: <asp:Label ID="lblPhone" runat="server" /> Ext: <asp:Label ID="lblExt" runat="server" />
            Fax: <asp:Label ID="lblFax" runat="server" /></td></tr>
        <tr><th>Entered By:</th><td><asp:Label ID="lblEnteredBy" runat="server" /></td>
            <th><asp:Label ID="lblModifiedBy" runat="server" Text="Modified By:" /></th><td id="tclModifiedBy" runat="server"></td></tr>
        <tr id="trwUpdateMade" runat="server"><th>Update Made:</th><td id="tclModifiedNote" runat="server" colspan="3"></td></tr>
    </table>
    </asp:Panel>
    <script type="text/javascript">function onArchiveClose(s, a) { if (a.get_argument()) __doPostBack('', 'refreshData'); }</script>
</asp:Content>
