namespace PolstWebApp.Apps.EPolst
{
    public partial class MatchingEParticipants
    {
        protected global::Telerik.Web.UI.RadAjaxPanel rdw1;

        protected global::Telerik.Web.UI.RadWindowManager RadWindowManager1;

        protected global::Telerik.Web.UI.RadWindow rwEditRegistrant;

        protected global::Telerik.Web.UI.RadWindow rwFailRecord;

        protected global::System.Web.UI.WebControls.Panel pnlForm;

        protected global::System.Web.UI.HtmlControls.HtmlAnchor ancViewPDF;

        protected global::PolstWebApp.Apps.Controls.ParticipantDemographics ParticipantDemographics;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spSubStatus;

        protected global::System.Web.UI.WebControls.Button btnContinue;

        protected global::System.Web.UI.WebControls.Button btnCancel;

        protected global::System.Web.UI.WebControls.Button btnFailure;

        protected global::System.Web.UI.WebControls.Label lblMessage;

        protected global::Telerik.Web.UI.RadGrid RadGrid1;
    }
}
