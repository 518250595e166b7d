namespace PolstWebApp.Apps.Forms
{
    public partial class NewScannedForm
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager scm1;
        protected global::System.Web.UI.WebControls.Panel pnlForm;
        protected global::Telerik.Web.UI.RadProgressManager Radprogressmanager1;
        protected global::System.Web.UI.WebControls.Panel pnlInner;
        protected global::Telerik.Web.UI.RadUpload RadUpload1;
        protected global::Telerik.Web.UI.RadProgressArea progressArea1;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.WebControls.Button btnClose;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.Label lblNoFiles;
        protected global::System.Web.UI.WebControls.Repeater repeaterValidResults;
    }
}
