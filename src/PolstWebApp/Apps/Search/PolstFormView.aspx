<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PolstFormView.aspx.cs" Inherits="PolstWebApp.Apps.Search.PolstFormView" %>
<%@ Register Src="~/Apps/Controls/ParticipantDemographics.ascx" TagPrefix="uc" TagName="ParticipantDemographics" %>
<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server" id="Head1">
    <title>POLST Form</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="scm1" runat="server" EnablePartialRendering="false" />
        <asp:UpdatePanel ID="upd1" runat="server">
            <ContentTemplate>
                <asp:Panel ID="pnlForm" runat="server">
                    <table width="100%">
                        <tr>
                            <td id="tclHead" runat="server"><strong>POLST Form <asp:Label ID="lblFormYear" runat="server" /></strong></td>
                            <td align="right"><asp:HyperLink ID="lnkClose" runat="server" NavigateUrl="javascript:window.close();" Text="Cancel" /></td>
                        </tr>
                        <tr><td colspan="2"><uc:ParticipantDemographics ID="ParticipantDemographics1" runat="server" /></td></tr>
                        <tr><td colspan="2">
                            <asp:Label ID="lblNoForm" runat="server" Visible="false" ForeColor="Red" />
                            <asp:Label ID="lblMessage" runat="server" Visible="false" ForeColor="Red" />
                        </td></tr>
                        <tr id="trwNoValidForm" runat="server" visible="false"><td colspan="2"><strong>This registrant has no valid POLST form on file.</strong></td></tr>
                        <tr id="trwValidForm" runat="server" visible="false">
                            <td colspan="2">
                                <div id="divCPR" runat="server"></div>
                                <div id="divMedIntervention" runat="server"></div>
                                <div>Additional orders: <asp:Label ID="lblMedInterventionAO" runat="server" /></div>
                            </td>
                        </tr>
                        <tr id="trwSigningPhys2011" runat="server" visible="false">
                            <td id="tclSigningPhysLabel" runat="server"></td>
                            <td>Name: <asp:Label ID="lblSigningPhys2011" runat="server" /> <asp:Label ID="lblSigningPhysCert2011" runat="server" />
                                License: <asp:Label ID="lblSigningPhysLicenses2011" runat="server" /> Date signed: <asp:Label ID="lblDateSigned2011" runat="server" /></td>
                        </tr>
                        <tr id="trwButtons" runat="server">
                            <td colspan="2">
                                <asp:Button ID="lnkPFound" runat="server" Text="Participant Found" OnClick="lnkPFound_Click" />
                                <asp:Button ID="lnkNPFound" runat="server" Text="Participant Not Found" OnClick="lnkNPFound_Click" />
                            </td>
                        </tr>
                    </table>
                </asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
