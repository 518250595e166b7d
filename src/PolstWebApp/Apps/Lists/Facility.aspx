<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Facility.aspx.cs" Inherits="PolstWebApp.Apps.Lists.Facility" MasterPageFile="~/Apps/PolstMaster.master" Title="Facilities" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" OnAjaxRequest="RadAjaxManager1_AjaxRequest" />
<asp:Panel ID="pnlForm" runat="server">
<h2>Facilities</h2>
<asp:Label ID="lblMessage" runat="server" Visible="false" />
<telerik:RadGrid ID="RadGrid1" runat="server" AllowPaging="true" PageSize="10" AllowSorting="true" AutoGenerateColumns="false" DataKeyNames="FacilityID"
 ShowHeaderWhenEmpty="true" OnItemCommand="RadGrid1_ItemCommand" OnUpdateCommand="RadGrid1_UpdateCommand" OnInsertCommand="RadGrid1_InsertCommand"
 OnItemInserted="RadGrid1_ItemInserted" OnPageIndexChanged="RadGrid1_PageIndexChanged" OnSortCommand="RadGrid1_SortCommand">
<Columns>
<asp:TemplateField>
<HeaderTemplate><asp:LinkButton ID="btnAdd" runat="server" CommandName="InitInsert" Text="Add new" /></HeaderTemplate>
<ItemTemplate><asp:LinkButton ID="btnEdit" runat="server" CommandName="Edit" Text="Edit" /></ItemTemplate>
<EditItemTemplate><asp:LinkButton ID="btnSave" runat="server" CommandName="Update" Text="Save" /> <asp:LinkButton ID="btnCancel" runat="server" CommandName="Cancel" Text="Cancel" /></EditItemTemplate>
<InsertItemTemplate><asp:LinkButton ID="btnInsert" runat="server" CommandName="Insert" Text="Insert" /> <asp:LinkButton ID="btnCancel" runat="server" CommandName="Cancel" Text="Cancel" /></InsertItemTemplate>
</asp:TemplateField>
<asp:TemplateField HeaderText="Name" SortExpression="Name">
<ItemTemplate><%# Eval("Name") %></ItemTemplate>
<EditItemTemplate><asp:TextBox ID="txtName" runat="server" Text='<%# Eval("Name") %>' /></EditItemTemplate>
</asp:TemplateField>
<asp:TemplateField HeaderText="Address / Apt">
<ItemTemplate><%# Eval("Address") %> <%# Eval("AptNumber") %></ItemTemplate>
<EditItemTemplate><asp:TextBox ID="txtAddress" runat="server" Text='<%# Eval("Address") %>' /> <asp:TextBox ID="txtAptNumber" runat="server" Columns="6" Text='<%# Eval("AptNumber") %>' /></EditItemTemplate>
</asp:TemplateField>
<asp:TemplateField HeaderText="City" SortExpression="City">
<ItemTemplate><%# Eval("City") %></ItemTemplate>
<EditItemTemplate><asp:TextBox ID="txtCity" runat="server" Text='<%# Eval("City") %>' /></EditItemTemplate>
</asp:TemplateField>
<asp:TemplateField HeaderText="State / County">
<ItemTemplate><%# Eval("StateID") %></ItemTemplate>
<EditItemTemplate><asp:DropDownList ID="ddlState" runat="server" DataSourceID="odsState" DataTextField="Name" DataValueField="Id" OnDataBound="DropDownList_DataBound"
 SelectedValue='<%# GetDDLStateSelectedItem(Eval("StateID")) %>' /> <asp:DropDownList ID="ddlCounty" runat="server" DataSourceID="odsCounty" DataTextField="Name"
 DataValueField="Id" OnDataBound="DropDownList_DataBound" SelectedValue='<%# GetDDLCountySelectedItem(Eval("CountyID")) %>' /></EditItemTemplate>
</asp:TemplateField>
<asp:TemplateField HeaderText="Zip">
<ItemTemplate><%# Eval("Zip") %></ItemTemplate>
<EditItemTemplate><asp:TextBox ID="txtZip" runat="server" Columns="10" Text='<%# Eval("Zip") %>' /></EditItemTemplate>
</asp:TemplateField>
<asp:TemplateField HeaderText="Active" SortExpression="Active">
<ItemTemplate><%# (bool)Eval("Active") ? "Yes" : "No" %></ItemTemplate>
<EditItemTemplate><asp:CheckBox ID="chkActive" runat="server" Checked='<%# Eval("Active") ?? false %>' /></EditItemTemplate>
</asp:TemplateField>
</Columns>
</telerik:RadGrid>
</asp:Panel>
<asp:ObjectDataSource ID="odsState" runat="server" TypeName="Polst.BusinessLogic.StateProvider" SelectMethod="GetStates" />
<asp:ObjectDataSource ID="odsCounty" runat="server" TypeName="Polst.BusinessLogic.CountyProvider" SelectMethod="GetCounties" />
</asp:Content>
