<%@ Page Language="C#" MasterPageFile="~/Apps/PolstMaster.master" Title="No Access" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <p>You do not have access to that page.</p>
</asp:Content>
