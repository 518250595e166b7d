<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Cert.aspx.cs" Inherits="PolstWebApp.Apps.Lists.Cert" MasterPageFile="~/Apps/PolstMaster.master" Title="Certifications" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" OnAjaxRequest="RadAjaxManager1_AjaxRequest" />
<asp:Panel ID="pnlForm" runat="server">
<h2>Signing Physician Certifications</h2>
<asp:Label ID="lblMessage" runat="server" Visible="false" />
<telerik:RadGrid ID="RadGrid1" runat="server" DataSourceID="ods1" DataKeyNames="CertID" AllowPaging="true" PageSize="20" AllowSorting="true"
 AutoGenerateColumns="false" ShowHeaderWhenEmpty="true" OnItemCommand="RadGrid1_ItemCommand">
<Columns>
<asp:TemplateField>
<HeaderTemplate><asp:LinkButton ID="btnAdd" runat="server" CommandName="InitInsert" Text="Add new" /></HeaderTemplate>
<ItemTemplate><asp:LinkButton ID="btnEdit" runat="server" CommandName="Edit" Text="Edit" /></ItemTemplate>
<EditItemTemplate><asp:LinkButton ID="btnSave" runat="server" CommandName="Update" Text="Save" /> <asp:LinkButton ID="btnCancel" runat="server" CommandName="Cancel" Text="Cancel" /></EditItemTemplate>
<InsertItemTemplate><asp:LinkButton ID="btnInsert" runat="server" CommandName="Insert" Text="Insert" /> <asp:LinkButton ID="btnCancel" runat="server" CommandName="Cancel" Text="Cancel" /></InsertItemTemplate>
</asp:TemplateField>
<asp:BoundField DataField="Cert" HeaderText="Certification" />
<asp:CheckBoxField DataField="Active" HeaderText="Active" />
</Columns>
</telerik:RadGrid>
</asp:Panel>
<asp:ObjectDataSource ID="ods1" runat="server" TypeName="Polst.BusinessLogic.CertProvider" SelectMethod="GetCerts" InsertMethod="InsertCert" UpdateMethod="UpdateCert" />
</asp:Content>
