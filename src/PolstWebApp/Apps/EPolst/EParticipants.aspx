<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="EParticipants.aspx.cs" Inherits="PolstWebApp.Apps.EPolst.EParticipants" MasterPageFile="~/Apps/PolstMaster.master" Title="ePOLST Submissions" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" OnAjaxRequest="RadAjaxManager1_AjaxRequest" />
<telerik:RadWindowManager ID="RadWindowManager1" runat="server"><Windows><telerik:RadWindow ID="rwEditRegistrant" runat="server" /></Windows></telerik:RadWindowManager>
<asp:Panel ID="pnlForm" runat="server">
    <h2>ePOLST Submissions</h2>
    <asp:RadioButtonList ID="rblStatusOptions" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rblStatusOptions_SelectedIndexChanged" />
    Received in the last <asp:TextBox ID="txtDaysToGet" runat="server" Text="30" Width="50px" /> days
    <asp:RangeValidator ID="rvDaysToGet" runat="server" ControlToValidate="txtDaysToGet" Type="Integer" MinimumValue="1" MaximumValue="36500" ErrorMessage="Enter a number of days." Display="Dynamic" />
    <asp:Button ID="btnRefresh" runat="server" Text="Refresh" OnClick="btnRefresh_Click" />
    <asp:Label ID="lblMessage" runat="server" Visible="false" ForeColor="Red" />
    <telerik:RadGrid ID="RadGrid1" runat="server" AllowPaging="true" PageSize="20" AutoGenerateColumns="false" DataKeyNames="eparticipantid" ShowHeaderWhenEmpty="true" OnItemCommand="RadGrid1_ItemCommand">
        <Columns>
            <asp:TemplateField><ItemTemplate><asp:LinkButton ID="btnlView" runat="server" Text="View" CommandArgument='<%# Eval("eparticipantid") %>' OnClick="btnlView_Click" CausesValidation="false" /></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="lastname" HeaderText="Last Name" />
            <asp:BoundField DataField="firstname" HeaderText="First Name" />
            <asp:BoundField DataField="middlename" HeaderText="Middle" />
            <asp:BoundField DataField="birthdate" HeaderText="DOB" />
            <asp:BoundField DataField="receiveddate" HeaderText="Received" DataFormatString="{0:MM/dd/yyyy}" />
            <asp:BoundField DataField="statusdate" HeaderText="Status Date" DataFormatString="{0:MM/dd/yyyy}" />
            <asp:BoundField DataField="submissionsubstatus" HeaderText="Sub-Status" />
            <asp:TemplateField HeaderText="Registry ID"><ItemTemplate><%# Eval("actualregistryid") %>
                <asp:LinkButton ID="btnlPolst" runat="server" Text="View POLST" CommandName='<%# Eval("actualpolstformid") %>' CommandArgument='<%# Eval("eparticipantid") %>' OnClick="btnlView_Click" CausesValidation="false" Visible='<%# Eval("actualpolstformid") != DBNull.Value %>' /></ItemTemplate></asp:TemplateField>
            <asp:BoundField DataField="errors" HeaderText="Errors" />
        </Columns>
    </telerik:RadGrid>
</asp:Panel>
</asp:Content>
