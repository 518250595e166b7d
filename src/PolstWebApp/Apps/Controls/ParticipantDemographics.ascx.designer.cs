namespace PolstWebApp.Apps.Controls
{
    public partial class ParticipantDemographics
    {
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trwRegistryId;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclRegistryID;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclName;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclAlias;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclDOB;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclAge;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclSSN;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclGender;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclFacilityOfResidence;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trwCO;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclCO;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclAddresPrimary;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclCityPrimary;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclstatePrimary;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclZipPrimary;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclCountyPrimary;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclHospice;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trwCOSecondary;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclCOSecondary;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclAddressSecondary;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclCitySecondary;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclStateSecondary;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclZipSecondary;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trwPrintDate;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclPrintDate;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trwNote;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclNote;
    }
}
