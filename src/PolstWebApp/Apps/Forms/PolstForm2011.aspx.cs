/*
 * Enters a new POLST registry form for the participant held by the base page, or edits one of that
 * participant's saved forms, and then redirects to the form's view page. On first load, Page_Load
 * picks a mode from the query string and stores it, with the form id, in view state. It then binds
 * every lookup list through LoadFormData and, in edit mode, copies the saved record into the
 * controls with LoadParticipantFormData. Postbacks drive small handlers that enable, clear or
 * refocus dependent controls, and server validators that gate submission; cvDiscussedWith also
 * fills the _colROI list that btnSubmit_Click later saves. btnSubmit_Click runs business checks in
 * a fixed order, copies control values onto the record, builds a change note and adds or updates
 * the record through PolstFormProvider.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Polst.BusinessLogic;
using Polst.BusinessLogic.Pages;
using Polst.Utils.Extensions;
using PolstWebApp.Apps.WebPages;

using Polst.Model;
namespace PolstWebApp.Apps.Forms
{
    public partial class PolstForm2011 : BasePage
    {
        #region enums

        /// <summary>
        /// How the page was opened, decided once in Page_Load from the query string: Edit needs
        /// both edit and rfid, NewFromEPolstForm needs epid, and anything else is NewForm. On
        /// submit only Edit behaves differently. NewFromEPolstForm differs from NewForm here only
        /// in that LoadFormData inserts no 'Select a Form' entry for it.
        /// </summary>
        private enum FormMode : short
        {
            NewForm = 1,
            Edit = 2,
            NewFromEPolstForm = 3
        }

        #endregion

        #region Private variables

        /// <summary>
        /// The participant whose forms are shown. It is re-read from the base page's objParticipant
        /// at the start of every request, because page fields do not survive postbacks.
        /// btnSubmit_Click searches its POLSTForms list and appends new forms to it.
        /// </summary>
        protected Participant _objP;

        /// <summary>
        /// Receipt-of-information ids for the current request. cvDiscussedWith_ServerValidate
        /// clears and refills the list during validation, and btnSubmit_Click assigns it to the
        /// record. Saving therefore relies on that validator having run in the same postback before
        /// the click handler.
        /// </summary>
        private readonly List<int> _colROI = new List<int>();

        protected String _RedClass = "selectedRed";
        protected String _BlueClass = "selectedBlue";
        protected String _YellowClass = "selectedYellow";
        public String _GreenClass = "selectedGreen";

        #endregion Private variables

        #region Properties

        /// <summary>
        /// Kept in view state so the mode chosen on first load is still known on postbacks; the
        /// getter casts the stored boxed value back to FormMode.
        /// </summary>
        private FormMode Mode
        {
            get
            {
                return (FormMode)ViewState["mode"];
            }
            set
            {
                ViewState["mode"] = value;
            }
        }

        /// <summary>
        /// Id of the form being edited, or -1 for a form not yet saved. Page_Load, LoadFormData and
        /// btnSubmit_Click compare the participant's form ids against it. When no saved form
        /// carries -1, the lookup in btnSubmit_Click returns null and a fresh record is built.
        /// </summary>
        private int CurrentPFID
        {
            get
            {
                return int.Parse(ViewState["pfid"].ToString());
            }
            set
            {
                ViewState["pfid"] = value;
            }
        }

        #endregion Properties

        #region Form specific code...

        /// <summary>
        /// Runs on every request. On first load it fixes Mode and CurrentPFID, configures Cancel,
        /// loads demographics and lists, and in edit mode fills the controls from the saved record.
        /// On postbacks it reacts only to two __EVENTTARGET values, 'registrant' with argument
        /// 'refresh' and 'scannedForm'. All other control state is left to view state and the event
        /// handlers.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                //get prop from master pages (participant)
                _objP = this.objParticipant;

                //check that prop exist
                if (_objP == null)
                {
                    // Response.Redirect with a single argument ends the response by throwing
                    // ThreadAbortException, which the first catch below ignores, so nothing after
                    // this runs when there is no participant.
                    Response.Redirect("~/apps/Registrants.aspx");
                }

                if (!IsPostBack)
                {
                    //check how the form was loaded
                    if ((Request.Params["edit"] != null) && (Request.Params["rfid"] != null))
                    {
                        //edit mode for existing polst form
                        this.Mode = FormMode.Edit;
                        // int.Parse throws on a non-numeric rfid; the general catch then shows the
                        // message and emails the error.
                        this.CurrentPFID = int.Parse(Request.Params["rfid"]);
                    }
                    else if (Request.Params["epid"] != null)
                    {
                        //Load ePOLST Form from the cache
                        this.Mode = FormMode.NewFromEPolstForm;
                        this.CurrentPFID = -1;
                    }
                    else
                    {
                        this.CurrentPFID = -1;
                        this.Mode = FormMode.NewForm;
                    }

                    //setup workflow on cancel
                    PolstFormProvider objPFC = new PolstFormProvider();

                    // Called after CurrentPFID is set, because the form id and participant are
                    // passed in here. btnCancel_Click later redirects to the button's
                    // CommandArgument.
                    objPFC.ConfigurePolstFormCancelButton(btnCancel, Request, this.CurrentPFID, _objP);

                    // Each loader catches its own errors, so a failure while loading demographics
                    // does not stop the list binding below.
                    LoadParticipantData();

                    //setup and load data drop downs
                    if (Mode == FormMode.Edit)
                    {
                        // Single throws unless exactly one of the participant's forms has the rfid
                        // value, for example when rfid belongs to another participant. The general
                        // catch then reports the error, and the lists stay unbound.
                        var po = (from r in _objP.POLSTForms
                                  where r.PolstFormId == CurrentPFID
                                  select r).Single();

                        // Lists must be bound before LoadParticipantFormData, which selects saved
                        // values with FindByValue and inserts the scanned form at the top of an
                        // already bound list. LoadFormData also reads the saved record to keep the
                        // inactive title and cert entries that the record still refers to.
                        LoadFormData(po);

                        //setup screen form edit mode
                        LoadParticipantFormData(po);
                    }
                    else
                    {
                        // A new empty POLSTForm is passed so LoadFormData has a record to read;
                        // its title and cert ids decide which inactive entries, if any, appear
                        // alongside the active ones.
                        POLSTForm p = new POLSTForm();
                        LoadFormData(p);

                        // Sets the expiry box to match the initial state of the signer-verified
                        // checkbox.
                        SetLicenseExpireDateState();
                    }

                    //set the default controls
                    Page.Form.DefaultFocus = rblCPR.UniqueID;
                    // Focus starts on the CPR list, and pressing Enter submits through btnSubmit.
                    Page.Form.DefaultButton = btnSubmit.UniqueID;
                }
                else
                {
                    //This function add support for Ajax partial re-load
                    if ((Request.Form["__EVENTTARGET"] == "registrant") && (Request.Form["__EVENTARGUMENT"] == "refresh"))
                    {
                        // Demographics are reloaded only when both the target and the argument
                        // match; no other postback runs LoadParticipantData.
                        LoadParticipantData();
                    }

                    if (Request.Form["__EVENTTARGET"] == "scannedForm")
                    {
                        ScannedFormProvider objSFP = new ScannedFormProvider();
                        // Rebinds the active scanned forms, then selects the one whose id arrived
                        // as the event argument.
                        ddlScannedForm.DataSource = objSFP.GetScannedForms(ScannedForm.FormStatus.Active);
                        ddlScannedForm.DataTextField = "FileName";
                        ddlScannedForm.DataValueField = "ScannedFormID";
                        ddlScannedForm.DataBind();

                        // Clearing the selection first keeps the DropDownList from ending up with
                        // two selected items, which it rejects when rendering. If the argument
                        // matches no item, nothing is selected and the list shows its first item.
                        ddlScannedForm.SelectedIndex = -1;
                        ListItem li = ddlScannedForm.Items.FindByValue(Request.Form["__EVENTARGUMENT"]);
                        if (li != null)
                        {
                            li.Selected = true;
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException) { /*do nothing*/ }
            catch (Exception ex)
            {
                // Error pattern shared by every loader and handler here. ThreadAbortException from
                // Response.Redirect is ignored. Any other exception is shown in lblMessage and
                // sent through ErrorHandler.SendErrorEmail, and the page still renders.
                this.lblMessage.Visible = true;
                this.lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler objeh = new ErrorHandler();
                objeh.SendErrorEmail(ex);
            }
        }

        #endregion Form specific code

        #region properties driving code from sources

        /// <summary>
        /// function to fetch data for this page from data model prop
        /// </summary>
        private void LoadParticipantData()
        {
            //load main form
            try
            {
                // Passed by ref, so the control may assign a different Participant to _objP for
                // the rest of this request.
                ParticDemographics1.loadParticipant(ref _objP);
            }
            catch (System.Threading.ThreadAbortException) { /*do nothing*/ }
            catch (Exception ex)
            {
                this.lblMessage.Visible = true;
                this.lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler objeh = new ErrorHandler();
                objeh.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Copies a saved record into the controls for edit mode. It only selects or fills, so the
        /// lists must already be bound by LoadFormData. A saved value that FindByValue cannot find
        /// is left unselected rather than raising an error. Records whose PolstFormId is zero or
        /// below are ignored entirely.
        /// </summary>
        private void LoadParticipantFormData(POLSTForm objPF)
        {
            ListItem li;

            try
            {
                if (objPF.PolstFormId > 0)
                {
                    // The status label text is written back as FormStatusName on submit, so it
                    // carries the loaded status name through the postback.
                    this.lblFormStatus.Text = objPF.FormStatusName;
                    li = rblAANutrition.Items.FindByValue(objPF.AANId.ToString());
                    if (li != null)
                    {
                        li.Selected = true;
                    }

                    txtAANutritionAO.Text = objPF.AANAdditionOrders;

                    // An Active record keeps the editable scanned-form list, with its own scanned
                    // form added on top and its view link enabled. For any other status the list's
                    // panel is hidden and a read-only link to the scanned form is shown instead.
                    if (objPF.FormStatus == POLSTForm.Registry_Form_Status.Active)
                    {
                        //display the drop down list
                        li = new ListItem(objPF.ScannedForm.FileName, objPF.ScannedForm.ScannedFormId.ToString());
                        li.Selected = true;

                        //Insert rather than Add so the list does not keep growing
                        //when going in and out of edit mode.
                        ddlScannedForm.Items.Insert(0, li);
                        lnkScannedForm.Enabled = true;
                        lnkScannedForm.NavigateUrl = "~/apps/ViewDocument.aspx?item=" + objPF.ScannedForm.ScannedFormId.ToString();
                    }
                    else
                    {
                        pnlddlScannedForm.Visible = false;
                        pnlLnkScannedForm.Visible = true;
                        lnkScannedForm2.Text = objPF.ScannedForm.FileName;
                        lnkScannedForm2.NavigateUrl = "~/apps/ViewDocument.aspx?item=" + objPF.ScannedForm.ScannedFormId.ToString();
                        // The scanned form is still inserted and selected, so
                        // ddlScannedForm.SelectedValue holds the saved scanned form id that
                        // btnSubmit_Click parses and stores again.
                        ddlScannedForm.Items.Insert(0, new ListItem(objPF.ScannedForm.FileName, objPF.ScannedForm.ScannedFormId.ToString()) { Selected = true });
                    }
                    txtAdditionalInformation.Text = objPF.AdditionalInformation;

                    li = rblCPR.Items.FindByValue(objPF.CPRId.ToString());
                    if (li != null)
                    {
                        li.Selected = true;
                    }

                    li = rblMedIntervention.Items.FindByValue(objPF.MedinterventionId.ToString());
                    if (li != null)
                    {
                        li.Selected = true;
                    }

                    txtMedicalInterventionAO.Text = objPF.MedInterventionAdditionOrders;
                    li = ddlSigningPhysCert.Items.FindByValue(objPF.SigningPhysCertId.ToString());
                    if (li != null)
                    {
                        li.Selected = true;
                    }

                    txtDateSigned.TextWithLiterals = objPF.SigningPhysDate.ToShortDateString();
                    rcbSigningPhys.Text = objPF.SigningPhysName;
                    chkSignerVerified.Checked = objPF.SigningPhysVerified;
                    // Enabled is first set from the saved flag, then SetLicenseExpireDateState
                    // applies the checkbox rule. For an unverified signer that also clears the
                    // box. The saved expiry date below is written afterwards, and only when one is
                    // present.
                    txtLicenseExpireDate.Enabled = objPF.SigningPhysVerified;
                    SetLicenseExpireDateState();
                    if (objPF.SigningPhysLicenseExpireDate.HasValue)
                    {
                        txtLicenseExpireDate.Text = objPF.SigningPhysLicenseExpireDate.Value.ToShortDateString();
                    }
                    txtSigningPhysLicenses.Text = objPF.SigningPhysLicenses;

                    // update check boxes
                    // Saved ROI ids 1 to 6 map to the checkboxes below. Any other id checks "Not
                    // filled out".
                    foreach (int iroi in objPF.ROIIds)
                    {
                        switch (iroi)
                        {
                            case (int)POLSTForm.ReceiptOfInformation.Patient:
                                cbROSPatient.Checked = true;
                                break;
                            case (int)POLSTForm.ReceiptOfInformation.Health_Care_Representative:
                                cbROHCR.Checked = true;
                                break;
                            case (int)POLSTForm.ReceiptOfInformation.Parent_of_minor:
                                cbROSParentOfMinor.Checked = true;
                                break;
                            case (int)POLSTForm.ReceiptOfInformation.Gaurdian:
                                cbROSCAG.Checked = true;
                                break;
                            case (int)POLSTForm.ReceiptOfInformation.Surrogate:
                                cbROSSurrogate.Checked = true;
                                break;
                            case (int)POLSTForm.ReceiptOfInformation.Other:
                                cbROSOther.Checked = true;
                                txtROSOther.Text = objPF.ROOtherNote;
                                break;
                            default:
                                cbROSNotFilledOut.Checked = true;
                                break;
                        }
                    }

                    // rblFormSigned must contain items with values '1' and '0', since the
                    // FindByValue result is used without a null check; a null result would fall
                    // into the catch below.
                    if (objPF.FormIsSigned)
                    {
                        rblFormSigned.Items.FindByValue("1").Selected = true;
                        ddlSignedRelationship.Enabled = true;

                        li = ddlSignedRelationship.Items.FindByValue(objPF.SignerRelationId.ToString());
                        if (li != null)
                        {
                            li.Selected = true;
                        }

                        // A non-empty saved description enables its panel; an empty one leaves the
                        // panel in whatever state the markup gives it.
                        if (objPF.SignerRelationDesc != string.Empty)
                        {
                            txtSigRelationDesc.Text = objPF.SignerRelationDesc;
                            pnlSigRelationDesc.Enabled = true;
                        }
                    }
                    else
                    {
                        rblFormSigned.Items.FindByValue("0").Selected = true;
                        ddlSignedRelationship.SelectedIndex = -1;
                        ddlSignedRelationship.Enabled = false;

                        txtSigRelationDesc.Text = string.Empty;
                        pnlSigRelationDesc.Enabled = false;
                    }

                    chkBackPageIsMissing.Checked = objPF.BackPageMissing;

                    // With the back page missing, the HCP panel is disabled and its selections and
                    // validators cleared, so HCP filler, title and PCP-is-signer are not restored.
                    // Otherwise all three are restored from the record.
                    if (objPF.BackPageMissing)
                    {
                        this.DisableBackPageMissingControls();
                    }
                    else
                    {
                        this.EnableBackPageMissingControls();
                        if (objPF.FilledOutByHCP == true)
                        {
                            rblHCPFiller.Items.FindByValue("1").Selected = true;
                            ddlHCPTitle.Enabled = true;

                            li = ddlHCPTitle.Items.FindByValue(objPF.HCPFillerTitleId.ToString());
                            if (li != null)
                            {
                                li.Selected = true;
                            }
                        }
                        else
                        {
                            rblHCPFiller.Items.FindByValue("0").Selected = true;
                            ddlHCPTitle.SelectedIndex = -1;
                            ddlHCPTitle.Enabled = false;
                        }

                        // PCPIsSignerId is an enum, so it is cast to int before ToString to get
                        // the numeric text used as the list item values; the enum's own ToString
                        // would give its name.
                        li = rblPCPIsSigner.Items.FindByValue(((int)objPF.PCPIsSignerId).ToString());
                        if (li != null)
                        {
                            li.Selected = true;
                        }
                    }

                    //proposed sender data
                    chkNoSender.Checked = objPF.NoSenderRequired;
                    chkNoSignerInfo.Checked = objPF.NoSignerInfo;

                    // Dates not after the fixed cutoff are treated as unset and leave the received
                    // box empty. DateTime.Parse reads the literal with the server culture.
                    if (objPF.DateReceived > DateTime.Parse("1/1/2000"))
                    {
                        txtDateReceived.TextWithLiterals = objPF.DateReceived.ToShortDateString();
                    }

                    // Runs before the sender fields are filled. When either opt-out flag is set,
                    // it clears the sender controls, and the saved sender, if there is one, is
                    // then copied in.
                    SetSenderControls(chkNoSender.Checked || chkNoSignerInfo.Checked);

                    if (objPF.Sender != null)
                    {
                        this.rcbProposedSender.Text = objPF.Sender.Name;
                        this.txtAddress1.Text = objPF.Sender.Address1;
                        this.txtAddress2.Text = objPF.Sender.Address2;
                        this.txtCity.Text = objPF.Sender.City;
                        this.txtStates.Text = objPF.Sender.StateID;
                        this.txtZip.Text = objPF.Sender.Zip;
                        this.txtFax.Text = objPF.Sender.Fax;
                        this.txtPhone.Text = objPF.Sender.Phone;
                        this.txtExt.Text = objPF.Sender.Ext;
                    }
                }
            }
            catch (System.Threading.ThreadAbortException) { /*do nothing*/ }
            catch (Exception ex)
            {
                this.lblMessage.Visible = true;
                this.lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler objeh = new ErrorHandler();
                objeh.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// fetches all related drop list to populate lookups, or Get master data for drop lists
        /// </summary>
        private void LoadFormData(POLSTForm objPF)
        {
            DateTime dmDate;
            try
            {
                // Both date range validators are capped at today's short-date text, so a future
                // Date Signed or Date Received fails validation.
                rvDateSigned.MaximumValue = DateTime.Today.ToShortDateString();
                rvDateReceived.MaximumValue = DateTime.Today.ToShortDateString();

                dmDate = DateTime.Parse("1/1/1940");
                if (_objP.POLSTForms.Count > 0)
                {
                    foreach (POLSTForm po1 in _objP.POLSTForms)
                    {
                        if (po1.PolstFormId != CurrentPFID)
                        {
                            //record the day after the latest date signed of the other forms
                            if (po1.SigningPhysDate > dmDate)
                            {
                                dmDate = po1.SigningPhysDate.AddDays(1);
                            }
                        }
                    }
                    // When the participant already has forms, the Date Signed message is replaced
                    // with one that also states the ordering rule enforced in btnSubmit_Click.
                    rvDateSigned.ErrorMessage = "A valid Date Signed is Required, can not be a future date, and must be greater than other Forms Date Signed";
                }

                PolstFormProvider objPFP = new PolstFormProvider();

                rblCPR.DataSource = objPFP.GetCPRList();
                rblCPR.DataTextField = "cpr";
                rblCPR.DataValueField = "cprid";

                rblMedIntervention.DataSource = objPFP.GetMedInterventionList();
                rblMedIntervention.DataTextField = "medintervention";
                rblMedIntervention.DataValueField = "medinterventionid";

                rblAANutrition.DataSource = objPFP.GetAANList();
                rblAANutrition.DataTextField = "aanutrition";
                rblAANutrition.DataValueField = "aanutritionid";

                DataView objPCPIsSigner = objPFP.GetPCPIsSignerList().DefaultView;
                // Only active PCP-is-signer rows are offered. Unlike titles and certs, an inactive
                // saved value is not kept, so LoadParticipantFormData leaves that list unselected.
                objPCPIsSigner.RowFilter = "Active = 1";                 
                rblPCPIsSigner.DataSource = objPCPIsSigner;
                rblPCPIsSigner.DataTextField = "pcpissigner";
                rblPCPIsSigner.DataValueField = "pcpissignerid";

                SignatureRelationshipProvider objSRP = new SignatureRelationshipProvider();
                ddlSignedRelationship.DataSource = objSRP.GetSignatureRelationships();
                ddlSignedRelationship.DataTextField = "Name";
                ddlSignedRelationship.DataValueField = "Id";

                // --------------------------------------------------------------
                
                HCPTitleProvider objHCPTP = new HCPTitleProvider();
                List<HCPTitle> allHCPTitles = objHCPTP.GetHCPTitles();
                // Inactive titles are dropped except the one the record already uses, so an edited
                // form can still show its saved title. Example: titles 1 (active), 2 and 3
                // (inactive) with a saved title of 3 give the list 1 and 3.
                IEnumerable<HCPTitle> activeHCPTitles = allHCPTitles.Where(c => c.Active || (c.Id == objPF.HCPFillerTitleId));

                ddlHCPTitle.DataSource = activeHCPTitles;
                ddlHCPTitle.DataTextField = "Name";
                ddlHCPTitle.DataValueField = "Id";

                // --------------------------------------------------------------

                ScannedFormProvider objSFP = new ScannedFormProvider();
                ddlScannedForm.DataSource = objSFP.GetScannedForms(ScannedForm.FormStatus.Active);
                ddlScannedForm.DataTextField = "FileName";
                ddlScannedForm.DataValueField = "ScannedFormID";

                // --------------------------------------------------------------

                DataView certs = objPFP.GetCertList().DefaultView;
                if (objPF.SigningPhysCertId != null)
                {
                    // Same rule for certs through a DataView filter: active rows plus the saved
                    // cert. Example: a saved inactive cert 7 gives the filter 'Active = 1 or
                    // CertID = 7'. SigningPhysCertId is nullable, so a record without a cert uses
                    // the active-only filter.
                    certs.RowFilter = "Active = 1 or CertID = " + objPF.SigningPhysCertId.Value.ToString();
                }
                else
                {
                    certs.RowFilter = "Active = 1";
                }

                // --------------------------------------------------------------

                ddlSigningPhysCert.DataSource = certs;
                ddlSigningPhysCert.DataTextField = "cert";
                ddlSigningPhysCert.DataValueField = "certid";

                // --------------------------------------------------------------

                Page.DataBind();

                ListItem li = null;
                li = new ListItem("Select a Relationship", "-1");
                ddlSignedRelationship.Items.Insert(0, li);

                li = new ListItem("Select a Title", "-1");
                ddlHCPTitle.Items.Insert(0, li);

                li = new ListItem("Select a Cert", "-1");
                ddlSigningPhysCert.Items.Insert(0, li);

                // Only NewForm gets the 'Select a Form' entry. In edit mode
                // LoadParticipantFormData puts the saved scanned form at the top instead, and
                // NewFromEPolstForm gets neither.
                if (Mode == FormMode.NewForm)
                {
                    li = new ListItem("Select a Form", "-1");
                    ddlScannedForm.Items.Insert(0, li);
                }

            }
            catch (System.Threading.ThreadAbortException) { /*do nothing*/ }
            catch (Exception ex)
            {
                this.lblMessage.Visible = true;
                this.lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler objeh = new ErrorHandler();
                objeh.SendErrorEmail(ex);
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Fails when no CPR choice is selected. btnSubmit_Click parses rblCPR.SelectedValue
        /// without checking it again, relying on this validator.
        /// </summary>
        protected void cvCPR_ServerValidate(object source, ServerValidateEventArgs args)
        {
            if (rblCPR.SelectedIndex == -1)
            {
                args.IsValid = false;
            }
        }

        #endregion Validation

        #region Submit

        /// <summary>
        /// Saves the form. The checks run in a fixed order, and each failure writes lblMessage and
        /// returns before anything is changed: Date Signed parses, the signer is verified for dates
        /// from the cutoff on, no other form is Active, Date Received is not before Date Signed,
        /// the scanned form is free, no one else has modified the record, and Date Signed is later
        /// than the other forms. Only then is a copy taken, the controls copied onto the record and
        /// a change note built. The record is then added or updated before redirecting to the view
        /// page.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            // Page.IsValid reflects the server validators, which ran before this click handler;
            // cvDiscussedWith, one of them, fills _colROI.
            if (Page.IsValid)
            {
                try
                {
                    // before doing anything setup change tracking
                    var po = (from r in _objP.POLSTForms
                              where r.PolstFormId == CurrentPFID
                              select r).FirstOrDefault();

                    // Marking rvDateSigned invalid shows its error text. The return also keeps
                    // DateTime.Parse on the next check from throwing on unreadable text.
                    if (DateSignedIsValidDate() == false)
                    {
                        rvDateSigned.IsValid = false;
                        return;
                    }

                    // A Date Signed on the cutoff day itself already requires chkSignerVerified;
                    // the day before does not. The literal is parsed with the server culture.
                    if (DateTime.Parse(txtDateSigned.TextWithLiterals) >= DateTime.Parse("12/3/2009"))
                    {
                        if (!chkSignerVerified.Checked)
                        {
                            lblMessage.Text = "ERROR: When the date signed is greater than 12/2/2009 the signer must be verified.";
                            lblMessage.Visible = true;
                            return;
                        }
                    }

                    // No saved form matched CurrentPFID, so a new record is created with form
                    // version V4_1; existing records keep their version.
                    if (po == null)
                    {
                        po = new POLSTForm();
                        po.RegistryFormVersionId = POLSTForm.RegistryFormVersion.V4_1;
                    }

                    // check for pending
                    var pe = (from p in _objP.POLSTForms
                              where p.FormStatus == POLSTForm.Registry_Form_Status.Active && !(p.PolstFormId == CurrentPFID)
                              select p).FirstOrDefault();

                    // Any other Active form of this participant blocks the save. The current form
                    // is excluded, so an Active form can be saved again. Every record saved here
                    // becomes Active, because FormStatus is set to Active below.
                    if (pe != null)
                    {
                        lblMessage.Text = "ERROR: This participant already has 1 pending form";
                        lblMessage.Visible = true;

                        return;
                    }

                    // Equal dates pass. Example: a Date Received one day before Date Signed is
                    // refused, and the same day is accepted.
                    if (DateTime.Parse(txtDateReceived.TextWithLiterals) < DateTime.Parse(txtDateSigned.TextWithLiterals))
                    {
                        lblMessage.Text = "ERROR: Date Signed must be on or before Date Received";
                        lblMessage.Visible = true;

                        return;
                    }

                    // prevent mulitple forms with same scanned form

                    PolstFormProvider objPFP = new PolstFormProvider();
                    // The scanned form id from the list and this record's id are passed together.
                    // cvScannedForm normally ensures the list holds a real id here.
                    if (objPFP.ScannedFormIsAvailable(int.Parse(ddlScannedForm.SelectedValue), po.PolstFormId) == false)
                    {
                        lblMessage.Text = "ERROR: The Scanned Form is already assigned to another Record";
                        lblMessage.Visible = true;

                        return;
                    }

                    // check for optimistic update
                    // Optimistic concurrency check. It runs before po is modified, so it compares
                    // the stored record as this page loaded it. If another user saved in between,
                    // nothing is written and the user must cancel and re-edit.
                    if (objPFP.FormHasChanged(po))
                    {
                        this.lblMessage.Text = "Error: The form could not be updated because the form has been modified by another user. You must select 'Cancel' and try to edit the form again.";
                        lblMessage.Visible = true;
                        return;
                    }
                    
                    // Example for the loop below: if the other forms were signed on days D1 and D2
                    // with D1 earlier, the new Date Signed must fall after D2, and a date equal to
                    // D2 is refused.
                    DateTime dtFormDateSigned = DateTime.Parse(txtDateSigned.TextWithLiterals);
                    foreach (POLSTForm frm in _objP.POLSTForms)
                    {
                        // Only forms that are not archived, or were archived while still valid,
                        // take part in the ordering rule. The current form is skipped. A date
                        // equal to an existing form's Date Signed is refused too.
                        if ((frm.FormStatus != POLSTForm.Registry_Form_Status.Archived) || (frm.ValidFormWhenArchived))
                        {
                            if (this.CurrentPFID != frm.PolstFormId)
                            {
                                if (dtFormDateSigned <= frm.SigningPhysDate)
                                {
                                    this.lblMessage.Text = "Error: The Date Signed is less than or equal to an existing Form's Date Signed.";
                                    lblMessage.Visible = true;
                                    return;
                                }
                            }
                        }
                    }
                    

                    // The copy is taken after all checks and before any field changes, so
                    // ChangeTrackerProvider.Compare below sees the stored values against the
                    // edited ones. For a new form it compares against the blank record.
                    POLSTForm Original = po.Clone();

                    po.ParticipantId = _objP.ParticipantID;

                    // Trimmed text is stored, and blank or whitespace-only input becomes
                    // string.Empty rather than null; the other free-text fields follow the same
                    // pattern.
                    if (this.txtAANutritionAO.Text.Trim().Length > 0)
                    {
                        po.AANAdditionOrders = txtAANutritionAO.Text.Trim();
                    }
                    else
                    {
                        po.AANAdditionOrders = string.Empty;
                    }
                    // No selection is stored as -1 for both the nutrition and the
                    // medical-intervention choices.
                    if (rblAANutrition.SelectedIndex != -1)
                    {
                        po.AANId = int.Parse(rblAANutrition.SelectedValue);
                    }
                    else
                    {
                        po.AANId = -1;
                    }

                    if (this.txtAdditionalInformation.Text.Trim().Length > 0)
                    {
                        po.AdditionalInformation = txtAdditionalInformation.Text.Trim();
                    }
                    else
                    {
                        po.AdditionalInformation = string.Empty;
                    }
                    // cvFormIsSigned ensures rblFormSigned holds '1' or '0' here; only '1' counts
                    // as signed.
                    po.FormIsSigned = rblFormSigned.SelectedValue == "1";
                    po.CPRId = int.Parse(rblCPR.SelectedValue);
                    po.FormStatus = POLSTForm.Registry_Form_Status.Active;
                    po.FormStatusName = this.lblFormStatus.Text;
                    // Creation fields are set only for new forms. In edit mode they keep the
                    // loaded values, and the edit is recorded instead through the update record
                    // passed to UpdatePolstForm.
                    if (this.Mode != FormMode.Edit)
                    {
                        po.CreatedBy = SessionVars.CurrentUser;
                        po.ModifiedBy = SessionVars.CurrentUser;
                        po.CreatedDate = DateTime.Now;
                        po.ModifiedDate = po.CreatedDate;
                    }
                    // With the back page missing, the HCP lists have no selection, so
                    // FilledOutByHCP becomes false and PCPIsSignerId becomes the -1 value that
                    // GetCurrentPCPIsSigner treats as empty.
                    po.FilledOutByHCP = rblHCPFiller.SelectedIndex != -1 && rblHCPFiller.SelectedValue != "0";
                    po.PCPIsSignerId = rblPCPIsSigner.SelectedIndex != -1 ? (POLSTForm.PCPIsSigner)int.Parse(rblPCPIsSigner.SelectedValue) : (POLSTForm.PCPIsSigner)(-1);
                    // A DropDownList with no selected item reports its first item, so an unchosen
                    // or cleared title list returns the '-1' placeholder from LoadFormData, and -1
                    // is saved for no title.
                    po.HCPFillerTitleId = int.Parse(ddlHCPTitle.SelectedValue);
                    if (this.txtMedicalInterventionAO.Text.Trim().Length > 0)
                    {
                        po.MedInterventionAdditionOrders = txtMedicalInterventionAO.Text.Trim();
                    }
                    else
                    {
                        po.MedInterventionAdditionOrders = string.Empty;
                    }
                    if (rblMedIntervention.SelectedIndex != -1)
                    {
                        po.MedinterventionId = int.Parse(rblMedIntervention.SelectedValue);
                    }
                    else
                    {
                        po.MedinterventionId = -1;
                    }

                    ScannedFormProvider objSFPNew = new ScannedFormProvider();
                    // The scanned form object is fetched again by the selected id rather than
                    // reused from the loaded record.
                    po.ScannedForm = objSFPNew.GetScannedForm(int.Parse(ddlScannedForm.SelectedValue));

                    // Same placeholder rule: with no relationship chosen, -1 is saved.
                    po.SignerRelationId = int.Parse(ddlSignedRelationship.SelectedValue);
                    if (this.txtSigRelationDesc.Text.Trim().Length > 0)
                    {
                        po.SignerRelationDesc = txtSigRelationDesc.Text.Trim();
                    }
                    else
                    {
                        po.SignerRelationDesc = string.Empty;
                    }

                    // The '-1' placeholder stores a null cert id and empty cert text; any other
                    // choice saves both the id and the visible text.
                    if (int.Parse(ddlSigningPhysCert.SelectedValue) != -1)
                    {
                        po.SigningPhysCertId = int.Parse(ddlSigningPhysCert.SelectedValue);
                        po.SigningPhysCert = ddlSigningPhysCert.SelectedItem.Text;
                    }
                    else
                    {
                        po.SigningPhysCertId = null;
                        po.SigningPhysCert = string.Empty;
                    }

                    po.BackPageMissing = chkBackPageIsMissing.Checked;

                    po.SigningPhysVerified = chkSignerVerified.Checked;

                    DateTime? sigExpDate = null;
                    // The expiry date is kept only for a verified signer. In that case
                    // cvLicenseExpire has already required a readable date, and for unverified
                    // signers SetLicenseExpireDateState empties the box.
                    if (chkSignerVerified.Checked)
                    {
                        sigExpDate = DateTime.Parse(txtLicenseExpireDate.TextWithLiterals);
                    }
                    po.SigningPhysLicenseExpireDate = sigExpDate;

                    po.SigningPhysDate = DateTime.Parse(txtDateSigned.TextWithLiterals);

                    if (this.rcbSigningPhys.Text.Trim().Length > 0)
                    {
                        po.SigningPhysName = rcbSigningPhys.Text.Trim();
                    }
                    else
                    {
                        po.SigningPhysName = string.Empty;
                    }

                    po.SigningPhysLicenses = txtSigningPhysLicenses.Text.Trim();

                    // The Other note is written only when text is present; blank text leaves the
                    // note the record already had.
                    if (txtROSOther.Text.Trim().Length > 0)
                    {
                        po.ROOtherNote = txtROSOther.Text.Trim();
                        cbROSOther.Checked = true;
                        cbROSNotFilledOut.Checked = false;
                    }
                    // ROIIds receives the list that cvDiscussedWith_ServerValidate built during
                    // this request.
                    po.ROIIds = _colROI;

                    po.DateReceived = DateTime.Parse(this.txtDateReceived.TextWithLiterals);

                    // Either opt-out flag replaces the sender with an empty PolstFormSender, and
                    // both flags are saved as checked. The branches store the same flag values and
                    // differ only in how Sender is set.
                    if (this.chkNoSender.Checked == true)
                    {
                        po.Sender = new PolstFormSender();
                        po.NoSenderRequired = this.chkNoSender.Checked;
                        po.NoSignerInfo = this.chkNoSignerInfo.Checked;
                    }
                    else if (this.chkNoSignerInfo.Checked == true)
                    {
                        po.Sender = new PolstFormSender();
                        po.NoSignerInfo = this.chkNoSignerInfo.Checked;
                        po.NoSenderRequired = this.chkNoSender.Checked;
                    }
                    else
                    {
                        po.NoSenderRequired = this.chkNoSender.Checked;
                        po.NoSignerInfo = this.chkNoSignerInfo.Checked;

                        // With neither flag set, a typed sender name goes onto the existing
                        // sender, or onto a new one when the record has none. The address fields
                        // are copied as typed, while fax, phone and extension are trimmed.
                        if (!string.IsNullOrEmpty(this.rcbProposedSender.Text))
                        {
                            if (po.Sender == null)
                            {
                                po.Sender = new PolstFormSender();
                            }
                            po.Sender.Name = this.rcbProposedSender.Text.Trim();
                        }
                        po.Sender.Address1 = this.txtAddress1.Text;
                        po.Sender.Address2 = this.txtAddress2.Text;
                        po.Sender.City = this.txtCity.Text;
                        po.Sender.StateID = this.txtStates.Text;
                        po.Sender.Zip = this.txtZip.Text;
                        po.Sender.Fax = txtFax.Text.Trim();
                        po.Sender.Phone = txtPhone.Text.Trim();
                        po.Sender.Ext = txtExt.Text.Trim();
                    }

                    // The tracker's change type follows the mode: Edit, or New for both new-form
                    // modes.
                    ChangeTrackerProvider objCTP;
                    if (this.Mode == FormMode.Edit)
                    {
                        objCTP = new ChangeTrackerProvider(ChangeTrackerProvider.ChangeType.Edit);
                    }
                    else
                    {
                        objCTP = new ChangeTrackerProvider(ChangeTrackerProvider.ChangeType.New);
                    }
                    // The third argument is passed as an empty list. An empty comparison result is
                    // replaced by a fixed note, so every update record carries text.
                    string changeText = objCTP.Compare(Original, po, new List<string>());
                    PolstFormUpdateRecord updateRec = new PolstFormUpdateRecord()
                    {
                        PFormID = po.PolstFormId,
                        UpdatedBy = SessionVars.CurrentUser.UserID,
                        UpdateDate = System.DateTime.Now,
                        UpdatedByName = SessionVars.CurrentUser.Username,
                        UpdateNotes = (changeText.Length > 0 ? changeText : "Form Saved but no Changes detected.")
                    };

                    // The cache is cleared only after every check has passed and before the record
                    // is written.
                    CacheProvider cp = new CacheProvider();
                    cp.ClearProposedSenderSigningPhysCache();

                    //support for new and updated forms
                    if (Mode == FormMode.Edit)
                    {
                        //Edit mode
                        objPFP.UpdatePolstForm(ref po, updateRec);
                    }
                    else
                    {
                        // A new form is written only for a participant with a positive id.
                        // AddPolstForm receives the record by ref, and the record is then appended
                        // to the participant's list. Otherwise nothing is written and
                        // ParticipantId is set to -1.
                        if (_objP.ParticipantID > 0)
                        {
                            //save and return data model
                            objPFP.AddPolstForm(ref po, false);

                            //update the prop
                            _objP.POLSTForms.Add(po);
                        }
                        else
                        {
                            //this block is needed for the cancel button
                            po.ParticipantId = -1;
                        }
                    }

                    // Builds the view page address from the saved form id and the participant id,
                    // and carries rid along when it was in the request.
                    string vUrl = string.Format("~/apps/Forms/PolstFormView2011.aspx?rfid={0}&pid={1}", po.PolstFormId.ToString(),
                                                                                        this._objP.ParticipantID);

                    if (Request.Params["rid"] != null)
                    {
                        vUrl += "&rid=" + Request.Params["rid"];
                    }

                    // Redirect with true ends the request through ThreadAbortException, which the
                    // catch below ignores.
                    Response.Redirect(vUrl, true);
                }
                catch (System.Threading.ThreadAbortException) { /*do nothing*/ }
                catch (Exception ex)
                {
                    this.lblMessage.Visible = true;
                    this.lblMessage.Text = "Error: " + ex.Message;

                    ErrorHandler objeh = new ErrorHandler();
                    objeh.SendErrorEmail(ex);
                }
            }
        }

        #endregion Submit

        #region code behind for this page

        /// <summary>
        /// Returns the enum's ToString text for the record's PCP-is-signer value, or an empty
        /// string for the -1 no-answer value that btnSubmit_Click stores. There is no int cast
        /// here, so a defined value gives its enum name rather than its number.
        /// </summary>
        private string GetCurrentPCPIsSigner(POLSTForm polstForm)
        {
            string pcpIsSignderId = string.Empty;

            if ((int)polstForm.PCPIsSignerId != -1)
            {
                pcpIsSignderId = polstForm.PCPIsSignerId.ToString();
            }

            return pcpIsSignderId;
        }

        #endregion

        #region methods

        /// <summary>
        /// True when Date Signed parses with the server culture. btnSubmit_Click uses it before
        /// calling DateTime.Parse, and cvLicenseExpire uses it to skip its check when the signed
        /// date cannot be compared.
        /// </summary>
        protected bool DateSignedIsValidDate()
        {
            DateTime objD = new DateTime();
            return DateTime.TryParse(txtDateSigned.TextWithLiterals, out objD);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Applies only to a verified signer with a readable Date Signed. It fails for the fixed
        /// placeholder text in the condition, for text that does not parse, and for an expiry
        /// earlier than Date Signed. An expiry on the signing day passes; one the day before fails.
        /// </summary>
        protected void cvLicenseExpire_ServerValidate(object source, ServerValidateEventArgs args)
        {
            if (chkSignerVerified.Checked == true && DateSignedIsValidDate() == true)
            {
                DateTime objD = new DateTime();

                if (txtLicenseExpireDate.TextWithLiterals == "01/01/1900" ||
                        !DateTime.TryParse(txtLicenseExpireDate.TextWithLiterals, out objD))
                {
                    args.IsValid = false;
                    return;
                }

                if (DateTime.Parse(txtLicenseExpireDate.TextWithLiterals) < DateTime.Parse(txtDateSigned.TextWithLiterals))
                {
                    args.IsValid = false;
                }
            }
        }

        protected void cvMedIntervention_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // Fails when the first item of the medical-intervention list and the first item of the
            // CPR list are selected together. Which entries those are depends on the order the
            // provider lists are returned in. Having no selection in either list passes this
            // check.
            if (rblMedIntervention.SelectedIndex == 0 && rblCPR.SelectedIndex == 0)
            {
                args.IsValid = false;
            }
        }

        protected void cvFormIsSigned_ServerValidate(object source, ServerValidateEventArgs args)
        {
            if (this.rblFormSigned.SelectedIndex == -1)
            {
                args.IsValid = false;
            }
        }

        /// <summary>
        /// cvFilledOutByHCP and cvPCPIsSigner require a choice only while enabled;
        /// DisableBackPageMissingControls turns both off when the back page is missing.
        /// </summary>
        protected void cvFilledOutByHCP_ServerValidate(object source, ServerValidateEventArgs args)
        {
            if (this.rblHCPFiller.SelectedIndex == -1)
            {
                args.IsValid = false;
            }
        }

        protected void cvPCPIsSigner_ServerValidate(object source, ServerValidateEventArgs args)
        {
            if (rblPCPIsSigner.SelectedIndex == -1)
            {
                args.IsValid = false;
            }
        }

        #endregion Validation

        #region Ajax call-back for form

        /// <summary>
        /// A selected value of 6 enables the relationship description panel. Any other value,
        /// including the -1 placeholder, disables the panel and clears its text. Focus returns to
        /// the list either way.
        /// </summary>
        protected void ddlSignedRelationship_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlSignedRelationship.SelectedValue) == 6)
            {
                pnlSigRelationDesc.Enabled = true;
                this.ddlSignedRelationship.Focus();
            }
            else
            {
                pnlSigRelationDesc.Enabled = false;
                txtSigRelationDesc.Text = string.Empty;
                this.ddlSignedRelationship.Focus();
            }
        }

        /// <summary>
        /// A positive id enables the view link for that scanned form; the -1 placeholder disables
        /// the link and leaves its URL unchanged.
        /// </summary>
        protected void ddlScannedForm_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (int.Parse(ddlScannedForm.SelectedValue) > 0)
            {
                lnkScannedForm.Enabled = true;
                lnkScannedForm.NavigateUrl = "~/apps/Viewdocument.aspx?item=" + ddlScannedForm.SelectedValue;
                this.rblCPR.Focus();
            }
            else
            {
                lnkScannedForm.Enabled = false;
            }
        }

        /// <summary>
        /// Checks only while the list reports Visible, which is false when the list or any control
        /// containing it is hidden. An empty list, or a negative value such as the placeholder,
        /// fails.
        /// </summary>
        protected void cvScannedForm_ServerValidate(object source, ServerValidateEventArgs args)
        {
            if (this.ddlScannedForm.Visible)
            {
                if (ddlScannedForm.SelectedIndex == -1 || int.Parse(ddlScannedForm.SelectedValue) < 0)
                {
                    args.IsValid = false;
                }
            }
        }

        /// <summary>
        /// Redirects to the button's CommandArgument. This page never assigns it directly;
        /// btnCancel is handed to ConfigurePolstFormCancelButton on first load, and CommandArgument
        /// keeps its value across postbacks through view state.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect(btnCancel.CommandArgument, true);
        }

        /// <summary>
        /// A value of '0' clears and disables the relationship list and its description; any other
        /// value enables the list and focuses it through a client script block.
        /// </summary>
        protected void rblFormSigned_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (rblFormSigned.SelectedIndex != -1)
            {
                if (int.Parse(rblFormSigned.SelectedValue) == 0)
                {
                    ddlSignedRelationship.SelectedIndex = -1;
                    ddlSignedRelationship.Enabled = false;

                    txtSigRelationDesc.Text = string.Empty;
                    pnlSigRelationDesc.Enabled = false;
                }
                else
                {
                    ddlSignedRelationship.Enabled = true;
                    // Scripts registered with the same type and the key 'focus' are emitted once
                    // per request, so if several handlers register in one postback, the first
                    // one's focus wins.
                    Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "focus",
                       String.Format("document.getElementById('{0}').focus();", ddlSignedRelationship.ClientID), true);
                }
            }
        }

        /// <summary>
        /// Same pattern for the HCP title list: '0' clears and disables it, and any other value
        /// enables it and focuses it through the shared 'focus' script key.
        /// </summary>
        protected void rblHCPFiller_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (rblHCPFiller.SelectedIndex != -1)
            {
                if (int.Parse(rblHCPFiller.SelectedValue) == 0)
                {
                    ddlHCPTitle.SelectedIndex = -1;
                    ddlHCPTitle.Enabled = false;
                }
                else
                {
                    ddlHCPTitle.Enabled = true;
                    Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "focus",
                        String.Format("document.getElementById('{0}').focus();", ddlHCPTitle.ClientID), true);
                }
            }
        }

        /// <summary>
        /// 'Not filled out' is exclusive: checking it clears every other receipt checkbox and the
        /// Other text. Unchecking it changes nothing else.
        /// </summary>
        protected void cbROSNotFilledOut_CheckedChanged(object sender, EventArgs e)
        {
            if (cbROSNotFilledOut.Checked)
            {
                cbROSPatient.Checked = false;
                cbROHCR.Checked = false;
                cbROSParentOfMinor.Checked = false;
                cbROSCAG.Checked = false;
                cbROSSurrogate.Checked = false;
                cbROSOther.Checked = false;
                txtROSOther.Text = string.Empty;
                cbROSNotFilledOut.Focus();
            }
        }

        /// <summary>
        /// Works from the sender argument, so it serves any receipt checkbox wired to it. Checking
        /// that box unchecks 'Not filled out', and focus returns to the box.
        /// </summary>
        protected void cbROSPatient_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cbox = (CheckBox)sender;
            if (cbox.Checked)
            {
                cbROSNotFilledOut.Checked = false;
            }
            cbox.Focus();
        }

        /// <summary>
        /// Any non-empty Other text checks Other and unchecks 'Not filled out'; clearing the text
        /// leaves Other checked.
        /// </summary>
        protected void txtROSOther_TextChanged(object sender, EventArgs e)
        {
            if (txtROSOther.Text != string.Empty)
            {
                cbROSOther.Checked = true;
                cbROSNotFilledOut.Checked = false;
            }
        }

        /// <summary>
        /// Rebuilds _colROI from each checked box's Value attribute, parsed as an int. 'Not filled
        /// out' stands alone even if other boxes are also checked. Otherwise each checked box adds
        /// its id once, and the Contains tests keep duplicates out if two boxes share a value.
        /// Example: Patient and Surrogate checked gives two ids, while nothing checked leaves the
        /// list empty and fails.
        /// </summary>
        protected void cvDiscussedWith_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // Cleared first so running validation again in the same request does not keep ids from
            // the earlier run.
            _colROI.Clear();
            if (cbROSNotFilledOut.Checked)
            {
                if (!_colROI.Contains(int.Parse(this.cbROSNotFilledOut.Attributes["Value"])))
                {
                    _colROI.Add(int.Parse(this.cbROSNotFilledOut.Attributes["Value"]));
                }
            }
            else
            {
                if (cbROHCR.Checked && !_colROI.Contains(int.Parse(this.cbROHCR.Attributes["Value"])))
                {
                    _colROI.Add(int.Parse(this.cbROHCR.Attributes["Value"]));
                }

                if (cbROSCAG.Checked && !_colROI.Contains(int.Parse(this.cbROSCAG.Attributes["Value"])))
                {
                    _colROI.Add(int.Parse(this.cbROSCAG.Attributes["Value"]));
                }

                if (cbROSOther.Checked && !_colROI.Contains(int.Parse(this.cbROSOther.Attributes["Value"])))
                {
                    _colROI.Add(int.Parse(this.cbROSOther.Attributes["Value"]));
                }

                if (cbROSParentOfMinor.Checked && !_colROI.Contains(int.Parse(this.cbROSParentOfMinor.Attributes["Value"])))
                {
                    _colROI.Add(int.Parse(this.cbROSParentOfMinor.Attributes["Value"]));
                }

                if (cbROSPatient.Checked && !_colROI.Contains(int.Parse(this.cbROSPatient.Attributes["Value"])))
                {
                    _colROI.Add(int.Parse(this.cbROSPatient.Attributes["Value"]));
                }

                if (cbROSSurrogate.Checked && !_colROI.Contains(int.Parse(this.cbROSSurrogate.Attributes["Value"])))
                {
                    _colROI.Add(int.Parse(this.cbROSSurrogate.Attributes["Value"]));
                }
            }

            if (_colROI.Count == 0)
            {
                args.IsValid = false;
            }
        }

        protected void cvSignerCert_ServerValidate(object source, ServerValidateEventArgs args)
        {
            if (ddlSigningPhysCert.SelectedIndex == -1 || int.Parse(ddlSigningPhysCert.SelectedValue) < 0)
            {
                args.IsValid = false;
            }
        }

        /// <summary>
        /// Checking 'no sender' disables and clears the sender controls and unchecks 'no signer
        /// info'. Unchecking it re-enables the sender controls and focuses the sender combo box.
        /// The expiry box rule is applied again in both cases.
        /// </summary>
        protected void chkNoSender_CheckedChanged(object sender, EventArgs e)
        {
            SetSenderControls(chkNoSender.Checked);

            SetLicenseExpireDateState();

            if (chkNoSender.Checked == true)
            {
                chkNoSignerInfo.Checked = false;
            }
            else
            {
                Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "focus",
                       String.Format("document.getElementById('{0}').focus();", this.rcbProposedSender.ClientID), true);
            }
        }

        /// <summary>
        /// Mirror of chkNoSender_CheckedChanged for the no-signer-info flag; together the two
        /// handlers leave at most one of the flags checked.
        /// </summary>
        protected void chkNoSignerInfo_CheckedChanged(object sender, EventArgs e)
        {
            SetSenderControls(chkNoSignerInfo.Checked);
            SetLicenseExpireDateState();

            if (chkNoSignerInfo.Checked == true)
            {
                chkNoSender.Checked = false;
            }
            else
            {
                Page.ClientScript.RegisterClientScriptBlock(Page.GetType(), "focus",
                       String.Format("document.getElementById('{0}').focus();", this.rcbProposedSender.ClientID), true);
            }
        }

        /// <summary>
        /// Disabling empties the sender name and all address and contact fields, and turns off
        /// rfvSendersName so the empty name does not fail validation. Enabling restores editing and
        /// the validator but not any text that was cleared.
        /// </summary>
        private void SetSenderControls(bool Disabled)
        {
            if (Disabled == false)
            {
                rcbProposedSender.Enabled = true;
                this.rfvSendersName.Enabled = true;
            }
            else
            {
                rcbProposedSender.Enabled = false;
                this.rcbProposedSender.Text = string.Empty;
                this.rfvSendersName.Enabled = false;
                this.txtAddress1.Text = string.Empty;
                this.txtAddress2.Text = string.Empty;
                this.txtCity.Text = string.Empty;
                this.txtStates.Text = string.Empty;
                this.txtZip.Text = string.Empty;
                this.txtFax.Text = string.Empty;
                this.txtPhone.Text = string.Empty;
                this.txtExt.Text = string.Empty;
            }
        }

        /// <summary>
        /// Feeds the sender combo box matching names on demand, up to 20 per request.
        /// e.NumberOfItems is how many items the box already holds, so each call returns the next
        /// slice of active senders whose Name starts with the typed text.
        /// </summary>
        protected void rcbProposedSender_ItemsRequested(object o, Telerik.Web.UI.RadComboBoxItemsRequestedEventArgs e)
        {
            try
            {
                ProposedSenderProvider objPSP = new ProposedSenderProvider();
                DataView dv = objPSP.GetProposedSenderTable().DefaultView;
                this.rcbProposedSender.Items.Clear();
                var strWordsFilter = e.Text;
                // Single quotes are doubled so the typed text stays inside the quoted string of
                // the RowFilter expression; the trailing '*' makes LIKE a prefix match.
                strWordsFilter = strWordsFilter.Replace("'", "''");
                try
                {
                    dv.RowFilter = string.Format("Active = 1 AND Name LIKE '{0}*'", strWordsFilter);
                    var numOfItems = dv.Count;
                    var itemOffset = e.NumberOfItems;
                    // Example: with 45 matches and 40 already loaded, endOffset becomes 45, items
                    // 40 to 44 are added, and the message reads 1-45 out of 45.
                    var endOffset = itemOffset + 20;
                    if (endOffset > numOfItems)
                    {
                        endOffset = numOfItems;
                    }
                    for (var i = itemOffset; i != endOffset; i++)
                    {
                        // Each item shows the sender name and carries the sender id as its value,
                        // which rcbProposedSender_SelectedIndexChanged looks up with Rows.Find.
                        Telerik.Web.UI.RadComboBoxItem itm = new Telerik.Web.UI.RadComboBoxItem(dv[i]["Name"].ToString(), dv[i]["ProposedSenderID"].ToString());
                        this.rcbProposedSender.Items.Add(itm);
                    }
                    if (numOfItems > 0)
                    {
                        e.Message = string.Format("Items <b>1</b>-<b>{0}</b> out of <b>{1}</b>", endOffset, numOfItems);
                    }
                    else
                    {
                        e.Message = "No matches";
                    }

                }
                catch
                {
                    // Any error while filtering or reading rows, such as a filter that cannot be
                    // parsed from the typed text, is reported as no matches rather than as an
                    // error.
                    e.Message = "No matches";
                }
            }
            catch (System.Threading.ThreadAbortException) { /*do nothing*/ }
            catch (Exception ex)
            {
                this.lblMessage.Visible = true;
                this.lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler objeh = new ErrorHandler();
                objeh.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Fills the sender address fields from the chosen row, found through the table's primary
        /// key by the item's int value. An id with no row clears the address fields, and an empty
        /// value also clears the combo box text. The combo box item list is emptied each time.
        /// </summary>
        protected void rcbProposedSender_SelectedIndexChanged(object o, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
        {
            try
            {
                ProposedSenderProvider objPSP = new ProposedSenderProvider();
                DataTable dt = objPSP.GetProposedSenderTable();
                this.rcbProposedSender.Items.Clear();

                if (e.Value != string.Empty)
                {
                    DataRow dr = dt.Rows.Find(int.Parse(e.Value)); // here e.Value is a string type that contains the selected item value

                    if (dr != null)
                    {
                        this.txtAddress1.Text = dr["Address1"] == null ? string.Empty : dr["Address1"].ToString();
                        this.txtAddress2.Text = dr["Address2"] == null ? string.Empty : dr["Address2"].ToString();
                        this.txtCity.Text = dr["City"] == null ? string.Empty : dr["City"].ToString();
                        this.txtStates.Text = dr["StateID"] == null ? string.Empty : dr["StateID"].ToString();
                        this.txtZip.Text = dr["Zip"] == null ? string.Empty : dr["Zip"].ToString();
                        this.txtFax.Text = dr["Fax"] == null ? string.Empty : dr["Fax"].ToString();
                        this.txtPhone.Text = dr["Phone"] == null ? string.Empty : dr["Phone"].ToString();
                        this.txtExt.Text = dr["Ext"] == null ? string.Empty : dr["Ext"].ToString();
                        this.chkNoSender.Focus();
                    }
                    else
                    {
                        this.txtAddress1.Text = string.Empty;
                        this.txtAddress2.Text = string.Empty;
                        this.txtCity.Text = string.Empty;
                        this.txtStates.Text = string.Empty;
                        this.txtZip.Text = string.Empty;
                        this.txtFax.Text = string.Empty;
                        this.txtPhone.Text = string.Empty;
                        this.txtExt.Text = string.Empty;
                    }
                }
                else
                {
                    this.rcbProposedSender.Text = string.Empty;
                    this.txtAddress1.Text = string.Empty;
                    this.txtAddress2.Text = string.Empty;
                    this.txtCity.Text = string.Empty;
                    this.txtStates.Text = string.Empty;
                    this.txtZip.Text = string.Empty;
                    this.txtFax.Text = string.Empty;
                    this.txtPhone.Text = string.Empty;
                    this.txtExt.Text = string.Empty;
                }
            }
            catch (System.Threading.ThreadAbortException) { /*do nothing*/ }
            catch (Exception ex)
            {
                this.lblMessage.Visible = true;
                this.lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler objeh = new ErrorHandler();
                objeh.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Same on-demand loading as the sender combo box, over active signing physicians filtered
        /// by a prefix match on Signing_Phys.
        /// </summary>
        protected void rcbSigningPhys_ItemsRequested(object o, Telerik.Web.UI.RadComboBoxItemsRequestedEventArgs e)
        {
            try
            {
                SigningPhysProvider objSPP = new SigningPhysProvider();
                DataView dv = objSPP.GetPhysSignerTable().DefaultView;
                this.rcbSigningPhys.Items.Clear();
                var strWordsFilter = e.Text;
                strWordsFilter = strWordsFilter.Replace("'", "''");
                try
                {
                    dv.RowFilter = string.Format("Active = 1 AND Signing_Phys LIKE '{0}*'", strWordsFilter);
                    var numOfItems = dv.Count;
                    var itemOffset = e.NumberOfItems;
                    var endOffset = itemOffset + 20;
                    if (endOffset > numOfItems)
                    {
                        endOffset = numOfItems;
                    }
                    for (var i = itemOffset; i != endOffset; i++)
                    {
                        Telerik.Web.UI.RadComboBoxItem itm = new Telerik.Web.UI.RadComboBoxItem(dv[i]["Signing_Phys"].ToString(), dv[i]["SigningPhysID"].ToString());
                        this.rcbSigningPhys.Items.Add(itm);
                    }
                    if (numOfItems > 0)
                    {
                        e.Message = string.Format("Items <b>1</b>-<b>{0}</b> out of <b>{1}</b>", endOffset, numOfItems);
                    }
                    else
                    {
                        e.Message = "No matches";
                    }

                }
                catch
                {
                    e.Message = "No matches";
                }
            }
            catch (System.Threading.ThreadAbortException) { /*do nothing*/ }
            catch (Exception ex)
            {
                this.lblMessage.Visible = true;
                this.lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler objeh = new ErrorHandler();
                objeh.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Copies the chosen physician's cert, verified flag, licences and expiry date into the
        /// form. The cert selection is reset first, so a cert with no matching list item leaves the
        /// placeholder showing. SetLicenseExpireDateState runs after the verified flag is set, so
        /// for an unverified physician the expiry just written is cleared again.
        /// </summary>
        protected void rcbSigningPhys_SelectedIndexChanged(object o, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
        {
            SigningPhysProvider objSPP = new SigningPhysProvider();
            DataTable dt = objSPP.GetPhysSignerTable();
            this.rcbSigningPhys.Items.Clear();

            if (e.Value != string.Empty)
            {
                DataRow dr = dt.Rows.Find(int.Parse(e.Value));
                if (dr != null)
                {
                    ddlSigningPhysCert.SelectedIndex = -1;
                    if (dr["Signing_Phys_CertID"] != null)
                    {
                        ListItem li = ddlSigningPhysCert.Items.FindByValue(dr["Signing_Phys_CertID"].ToString());
                        if (li != null)
                        {
                            li.Selected = true;
                        }
                    }
                    // bool.Parse requires the column text to read True or False in any letter
                    // case, otherwise it throws.
                    chkSignerVerified.Checked = bool.Parse(dr["Verified"].ToString());
                    txtSigningPhysLicenses.Text = dr["Signing_Phys_Licenses"] == null ? string.Empty : dr["Signing_Phys_Licenses"].ToString();
                    txtLicenseExpireDate.Text = dr["Signing_Phys_LicenseExpireDate"] == null ? "01/01/1900" : dr["Signing_Phys_LicenseExpireDate"].ToString();
                    SetLicenseExpireDateState();
                    ddlSigningPhysCert.Focus();
                }
            }
        }

        /// <summary>
        /// Used when the back page is missing: disables the HCP panel, clears the filler,
        /// PCP-is-signer and title selections, and turns off the two validators that would
        /// otherwise demand those choices.
        /// </summary>
        private void DisableBackPageMissingControls()
        {
            this.pnlHCP.Enabled = false;
            rblHCPFiller.SelectedIndex = -1;
            rblPCPIsSigner.SelectedIndex = -1;
            ddlHCPTitle.SelectedIndex = -1;
            cvFilledOutByHCP.Enabled = false;
            cvPCPIsSigner.Enabled = false;
        }

        /// <summary>
        /// Re-enables the panel and both validators only. Selections cleared earlier stay cleared,
        /// and the title list's own Enabled state is left unchanged.
        /// </summary>
        private void EnableBackPageMissingControls()
        {
            this.pnlHCP.Enabled = true;
            cvFilledOutByHCP.Enabled = true;
            cvPCPIsSigner.Enabled = true;
        }

        /// <summary>
        /// Toggles the back-page controls and moves focus: to Date Received when checked, and back
        /// to the checkbox when unchecked.
        /// </summary>
        protected void chkBackPageIsMissing_CheckedChanged(object sender, EventArgs e)
        {
            if (chkBackPageIsMissing.Checked)
            {
                this.DisableBackPageMissingControls();
                txtDateReceived.Focus();
            }
            else
            {
                EnableBackPageMissingControls();
                chkBackPageIsMissing.Focus();
            }
        }

        protected void chkSignerVerified_CheckedChanged(object sender, EventArgs e)
        {
            this.SetLicenseExpireDateState();
        }

        /// <summary>
        /// The single rule for the licence expiry box: it is editable only for a verified signer,
        /// and is otherwise disabled and emptied, so btnSubmit_Click saves no expiry date.
        /// </summary>
        private void SetLicenseExpireDateState()
        {
            if (chkSignerVerified.Checked)
            {
                txtLicenseExpireDate.Enabled = true;
            }
            else
            {
                txtLicenseExpireDate.Enabled = false;
                txtLicenseExpireDate.Text = "";
            }
        }
        #endregion
    }
}
