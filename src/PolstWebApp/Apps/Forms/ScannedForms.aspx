<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ScannedForms.aspx.cs" Inherits="PolstWebApp.Apps.Forms.ScannedForms" MasterPageFile="~/Apps/PolstMaster.master" Title="Scanned Forms" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" OnAjaxRequest="RadAjaxManager1_AjaxRequest" />
<asp:Panel ID="pnlForm" runat="server">
    <h2>Scanned Forms</h2>
    <asp:RadioButtonList ID="rblStatusOptions" runat="server" RepeatDirection="Horizontal" AutoPostBack="true" OnSelectedIndexChanged="rblStatusOptions_SelectedIndexChanged">
        <asp:ListItem Value="1" Text="New" Selected="True" />
        <asp:ListItem Value="2" Text="On a POLST form" />
    </asp:RadioButtonList>
    <asp:Label ID="lblMessage" runat="server" ForeColor="Red" Visible="false" EnableViewState="false" />
    <p><asp:Button ID="btnNewForm" runat="server" Text="Upload New Forms" OnClientClick="radopen(null, 'rwNewScannedForm'); return false;" /></p>
    <telerik:RadGrid ID="RadGrid1" runat="server" DataSourceID="ObjectDataSource1" AllowPaging="true" PageSize="20" AutoGenerateColumns="false"
        DataKeyNames="ScannedFormID" ShowHeaderWhenEmpty="true" OnDeleteCommand="RadGrid1_DeleteCommand">
        <Columns>
            <asp:TemplateField><ItemTemplate>
                <asp:LinkButton ID="btnDelete" runat="server" CommandName="Delete" CommandArgument='<%# Eval("ScannedFormID") %>' Text="Delete"
                    OnClientClick="return confirm('Delete this scanned form?');" />
            </ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="File"><ItemTemplate><asp:HyperLink ID="lnkView" runat="server" Target="_blank" Text='<%# Eval("FileName") %>'
                NavigateUrl='<%# "~/Apps/ViewDocument.aspx?item=" + Eval("ScannedFormID") %>' /></ItemTemplate></asp:TemplateField>
            <asp:BoundField HeaderText="Uploaded By" DataField="UploadedByName" />
            <asp:BoundField HeaderText="Uploaded" DataField="UploadedDate" />
            <asp:BoundField HeaderText="Registry ID" DataField="RegistryID" />
            <asp:BoundField HeaderText="Participant" DataField="ParticipantName" />
        </Columns>
    </telerik:RadGrid>
    <asp:ObjectDataSource ID="ObjectDataSource1" runat="server" TypeName="Polst.BusinessLogic.ScannedFormProvider" SelectMethod="GetScannedFormsByStatus">
        <SelectParameters><asp:ControlParameter Name="status" ControlID="rblStatusOptions" PropertyName="SelectedValue" Type="Int32" /></SelectParameters>
    </asp:ObjectDataSource>
    <telerik:RadWindowManager ID="RadWindowManager1" runat="server">
        <Windows><telerik:RadWindow ID="rwNewScannedForm" runat="server" NavigateUrl="~/Apps/Forms/NewScannedForm.aspx?rid=2" Width="600px" Height="450px"
            Title="Upload Scanned Forms" OnClientClose="onNewFormClose" /></Windows>
    </telerik:RadWindowManager>
</asp:Panel>
</asp:Content>
<asp:Content ContentPlaceHolderID="cpScripts" runat="server">
<script type="text/javascript">
function onNewFormClose(){ $find("<%= RadAjaxManager1.ClientID %>").ajaxRequest('Rebind'); }
</script>
</asp:Content>
