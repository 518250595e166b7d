<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MatchingEParticipants.aspx.cs" Inherits="PolstWebApp.Apps.EPolst.MatchingEParticipants" MasterPageFile="~/Apps/PolstMaster.master" Title="ePOLST Matches" %>
<%@ Register Src="~/Apps/Controls/ParticipantDemographics.ascx" TagPrefix="uc" TagName="ParticipantDemographics" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<telerik:RadWindowManager ID="RadWindowManager1" runat="server"><Windows>
    <telerik:RadWindow ID="rwEditRegistrant" runat="server" />
    <telerik:RadWindow ID="rwFailRecord" runat="server" Width="500px" Height="350px" Title="Fail Submission" OnClientClose="onFailRecordClose" />
</Windows></telerik:RadWindowManager>
<telerik:RadAjaxPanel ID="rdw1" runat="server">
<asp:Panel ID="pnlForm" runat="server">
    <h2>ePOLST Submission</h2>
    <uc:ParticipantDemographics ID="ParticipantDemographics" runat="server" />
    <p>Sub-status: <span id="spSubStatus" runat="server"></span> | <a id="ancViewPDF" runat="server" href="../ViewDocument.aspx?epitem=" target="_blank">View PDF</a></p>
    <asp:Label ID="lblMessage" runat="server" Visible="false" ForeColor="Red" />
    <h3>Registrants with the same name and birth date</h3>
    <telerik:RadGrid ID="RadGrid1" runat="server" AutoGenerateColumns="false" DataKeyNames="ParticipantID" ShowHeaderWhenEmpty="true">
        <Columns>
            <asp:TemplateField><ItemTemplate><asp:LinkButton ID="btnlView" runat="server" Text="View POLST" CommandArgument='<%# Eval("ParticipantID") %>' OnClick="btnlView_Click" Visible='<%# HasValidPolstForm(Eval("ValidPolstFormId")) %>' /></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="RegistryId" HeaderText="Registry ID" />
            <asp:BoundField DataField="LastName" HeaderText="Last Name" />
            <asp:BoundField DataField="FirstName" HeaderText="First Name" />
            <asp:BoundField DataField="BirthDate" HeaderText="DOB" />
            <asp:BoundField DataField="Address" HeaderText="Address" />
            <asp:BoundField DataField="City" HeaderText="City" />
            <asp:BoundField DataField="ParticipantStatusName" HeaderText="Status" />
            <asp:BoundField DataField="PolstFormCount" HeaderText="Forms" />
            <asp:TemplateField><ItemTemplate><asp:LinkButton ID="btnlNew2011" runat="server" CommandArgument='<%# Eval("ParticipantID") %>' OnClick="btnlNew2011_Click"
                Text='<%# _currentEParticipant.ActualParticipantId == (int)Eval("ParticipantID") ? _matchSubmittedText : _submitEPolstToPendingText %>' Enabled='<%# _currentEParticipant.ActualParticipantId == null %>' /></ItemTemplate></asp:TemplateField>
        </Columns>
    </telerik:RadGrid>
    <p>
        <asp:Button ID="btnContinue" runat="server" Text="No Match: Create New Registrant" OnClick="btnContinue_Click" />
        <asp:Button ID="btnFailure" runat="server" Text="Fail Submission" OnClientClick="radopen('FailRecord.aspx?epid=' + epid, 'rwFailRecord'); return false;" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
    </p>
</asp:Panel>
</telerik:RadAjaxPanel>
</asp:Content>
<asp:Content ContentPlaceHolderID="cpScripts" runat="server">
<script type="text/javascript">
    var epid = '<%= _EParticipantId %>';
    function onFailRecordClose(sender, args) { if (args.get_argument() == 'failed') location.href = 'EParticipants.aspx?status=4'; else __doPostBack('failform', 'refresh'); }
</script>
</asp:Content>
