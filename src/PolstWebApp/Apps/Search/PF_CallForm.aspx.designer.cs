namespace PolstWebApp.Apps.Search
{
    public partial class PF_CallForm
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager scm1;
        protected global::System.Web.UI.WebControls.Panel pnlForm;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tclHead;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trwDelete;
        protected global::System.Web.UI.WebControls.LinkButton btnlDelete;
        protected global::System.Web.UI.WebControls.Label lblRegistryID;
        protected global::System.Web.UI.WebControls.Button btnForm;
        protected global::System.Web.UI.WebControls.CustomValidator cvSearchBegan;
        protected global::Telerik.Web.UI.RadDateTimePicker rtpSearchBegan;
        protected global::System.Web.UI.WebControls.CustomValidator cvSearchEnded;
        protected global::Telerik.Web.UI.RadDateTimePicker rtpSearchEnded;
        protected global::System.Web.UI.WebControls.CustomValidator rvMedicUnit;
        protected global::System.Web.UI.WebControls.DropDownList ddlMedicUnit;
        protected global::System.Web.UI.WebControls.DropDownList ddlHospital;
        protected global::System.Web.UI.UpdatePanel updFax;
        protected global::Telerik.Web.UI.RadMaskedTextBox txtFaxNumber;
        protected global::System.Web.UI.WebControls.CustomValidator rfMDName;
        protected global::System.Web.UI.WebControls.TextBox txtMDName;
        protected global::System.Web.UI.WebControls.RangeValidator rvRequestReason;
        protected global::System.Web.UI.WebControls.DropDownList ddlRequestReason;
        protected global::System.Web.UI.WebControls.CustomValidator cvMRHConsult;
        protected global::System.Web.UI.WebControls.RadioButtonList rblMRHConsult;
        protected global::System.Web.UI.WebControls.DropDownList ddlTakenBy;
        protected global::System.Web.UI.WebControls.DropDownList ddlRecordedBy;
        protected global::System.Web.UI.WebControls.RangeValidator RangeValidator2;
        protected global::System.Web.UI.WebControls.DropDownList ddlCallTakenAt;
        protected global::txtBoxLengthValidator.TextBoxLengthValidator tblvNotes;
        protected global::System.Web.UI.WebControls.TextBox txtNote;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden txtMode;
    }
}
