<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PolstForms.aspx.cs" Inherits="PolstWebApp.Apps.PolstForms" MasterPageFile="~/Apps/PolstMaster.master" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" OnAjaxRequest="RadAjaxManager1_AjaxRequest" />
    <asp:Panel ID="pnlForm" runat="server">
        <h2>POLST Forms</h2>
        <asp:RadioButtonList ID="rblStatusOptions" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rblStatusOptions_SelectedIndexChanged" />
        <asp:Label ID="lblMessage" runat="server" Visible="false" ForeColor="DarkRed" />
        <telerik:RadGrid ID="RadGrid1" runat="server" DataSourceID="ObjectDataSource1" AllowPaging="true" PageSize="20" AllowSorting="true"
            AutoGenerateColumns="false" DataKeyNames="polstformid" ShowHeaderWhenEmpty="true">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate><asp:LinkButton ID="btnlView" runat="server" Text="View" OnClick="btnlView_Click" CausesValidation="false"
                        CommandArgument='<%# Eval("participantid") %>' CommandName='<%# Eval("polstformid") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="polstformid" HeaderText="Form ID" />
                <asp:BoundField DataField="registryid" HeaderText="Registry ID" />
                <asp:BoundField DataField="lastname" HeaderText="Last Name" />
                <asp:BoundField DataField="firstname" HeaderText="First Name" />
                <asp:BoundField DataField="birthdate" HeaderText="DOB" />
                <asp:BoundField DataField="rformversion" HeaderText="Version" />
                <asp:BoundField DataField="signingphysdate" HeaderText="Signed" DataFormatString="{0:d}" />
                <asp:BoundField DataField="datereceived" HeaderText="Received" DataFormatString="{0:d}" />
                <asp:BoundField DataField="filename" HeaderText="Scanned Form" />
                <asp:BoundField DataField="createdbyname" HeaderText="Entered By" />
                <asp:BoundField DataField="createddate" HeaderText="Entered" />
            </Columns>
        </telerik:RadGrid>
        <asp:ObjectDataSource ID="ObjectDataSource1" runat="server" TypeName="Polst.BusinessLogic.PolstFormProvider" SelectMethod="GetPolstFormsByStatus">
            <SelectParameters><asp:ControlParameter Name="statusId" ControlID="rblStatusOptions" PropertyName="SelectedValue" Type="Int32" /></SelectParameters>
        </asp:ObjectDataSource>
    </asp:Panel>
</asp:Content>
