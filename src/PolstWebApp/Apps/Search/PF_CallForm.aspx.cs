using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Polst.BusinessLogic;
using Polst.BusinessLogic.Pages;
using Polst.DataService;
using Polst.Model;
using Polst.Utils;
using System.Web.UI.HtmlControls;

namespace PolstWebApp.Apps.Search
{
    public partial class PF_CallForm : WebPages.BasePage
    {
        private CallFormProvider callFormProvider = new CallFormProvider();

        // To determine if Fax/Participantform is in edit mode
        private bool _blnEdit = false;

        // To hold the call form of the current record.
        private CallForm _objCF;

        // To get the call form Id for the record sent through URL
        private int CallFormID
        {
            // Returns -1 when cfid is absent. A non-numeric cfid makes int.Parse throw, and
            // Page_Load's catch then shows and emails the error.
            get
            {
                int myCallFormID = -1;
                if (Request.Params["cfid"] != null)
                {
                    myCallFormID = int.Parse(Request.Params["cfid"]);
                }
                return myCallFormID;
            }
        }

        #region Form events

        protected void Page_Load(object sender, EventArgs e)
        {

            try
            {
                // Without a cfid the page does no setup, and _objCF stays unset.
                if (CallFormID != -1)
                {

                    _objCF = callFormProvider.GetCallForm(CallFormID);
                    // A linked POLST form id above zero means edit mode. Zero or below means add
                    // mode.
                    if (_objCF.PolstFormID > 0)
                    {
                        // This is recomputed on every request, postbacks included, because
                        // btnSubmit_Click and LoadLists branch on it.
                        _blnEdit = true;
                    }

                    // Lists and selections are filled only on first load. On postback the controls
                    // keep their values through view state, and rebinding would overwrite the
                    // user's choices.
                    if (!IsPostBack)
                    {
                        //Set the default control
                        this.Page.Form.DefaultFocus = ddlMedicUnit.UniqueID;
                        this.Page.Form.DefaultButton = btnSubmit.UniqueID;

                        //Hide Delete button
                        if ((_blnEdit) && (!User.IsInRole("user")))
                        {
                            trwDelete.Visible = true;
                        }
                        else
                        {
                            trwDelete.Visible = false;
                        }

                        //check for the objParticipant, which will be null when user accesses the page by SCANNING the MedAlertID, hence can't see POLST form, if exists.
                        if (objParticipant != null)
                        {
                            //When called for edit, check for PolstFormID!=-1
                            POLSTForm objPF = GetActivePolstForm();

                            //set form button state
                            if (FormButtonIsEnabled(objPF))
                            {
                                // The three ids travel on the button: CommandArgument holds the
                                // call form id, CommandName the scanned form id, and the pformid
                                // attribute the POLST form id. btnForm_Click parses all three
                                // back.
                                btnForm.CommandArgument = _objCF.CallFormID.ToString();
                                btnForm.CommandName = objPF.ScannedForm.ScannedFormId.ToString();
                                btnForm.Attributes.Add("pformid", objPF.PolstFormId.ToString());
                            }
                            else
                            {
                                btnForm.Enabled = false;
                            }
                        }
                        else
                        {
                            btnForm.Enabled = false;
                        }

                        // Load all the lists
                        LoadLists();

                        // LoadFormData must follow LoadLists, since its FindByValue lookups need
                        // the bound items.
                        if (_blnEdit)
                        {
                            LoadFormData();
                        }

                    }
                }
            }
            catch (System.Threading.ThreadAbortException) {}

            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;
                ErrorHandler emailErr = new ErrorHandler();
                emailErr.SendErrorEmail(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, ex);
            }

        }

        /// <summary>
        /// In edit mode the form is found by the call form's stored PolstFormID, otherwise by the
        /// rfid query value. Returns null when neither applies or the participant has no matching
        /// form. Callers must ensure objParticipant is not null.
        /// </summary>
        public POLSTForm GetActivePolstForm()
        {
            POLSTForm objPF = null;
            if (_objCF.PolstFormID > 0)
            {
                //When called for edit, check for PolstFormID!=-1 user may delete the fax if it is connected to a POLST Form.
                objPF = (from r in objParticipant.POLSTForms
                         where r.PolstFormId == _objCF.PolstFormID
                         select r).FirstOrDefault();
            }
            else if (Request.Params["rfid"] != null)
            {
                //When called from participant page, check for rfid param in url
                objPF = (from r in objParticipant.POLSTForms
                         where r.PolstFormId == int.Parse(Request.Params["rfid"])
                         select r).FirstOrDefault();
            }
            return objPF;
        }

        /// <summary>
        /// The button is enabled in only two cases. The first: coming from the participant page
        /// (sfid present) with a NOT_SCANNED form. The second: edit mode with a form that is
        /// NOT_SCANNED, or INACTIVE and archived at or after the search ended. For example, with
        /// the search ended at 10:00, archiving at 10:00 enables the button and archiving at 9:59
        /// does not.
        /// </summary>
        private bool FormButtonIsEnabled(POLSTForm objPF)
        {
            //when user is accessing this page from the Participant page, check if corresponding POLST Form exists
            if ((Request.Params["sfid"] != null) && (objPF != null) && (objPF.FormStatus == Polst.Model.POLSTForm.Registry_Form_Status.NOT_SCANNED))
            {
                return true;
            }

            //when user is accessing this page in edit mode, check if POLST Form connected to the fax or not, Status can be NOT_SCANNED or INACTIVE but should have been archived after/on/same day as fax save
            if ((_objCF.PolstFormID > 0) && (objPF != null))
            {
                if ((objPF.FormStatus == Polst.Model.POLSTForm.Registry_Form_Status.NOT_SCANNED) || ((objPF.FormStatus == Polst.Model.POLSTForm.Registry_Form_Status.INACTIVE) && (objPF.ArchivedDate >= _objCF.SearchEndedAt)))
                {
                    return true;
                }
            }
            return false;
        }

        private void LoadFormData()
        {
            // Get the medic unit ddl value
            ListItem objLI = ddlMedicUnit.Items.FindByValue(_objCF.MedicUnitID.ToString());
            // When a stored value is not among the items, no selection is made and the list keeps
            // its default.
            if (objLI != null)
            {
                objLI.Selected = true;
            }

            // Get the hospital ddl value
            objLI = this.ddlHospital.Items.FindByValue(_objCF.HospitalID.ToString());
            if (objLI != null)
            {
                objLI.Selected = true;
            }

            // Get the request reason ddl value
            objLI = this.ddlRequestReason.Items.FindByValue(_objCF.CallReasonID.ToString());
            if (objLI != null)
            {
                objLI.Selected = true;
            }

            // Get the ddlRecordedBy value
            objLI = this.ddlRecordedBy.Items.FindByValue(_objCF.CallRecordedBy.UserID.ToString());
            if (objLI != null)
            {
                objLI.Selected = true;
            }

            // Get the ddlTakenBy value
            objLI = this.ddlTakenBy.Items.FindByValue(_objCF.CallTakenBy.UserID.ToString());
            if (objLI != null)
            {
                objLI.Selected = true;
            }

            // Get the Call Taken At ddl value
            objLI = this.ddlCallTakenAt.Items.FindByValue(_objCF.CallTakenAt.ToString());
            if (objLI != null)
            {
                objLI.Selected = true;
            }
            
            objLI = this.rblMRHConsult.Items.FindByValue(_objCF.MRHConsult.ToString());
            if (objLI != null)
            {
                objLI.Selected = true;
            }
            
            this.txtMDName.Text = _objCF.RequestingName;
            // An empty stored fax leaves the masked box untouched.
            if (_objCF.EDFax != string.Empty)
            {
                this.txtFaxNumber.TextWithLiterals = _objCF.EDFax;
            }
            this.rtpSearchBegan.SelectedDate = _objCF.SearchStartedAt;
            this.rtpSearchEnded.SelectedDate = _objCF.SearchEndedAt;
            this.txtNote.Text = _objCF.AdditionalNotes;
            this.lblRegistryID.Text = _objCF.RegistryID;
            
            if (_objCF.PolstFormID > 0)
            {
                btnForm.CommandArgument = _objCF.CallFormID.ToString();
            }
            else
            {
                btnForm.Enabled = false;
            }

            //Do not allow to update of the record if user does not have privileges
            User sessCurUser = SessionVars.CurrentUser;
            // Only admins and the users who recorded or took the call may save or delete. Everyone
            // else gets both buttons disabled.
            if (sessCurUser.Role != "admin" && sessCurUser.UserID != _objCF.CallRecordedBy.UserID && sessCurUser.UserID != _objCF.CallTakenBy.UserID)
            {
                btnlDelete.Enabled = false;
                btnSubmit.Enabled = false;
            }
        }

        private void LoadLists()
        {
            DataSet dsList = callFormProvider.GetCallFormLists();

            // Bind the ddlMedicUnit
            DataView targetview = dsList.Tables["medicunit"].DefaultView;
            // Inactive units are hidden, except the one this call already references. That way an
            // existing record still shows a unit that has since been deactivated.
            targetview.RowFilter = "Active = 1 or MedicUnitID = " + _objCF.MedicUnitID.ToString();
            ddlMedicUnit.DataSource = targetview;
            ddlMedicUnit.DataTextField = "AlsUnit";
            ddlMedicUnit.DataValueField = "MedicUnitID";

            // Bind the ddlHospital
            DataView targetview2 = dsList.Tables["hospital"].DefaultView;
            targetview2.RowFilter = "Active = 1 or HospitalID = " + _objCF.HospitalID.ToString();
            this.ddlHospital.DataSource = targetview2;
            this.ddlHospital.DataTextField = "hospital";
            this.ddlHospital.DataValueField = "hospitalid";
            
            // Bind the ddlRequestReason
            DataView targetview3 = dsList.Tables["callreason"].DefaultView;
            targetview3.RowFilter = "Active = 1 or CallReasonID = " + _objCF.CallReasonID.ToString();
            this.ddlRequestReason.DataSource = targetview3;
            this.ddlRequestReason.DataTextField = "callreason";
            this.ddlRequestReason.DataValueField = "callreasonID";

            //Bind the ddlRecordedBy ddl
            this.ddlRecordedBy.DataSource = dsList.Tables["user"];
            this.ddlRecordedBy.DataTextField = "fullname";
            this.ddlRecordedBy.DataValueField = "userid";

            // Bind the TakenBy ddl
            this.ddlTakenBy.DataSource = dsList.Tables["user"];
            this.ddlTakenBy.DataTextField = "fullname";
            this.ddlTakenBy.DataValueField = "userid";

            // Bind the CallTakenAt ddl
            this.ddlCallTakenAt.DataSource = dsList.Tables["callstation"];
            this.ddlCallTakenAt.DataTextField = "callstation";
            this.ddlCallTakenAt.DataValueField = "callstationid";

            // This binds every data source set above in one pass. The blank items must be inserted
            // afterwards, because binding replaces the list items.
            this.DataBind();

            // Add the -1 to each ddl
            this.ddlMedicUnit.Items.Insert(0, new ListItem("", "-1"));
            this.ddlHospital.Items.Insert(0, new ListItem("", "-1"));
            this.ddlCallTakenAt.Items.Insert(0, new ListItem("", "-1"));

            // The blank request reason is offered only when adding. In edit mode the stored reason
            // stays selected and the list is disabled.
            if (!_blnEdit)
            {
                // Add the -1 to the ddlRequestReason
                this.ddlRequestReason.Items.Insert(0, new ListItem("", "-1"));

                // Set the RecordedBy/TakenBy ddl to the name
                User sessCurUser = SessionVars.CurrentUser;
                ListItem objLI;
                objLI = this.ddlRecordedBy.Items.FindByValue(sessCurUser.UserID.ToString());
                if (objLI != null)
                {
                    objLI.Selected = true;
                }

                objLI = ddlTakenBy.Items.FindByValue(sessCurUser.UserID.ToString());
                if (objLI != null)
                {
                    objLI.Selected = true;
                }

                // Set the date times when we are in add mode
                this.rtpSearchBegan.SelectedDate = _objCF.SearchStartedAt;
                this.rtpSearchEnded.SelectedDate = _objCF.SearchEndedAt;
                this.lblRegistryID.Text = objParticipant?.RegistryId;
            }
            else
            {
                // Disable update of fields if in edit mode
                this.rtpSearchBegan.Enabled = false;
                this.rtpSearchEnded.Enabled = false;
                this.ddlMedicUnit.Enabled = false;
                this.ddlHospital.Enabled = false;
                this.txtFaxNumber.Enabled = false;
                this.txtMDName.Enabled = false;
                this.ddlRequestReason.Enabled = false;
                this.rblMRHConsult.Enabled = false;
                this.ddlTakenBy.Enabled = false;
                this.ddlCallTakenAt.Enabled = false;
                this.ddlRecordedBy.Enabled = false;
            }
        }

        protected void cvSearchBegan_ServerValidate(object source, ServerValidateEventArgs args)
        {
            DateTime objDate;
            bool booResult;
            // An empty picker fails validation, so btnSubmit_Click can read SelectedDate.Value.
            if (!this.rtpSearchBegan.SelectedDate.HasValue)
            {
                // Invalid date or value is empty
                args.IsValid = false;
            }
            else
            {
                // Check for a valid date
                booResult = DateTime.TryParse(this.rtpSearchBegan.SelectedDate.Value.ToString(), out objDate);
                if (!booResult)
                {
                    args.IsValid = false;
                }
            }
        }

        protected void cvSearchEnded_ServerValidate(object source, ServerValidateEventArgs args)
        {
            DateTime objDate;
            bool booResult;
            if (!this.rtpSearchEnded.SelectedDate.HasValue)
            {
                // Invalid date or value is empty
                args.IsValid = false;
            }
            else
            {
                // Check for a valid date
                booResult = DateTime.TryParse(this.rtpSearchEnded.SelectedDate.Value.ToString(), out objDate);
                if (!booResult)
                {
                    args.IsValid = false;
                }
            }

        }

        /// <summary>
        /// Exactly one of medic unit or hospital must be chosen. For example, unit 3 with hospital
        /// -1 passes, while both -1 or both positive fail.
        /// </summary>
        protected void rvMedicUnit_ServerValidate(object source, ServerValidateEventArgs args)
        {
            //Check if both MedicUnit and Hospital are empty
            if((int.Parse(this.ddlMedicUnit.SelectedValue) < 1) && (int.Parse(this.ddlHospital.SelectedValue) < 1))
            {
                args.IsValid = false;
                return;
            }
            
            //Check if both MedicUnit and Hospital are selected
            if((int.Parse(this.ddlMedicUnit.SelectedValue) > 0) && (int.Parse(this.ddlHospital.SelectedValue) > 0))
            {
                args.IsValid = false;
                return;
            }
        }

        protected void cvMRHConsult_ServerValidate(object source, ServerValidateEventArgs args)
        {
            //Make MR/H/Consult field a required field when registry type is Medic
            if((int.Parse(this.ddlMedicUnit.SelectedValue) > 0) && (this.rblMRHConsult.SelectedIndex==-1))
            {
                args.IsValid = false;
            }
        }
        
        protected void rfMDName_ServerValidate(object source, ServerValidateEventArgs args)
        {
            //Make MDName toggle to a required field depending on the hospital dll selection and whether the MDName input has any data
            if ((int.Parse(this.ddlHospital.SelectedValue) > 0) && (this.txtMDName.Text.Trim().Length == 0))
            {
                args.IsValid = false;
            }
        }


        protected void ddlHospital_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataTable dtLists;
            dtLists = callFormProvider.GetCallFormLists().Tables["hospital"];

            // The hospital is matched by its display text, with single quotes doubled to fit the
            // filter-expression syntax. When names repeat, the first row wins. A database null fax
            // is DBNull rather than null, so it passes the check and writes an empty string.
            DataRow[] rowField = dtLists.Select("Hospital = '" + this.ddlHospital.SelectedItem.Text.Replace("'", "''") + "'");
            if ((rowField.Count() > 0) && (rowField[0]["fax"] != null))
            {
                this.txtFaxNumber.TextWithLiterals = rowField[0]["fax"].ToString();
            }
            else
            {
                // Clear off the text box if none exists
                this.txtFaxNumber.Text = string.Empty;
            }
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            // Check if the client side validator passed
            if (!this.Page.IsValid)
            {
                return;
            }

            //Generic data
            try
            {


                // Check for insert condition
                if (!_blnEdit)
                {
                    //Set the Recorded By
                    UserProvider objUP = new UserProvider();
                    // User list values are Guid strings, so new Guid throws if a non-Guid value is
                    // posted.
                    _objCF.CallRecordedBy = objUP.GetUser(new Guid(this.ddlRecordedBy.SelectedValue));

                    _objCF.CallTakenAt = int.Parse(this.ddlCallTakenAt.SelectedValue);

                    _objCF.CallTakenBy = objUP.GetUser(new Guid(this.ddlTakenBy.SelectedValue));

                    _objCF.MedicUnitID = int.Parse(this.ddlMedicUnit.SelectedValue);
                    _objCF.HospitalID = int.Parse(this.ddlHospital.SelectedValue);
                    
                    if (this.rblMRHConsult.SelectedIndex != -1)
                    {
                        _objCF.MRHConsult = int.Parse(this.rblMRHConsult.SelectedValue);
                    }
                    
                    _objCF.RegistryID = this.lblRegistryID.Text;

                    //get current polstfrom id; a call opened by scanning has none and keeps -1
                    if (Request.Params["rfid"] != null)
                    {
                        _objCF.PolstFormID = int.Parse(Request.Params["rfid"]);
                    }

                    //Hospital fax data
                    if (this.txtFaxNumber.Text != string.Empty)
                    {
                        _objCF.EDFax = this.txtFaxNumber.TextWithLiterals;
                    }

                    //Metdic data
                    if (this.txtMDName.Text.Trim().Length > 0)
                    {
                        _objCF.RequestingName = txtMDName.Text;
                    }

                    _objCF.CallReasonID = int.Parse(this.ddlRequestReason.SelectedValue);
                    _objCF.ParticipantFound = true;
                    // Both dates have values here because cvSearchBegan and cvSearchEnded reject
                    // empty pickers.
                    _objCF.SearchEndedAt = this.rtpSearchEnded.SelectedDate.Value;
                    _objCF.SearchStartedAt = this.rtpSearchBegan.SelectedDate.Value;

                }

                _objCF.AdditionalNotes = this.txtNote.Text;

                // The form is passed by ref so the provider can hand back a changed instance.
                callFormProvider.UpdateCallForm(ref _objCF);
                // The dialog closes only after a successful save. On an exception no script is
                // registered and the error stays visible.
                ClientScript.RegisterClientScriptBlock(this.Page.GetType(), "mykey2", "CloseAndReset();", true);

            }
            catch (System.Threading.ThreadAbortException){}

            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;
                ErrorHandler emailErr = new ErrorHandler();
                emailErr.SendErrorEmail(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, ex);
            }

        }

        protected void btnlDelete_Click(object sender, EventArgs e)
        {
            try
            {
                callFormProvider.DeleteCallForm(_objCF.CallFormID);
                // After the delete, the dialog closes and asks its opener to rebind.
                ClientScript.RegisterClientScriptBlock(this.Page.GetType(), "mykey", "CloseAndRebind(null);", true);
            }
            catch (System.Threading.ThreadAbortException) {}

            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;
                ErrorHandler emailErr = new ErrorHandler();
                emailErr.SendErrorEmail(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, ex);
            }

        }

        protected void btnForm_Click(object sender, EventArgs e)
        {
            Button btn = (Button)sender;

            //Log scanned form view
            User sessCurUser = SessionVars.CurrentUser;
            // This logs the scanned form, call form and POLST form ids with the viewer and the
            // server time before opening the form. The values come from what Page_Load put on the
            // button.
            callFormProvider.LogScannedFormView(int.Parse(btn.CommandName), int.Parse(btn.CommandArgument), int.Parse(btn.Attributes["pformid"]), DateTime.Now, sessCurUser.UserID);

            //Open Scanned form
            ClientScript.RegisterClientScriptBlock(this.Page.GetType(), "mykey2", "openPolstForm(" + btn.CommandName + ");", true);
        }

        #endregion

    }
}
