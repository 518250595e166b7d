<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ParticipantDemographics.ascx.cs" Inherits="PolstWebApp.Apps.Controls.ParticipantDemographics" %>
<table class="demographics">
    <tr id="trwRegistryId" runat="server"><th>Registry ID:</th><td id="tclRegistryID" runat="server" colspan="3"></td></tr>
    <tr><th>Name:</th><td id="tclName" runat="server"></td><th>Alias:</th><td id="tclAlias" runat="server"></td></tr>
    <tr><th>DOB:</th><td id="tclDOB" runat="server"></td><th>Age:</th><td id="tclAge" runat="server"></td></tr>
    <tr><th>SSN:</th><td id="tclSSN" runat="server"></td><th>Gender:</th><td id="tclGender" runat="server"></td></tr>
    <tr><th>Facility of Residence:</th><td id="tclFacilityOfResidence" runat="server"></td><th>Hospice:</th><td id="tclHospice" runat="server"></td></tr>
    <tr id="trwCO" runat="server"><th>In Care Of:</th><td id="tclCO" runat="server" colspan="3"></td></tr>
    <tr><th>Address:</th><td id="tclAddresPrimary" runat="server"></td><th>City:</th><td id="tclCityPrimary" runat="server"></td></tr>
    <tr><th>State:</th><td id="tclstatePrimary" runat="server"></td><th>Zip:</th><td id="tclZipPrimary" runat="server"></td></tr>
    <tr><th>County:</th><td id="tclCountyPrimary" runat="server" colspan="3"></td></tr>
    <tr id="trwCOSecondary" runat="server"><th>Mailing In Care Of:</th><td id="tclCOSecondary" runat="server" colspan="3"></td></tr>
    <tr><th>Mailing Address:</th><td id="tclAddressSecondary" runat="server"></td><th>City:</th><td id="tclCitySecondary" runat="server"></td></tr>
    <tr><th>State:</th><td id="tclStateSecondary" runat="server"></td><th>Zip:</th><td id="tclZipSecondary" runat="server"></td></tr>
    <tr id="trwPrintDate" runat="server"><th>Print Date:</th><td id="tclPrintDate" runat="server" colspan="3"></td></tr>
    <tr id="trwNote" runat="server"><th>Note:</th><td id="tclNote" runat="server" colspan="3"></td></tr>
</table>
