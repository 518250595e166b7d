namespace PolstWebApp.Apps.Search
{
    public partial class PolstFormView
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager scm1;
        protected global::System.Web.UI.UpdatePanel upd1;
        protected global::System.Web.UI.WebControls.Panel pnlForm;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclHead;
        protected global::System.Web.UI.WebControls.Label lblFormYear;
        protected global::System.Web.UI.WebControls.HyperLink lnkClose;
        protected global::PolstWebApp.Apps.Controls.ParticipantDemographics ParticipantDemographics1;
        protected global::System.Web.UI.WebControls.Label lblNoForm;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trwNoValidForm;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trwValidForm;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCPR;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMedIntervention;
        protected global::System.Web.UI.WebControls.Label lblMedInterventionAO;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trwSigningPhys2011;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclSigningPhysLabel;
        protected global::System.Web.UI.WebControls.Label lblSigningPhys2011;
        protected global::System.Web.UI.WebControls.Label lblSigningPhysCert2011;
        protected global::System.Web.UI.WebControls.Label lblSigningPhysLicenses2011;
        protected global::System.Web.UI.WebControls.Label lblDateSigned2011;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trwButtons;
        protected global::System.Web.UI.WebControls.Button lnkPFound;
        protected global::System.Web.UI.WebControls.Button lnkNPFound;
    }
}
