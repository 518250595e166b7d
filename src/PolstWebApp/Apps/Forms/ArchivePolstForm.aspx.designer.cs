namespace PolstWebApp.Apps.Forms
{
    public partial class ArchivePolstForm
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager scm1;
        protected global::System.Web.UI.WebControls.Panel pnlForm;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclHead;
        protected global::System.Web.UI.WebControls.RadioButtonList rblArchiveReason;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvArchiveReason;
        protected global::System.Web.UI.WebControls.TextBox txtNote;
        protected global::txtBoxLengthValidator.TextBoxLengthValidator tlvNote;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.WebControls.Button btnCancel;
    }
}
