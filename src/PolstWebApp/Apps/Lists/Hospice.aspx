<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Hospice.aspx.cs" Inherits="PolstWebApp.Apps.Lists.Hospice" MasterPageFile="~/Apps/PolstMaster.master" Title="Hospices" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" OnAjaxRequest="RadAjaxManager1_AjaxRequest" />
<asp:Panel ID="pnlForm" runat="server">
<h2>Hospices</h2>
<asp:Label ID="lblMessage" runat="server" Visible="false" />
<telerik:RadGrid ID="RadGrid1" runat="server" DataSourceID="ods1" DataKeyNames="Id" AllowPaging="true" PageSize="20" AllowSorting="true"
 AutoGenerateColumns="false" ShowHeaderWhenEmpty="true" OnItemCommand="RadGrid1_ItemCommand">
<Columns>
<asp:TemplateField>
<HeaderTemplate><asp:LinkButton ID="btnAdd" runat="server" CommandName="InitInsert" Text="Add new" /></HeaderTemplate>
<ItemTemplate><asp:LinkButton ID="btnEdit" runat="server" CommandName="Edit" Text="Edit" /></ItemTemplate>
<EditItemTemplate><asp:LinkButton ID="btnSave" runat="server" CommandName="Update" Text="Save" /> <asp:LinkButton ID="btnCancel" runat="server" CommandName="Cancel" Text="Cancel" /></EditItemTemplate>
<InsertItemTemplate><asp:LinkButton ID="btnInsert" runat="server" CommandName="Insert" Text="Insert" /> <asp:LinkButton ID="btnCancel" runat="server" CommandName="Cancel" Text="Cancel" /></InsertItemTemplate>
</asp:TemplateField>
<asp:BoundField DataField="Name" HeaderText="Hospice" />
<asp:CheckBoxField DataField="Active" HeaderText="Active" />
</Columns>
</telerik:RadGrid>
</asp:Panel>
<asp:ObjectDataSource ID="ods1" runat="server" TypeName="Polst.BusinessLogic.HospiceProvider" SelectMethod="GetHospices" InsertMethod="InsertHospice" UpdateMethod="UpdateHospice" />
</asp:Content>
