namespace PolstWebApp.Apps.EPolst
{
    public partial class EParticipants
    {
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
        protected global::Telerik.Web.UI.RadWindowManager RadWindowManager1;
        protected global::Telerik.Web.UI.RadWindow rwEditRegistrant;
        protected global::System.Web.UI.WebControls.Panel pnlForm;
        protected global::System.Web.UI.WebControls.RadioButtonList rblStatusOptions;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.TextBox txtDaysToGet;
        protected global::System.Web.UI.WebControls.Button btnRefresh;
        protected global::System.Web.UI.WebControls.RangeValidator rvDaysToGet;
        protected global::Telerik.Web.UI.RadGrid RadGrid1;
    }
}
