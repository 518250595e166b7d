namespace PolstWebApp.Apps
{
    public partial class PolstMaster
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager scm1;
        protected global::System.Web.UI.WebControls.Panel pnlbody;
        protected global::System.Web.UI.UpdatePanel updLoginView;
        protected global::System.Web.UI.WebControls.Panel pnlLoginView;
        protected global::System.Web.UI.WebControls.LoginView ctlLoginView;
        protected global::System.Web.UI.WebControls.HyperLink lnkPassword;
        protected global::System.Web.UI.UpdatePanel upd1;
        protected global::Telerik.Web.UI.RadMenu RadMenu1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder cpScripts;
    }
}
