/*
 * Lets a user edit an existing participant's registration and save it, starting from the
 * participant object held by the base page. On the first request, LoadFormData binds the state,
 * county, facility and hospice lists and pre-fills the address from the default facility.
 * LoadParticipant then runs and overwrites the fields with the participant's saved values, locking
 * name and birth date. Postbacks handle three things: facility changes copy that facility's
 * address, zip changes tag counties with their share of the zip, and the mailing checkbox toggles
 * the mailing block. Either submit button writes every field back through UpdateParticipant and
 * then redirects.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Polst.BusinessLogic;
using Polst.BusinessLogic.Pages;
using Polst.Model;

namespace PolstWebApp.Apps.Forms
{
    /// <summary>
    /// Every handler reads and writes the participant through _objP, so Page_Load must assign it
    /// before anything else uses it.
    /// </summary>
    public class Registrant : WebPages.BasePage
    {
        /// <summary>
        /// Reassigned from the base page's objParticipant on every request; Page_Load runs before
        /// control event handlers, so the click and change handlers always see it set.
        /// </summary>
        Participant _objP = null;

        protected bool _blnHasAlternateMailingAddress = false;

        protected UpdatePanel upd1;
        protected Panel pnlForm;
        protected HtmlTableCell tclHead;
        protected Label lblRegistryID;
        protected TextBox txtLastName;
        protected RequiredFieldValidator rfvalLastName;
        protected TextBox txtFirstName;
        protected RequiredFieldValidator rfvFirstName;
        protected TextBox txtMiddleName;
        protected TextBox txtAlias;
        protected UpdatePanel updFacility;
        protected DropDownList ddlFacility;
        protected TextBox txtInCareOf;
        protected TextBox txtAddress;
        protected TextBox txtApartmentNumber;
        protected TextBox txtCity;
        protected DropDownList ddlState;
        protected UpdatePanel UpdatePanel1;
        protected TextBox txtZip;
        protected RegularExpressionValidator RegExVal;
        protected DropDownList ddlCounty;
        protected UpdatePanel updMA;
        protected CheckBox chkMailingAddress;
        protected Panel pnlMailingAddress;
        protected TextBox txtMailingInCareOf;
        protected TextBox txtMailingAddress;
        protected RequiredFieldValidator rfvMA;
        protected TextBox txtMailingApartmentNumber;
        protected TextBox txtMailingCity;
        protected RequiredFieldValidator rfvMACity;
        protected DropDownList ddlMailingState;
        protected RequiredFieldValidator rfvMAState;
        protected TextBox txtMailingZip;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected RequiredFieldValidator rfvMAZip;
        protected Telerik.Web.UI.RadMaskedTextBox txtDOB;
        protected RangeValidator rvDOB;
        protected Label lblAge;
        protected TextBox txtSSN;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected TextBox txtEmail;
        protected RegularExpressionValidator RegularExpressionValidator3;
        protected RadioButtonList rblGender;
        protected DropDownList ddlHospice;
        protected TextBox txtNote;
        protected txtBoxLengthValidator.TextBoxLengthValidator tlvNote;
        protected Button btnSaveNewReg;
        protected Button btnSubmit2011;
        protected Button btnSubmit;
        protected ValidationSummary ValidationSummary1;
        protected Label lblMessage;
        protected HtmlInputHidden txtMode;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Done outside the IsPostBack check so that postback handlers such as the submit
                // buttons also have the participant.
                _objP = objParticipant;

                if (!IsPostBack)
                {
                    // Caps the birth-date range validator at today, so a future date fails
                    // validation.
                    rvDOB.MaximumValue = System.DateTime.Today.ToShortDateString();                    
                    
                    // Order matters: the lists must be bound before LoadParticipant can select the
                    // participant's values in them. LoadParticipant's address values then replace
                    // the facility address that LoadFormData pre-filled.
                    LoadFormData();
                    LoadParticipant();

                    Page.Form.DefaultFocus = ddlFacility.UniqueID;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                //Do Nothing
            }
            catch (Exception ex)
            {
                // Any failure is shown on the page and e-mailed rather than rethrown, so the page
                // still renders.
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler objEr = new ErrorHandler();
                objEr.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Copies the participant into the form and disables the name and birth-date fields, so
        /// those can be viewed but not edited here.
        /// </summary>
        private void LoadParticipant()
        {
            try
            {
                lblRegistryID.Text = _objP.RegistryId;

                txtLastName.Text = _objP.LastName;
                txtFirstName.Text = _objP.FirstName;
                txtMiddleName.Text = _objP.MiddleName;
                txtAlias.Text = _objP.AliasName;
                txtSSN.Text = _objP.SSN;
                txtEmail.Text = _objP.Email;

                // Rebuilds the masked date as month/day/year from the three stored parts;
                // UpdateParticipant splits the same form back apart on '/'.
                txtDOB.TextWithLiterals = string.Format("{0}/{1}/{2}", _objP.BirthMonth, _objP.BirthDay, _objP.BirthYear);

                txtLastName.Enabled = false;
                txtFirstName.Enabled = false;
                txtMiddleName.Enabled = false;
                txtDOB.Enabled = false;

                txtSSN.Enabled = true;
                txtEmail.Enabled = true;
                // Clearing the selection first is needed because a DropDownList allows only one
                // selected item; otherwise setting Selected on a second item would conflict with
                // the existing one.
                ddlState.SelectedIndex = -1;
                ListItem stateItem = ddlState.Items.FindByValue(_objP.StateId);
                if (stateItem != null) { stateItem.Selected = true; }

                if (!string.IsNullOrEmpty(_objP.GenderId) )
                {
                    rblGender.SelectedIndex = -1;
                    rblGender.Items.FindByValue(_objP.GenderId).Selected = true;
                }

                if (_objP.FacilityId.HasValue)
                {
                    this.ddlFacility.ClearSelection();
                    this.ddlFacility.Items.FindByValue(_objP.FacilityId.ToString()).Selected = true;
                }

                txtAddress.Text = _objP.Address;
                txtInCareOf.Text = _objP.InCareOf;
                txtApartmentNumber.Text = _objP.ApartmentNumber;
                txtCity.Text = _objP.City;
                // A stored zip of "0" is treated as no zip and shown blank.
                if (_objP.Zip != "0")
                {
                    txtZip.Text = _objP.Zip;
                }
                else
                {
                    txtZip.Text = string.Empty;
                }

                if (!string.IsNullOrEmpty(_objP.StateId))
                {
                    ddlState.SelectedIndex = -1;
                    var item = ddlState.Items.FindByValue(_objP.StateId);
                    if (item != null) { item.Selected = true; }
                }


                if (_objP.CountyId.HasValue)
                {
                    ddlCounty.SelectedIndex = -1;
                    var item = ddlCounty.Items.FindByValue(_objP.CountyId.Value.ToString());
                    if (item != null) { item.Selected = true; }
                }


                // A non-null mailing address means one was saved, so the checkbox is ticked and
                // its validators switched on; otherwise the block and its required validators are
                // disabled so empty mailing fields cannot block submission.
                if (_objP.MailingAddress != null)
                {
                    chkMailingAddress.Checked = true;
                    EnableDisableMailingAddress(true);

                    txtMailingInCareOf.Text = _objP.MailingAddress.InCareOf;
                    txtMailingAddress.Text = _objP.MailingAddress.Address;
                    txtMailingApartmentNumber.Text = _objP.MailingAddress.AptNumber;
                    txtMailingCity.Text = _objP.MailingAddress.City;
                    txtMailingZip.Text = _objP.MailingAddress.Zip;

                    if (_objP.MailingAddress.StateId != string.Empty)
                    {
                        ddlMailingState.SelectedIndex = -1;
                        ddlMailingState.Items.FindByValue(_objP.MailingAddress.StateId).Selected = true;
                    }
                }
                else
                {
                    chkMailingAddress.Checked = false;
                    EnableDisableMailingAddress(false);
                }

                txtNote.Text = _objP.Note;

                // Looks up the hospice before clearing the selection. With no hospice id it
                // searches for an empty value, and when nothing matches it falls back to the "No
                // Hospice Reported" item (-1) that LoadFormData appended.
                var item2 = ddlHospice.Items.FindByValue(_objP.HospiceId.HasValue ? _objP.HospiceId.Value.ToString() : string.Empty);
                ddlHospice.SelectedIndex = -1;
                if (item2 != null) { item2.Selected = true; }
                else { ddlHospice.Items.FindByValue("-1").Selected = true; }

                // Pressing Enter in the form submits through btnSubmit.
                this.Form.DefaultButton = btnSubmit.UniqueID;

                // Parses the same month/day/year string to compute the age shown next to the birth
                // date.
                DateTime dt = DateTime.Parse(string.Format("{0}/{1}/{2}", _objP.BirthMonth, _objP.BirthDay, _objP.BirthYear));

                ParticipantProvider participantProvider = new ParticipantProvider();
                lblAge.Text = participantProvider.ExactAge(dt).ToString();
            }
            catch (System.Threading.ThreadAbortException)
            {
                //Do Nothing
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler objEr = new ErrorHandler();
                objEr.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// The panel and its four required-field validators are always switched together, so the
        /// mailing fields are required exactly when they are editable.
        /// </summary>
        private void EnableDisableMailingAddress(bool Enabled)
        {
            pnlMailingAddress.Enabled = Enabled;

            rfvMA.Enabled = Enabled;
            rfvMACity.Enabled = Enabled;
            rfvMAState.Enabled = Enabled;
            rfvMAZip.Enabled = Enabled;
        }

        /// <summary>
        /// Binds all lookup lists in one Page.DataBind call and only afterwards adds the extra
        /// "none" entries. The entries must come after the bind, because a DropDownList data bind
        /// replaces its existing items unless it is told to append them.
        /// </summary>
        private void LoadFormData()
        {
            try
            {
                ListItem item = null;

                StateProvider stProv = new StateProvider();
                var states = stProv.GetStates();
                this.ddlState.DataSource = states;
                this.ddlState.DataTextField = "Name";
                this.ddlState.DataValueField = "Id";

                // The same state list feeds both the physical and the mailing state dropdowns.
                this.ddlMailingState.DataSource = states;
                this.ddlMailingState.DataTextField = "Name";
                this.ddlMailingState.DataValueField = "Id";

                CountyProvider ctyProv = new CountyProvider();
                this.ddlCounty.DataSource = ctyProv.GetCounties();
                this.ddlCounty.DataTextField = "Name";
                this.ddlCounty.DataValueField = "Id";

                var facility = new FacilityProvider();
                var facilityList = facility.GetFacilities();

                // Only active facilities are offered, plus the participant's current one even if
                // it is inactive, so a saved inactive facility can still be shown and kept. A
                // participant with no facility adds nothing here, because null never equals an id.
                var activeFacilityList = facilityList.Where(c => c.Active || c.FacilityID == _objP.FacilityId).ToList();

                this.ddlFacility.DataSource = activeFacilityList;
                this.ddlFacility.DataTextField = "Name";
                this.ddlFacility.DataValueField = "FacilityID";


                var hospice = new HospiceProvider();
                var hospiceList = hospice.GetHospices();

                // Same rule as facilities: active hospices plus the participant's own, whatever
                // its status.
                var activeHospiceList = hospiceList.Where(c => c.Active || c.Id == _objP.HospiceId).ToList();

                this.ddlHospice.DataSource = activeHospiceList;
                this.ddlHospice.DataTextField = "Name";
                this.ddlHospice.DataValueField = "Id";

                this.Page.DataBind();

                item = new ListItem("No Facility Reported", "-1");
                ddlFacility.Items.Add(item);

                // SingleOrDefault throws if more than one listed facility is marked default; that
                // exception lands in the catch below and skips the remaining list setup.
                var facilityItem = activeFacilityList.SingleOrDefault(r => r.IsDefault);

                ddlFacility.ClearSelection();

                if (facilityItem != null)
                {
                    ddlFacility.Items.FindByValue(facilityItem.FacilityID.ToString()).Selected = true;
                }
                else
                {
                    // With no default facility, the "No Facility Reported" entry (-1) is
                    // preselected.
                    ddlFacility.Items.FindByValue("-1").Selected = true;
                }

                item = new ListItem(string.Empty, "-1");
                // The blank county entry goes first and uses -1, which UpdateParticipant treats as
                // "no county" because it is not greater than zero.
                ddlCounty.Items.Insert(0, item);

                //Add item to not select a hospice
                item = new ListItem("No Hospice Reported", "-1");
                ddlHospice.Items.Add(item);

                // A selection always exists at this point, so the address fields are pre-filled
                // from the chosen facility. When "No Facility Reported" is selected, -1 is what
                // gets passed.
                if (ddlFacility.SelectedIndex != -1)
                {
                    LoadFacilityAddress(int.Parse(ddlFacility.SelectedValue));
                }

                item = new ListItem("", "");
                // The blank mailing-state entry has value "", which LoadParticipant's check
                // against string.Empty also treats as no state.
                ddlMailingState.Items.Insert(0, item);
            }
            catch (System.Threading.ThreadAbortException)
            {
                //Do Nothing
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler objEr = new ErrorHandler();
                objEr.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Saves and redirects like btnSubmit_Click, but goes to the 2011 form page and carries any
        /// incoming epid query value along.
        /// </summary>
        protected void btnSubmit2011_Click(object sender, EventArgs e)
        {
            // Nothing is saved unless every enabled validator passes; the mailing validators count
            // only when the checkbox enabled them.
            if (Page.IsValid)
            {
                try
                {
                    UpdateParticipant();

                    Button btnSender = (Button)sender;

                    // The clicked button's CommandArgument picks the destination: "polstData"
                    // continues to the form page for this participant, and any other value returns
                    // to NewRegistrant.aspx.
                    if (btnSender.CommandArgument == "polstData")
                    {
                        string url = string.Format("POLSTForm2011.aspx?pid={0}", _objP.ParticipantID.ToString());
                        if (Request.Params["epid"] != null)
                        {
                            url += string.Format("&epid={0}", Request.Params["epid"]);
                        }
                        // Redirect with endResponse true stops the request by throwing
                        // ThreadAbortException, which the first catch swallows so a successful
                        // redirect is not reported as an error.
                        Response.Redirect(url, true);
                    }
                    else
                    {
                        Response.Redirect("NewRegistrant.aspx", true);
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    //Do Nothing
                }
                catch (Exception ex)
                {
                    lblMessage.Visible = true;
                    lblMessage.Text = "Error: " + ex.Message;

                    ErrorHandler objEr = new ErrorHandler();
                    objEr.SendErrorEmail(ex);
                }
            }
        }

        /// <summary>
        /// Same save-then-redirect flow as btnSubmit2011_Click, targeting POLSTForm.aspx with only
        /// the participant id.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                try
                {
                    UpdateParticipant();

                    Button btnSender = (Button)sender;

                    if (btnSender.CommandArgument == "polstData")
                    {
                        Response.Redirect(@"POLSTForm.aspx?pid=" + _objP.ParticipantID, true);
                    }
                    else
                    {
                        Response.Redirect("NewRegistrant.aspx", true);
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                    //Do Nothing
                }
                catch (Exception ex)
                {
                    lblMessage.Visible = true;
                    lblMessage.Text = "Error: " + ex.Message;

                    ErrorHandler objEr = new ErrorHandler();
                    objEr.SendErrorEmail(ex);
                }
            }
        }

        /// <summary>
        /// Copies every form field into the participant and saves it. Empty choices become null ids
        /// and empty names rather than being left unchanged, so clearing a field in the form clears
        /// it in the record.
        /// </summary>
        private void UpdateParticipant()
        {
            ParticipantProvider participantProvider = new ParticipantProvider();

            _objP.FirstName = txtFirstName.Text.Trim();
            _objP.LastName = txtLastName.Text.Trim();
            // Whitespace-only middle name or alias is stored as empty.
            _objP.MiddleName = string.IsNullOrWhiteSpace(txtMiddleName.Text) ? string.Empty : txtMiddleName.Text.Trim();
            _objP.AliasName = string.IsNullOrWhiteSpace(txtAlias.Text) ? string.Empty : txtAlias.Text.Trim();
            _objP.SSN = txtSSN.Text.Trim();
            _objP.Email = txtEmail.Text.Trim();

            _objP.InCareOf = txtInCareOf.Text.Trim();
            _objP.Address = txtAddress.Text.Trim();
            _objP.ApartmentNumber = txtApartmentNumber.Text.Trim();

            if ((rblGender.SelectedIndex != -1) && (rblGender.SelectedValue != string.Empty))
            { _objP.GenderId = rblGender.SelectedValue; }

            // Expects the masked text as month/day/year. For example, "3/7/1950" gives BirthMonth
            // 3, BirthDay 7 and BirthYear 1950.
            string[] DOB = txtDOB.TextWithLiterals.Split('/');
            _objP.BirthMonth = Convert.ToInt32(DOB.GetValue(0));
            _objP.BirthDay = Convert.ToInt32(DOB.GetValue(1));
            _objP.BirthYear = Convert.ToInt32(DOB.GetValue(2));


            // Saving from this page always sets the status to Active and reloads the matching
            // status name.
            _objP.ParticipantStatusId = Participant.ParticipantStatus.Active;
            _objP.ParticipantStatusName = participantProvider.GetParticipantStatusName((int)_objP.ParticipantStatusId);

            var facilityID = int.Parse(ddlFacility.SelectedValue);

            // Only a positive id counts as a facility; the "No Facility Reported" value -1 clears
            // both the id and the name.
            if (facilityID > 0)
            {
                _objP.FacilityId = facilityID;
                _objP.FacilityName = ddlFacility.SelectedItem.Text;
            }
            else
            {
                _objP.FacilityId = null;
                _objP.FacilityName = string.Empty;
            }


            _objP.City = txtCity.Text.Trim();

            var countyid = int.Parse(ddlCounty.SelectedValue);

            if (countyid > 0)
            {
                var tempCountyText = ddlCounty.SelectedItem.Text;

                _objP.CountyId = countyid;
                // Strips the suffix that LoadZipPercentages appends. For example, "Lane (72% of
                // zip)" is stored as "Lane".
                if (tempCountyText.IndexOf("(") != -1)
                {
                    tempCountyText = tempCountyText.Substring(0, tempCountyText.IndexOf("("));
                }

                _objP.County = tempCountyText.Trim();
            }
            else
            {
                _objP.County = string.Empty;
                _objP.CountyId = null;
            }


            // A value of "-1" stands for no state and is stored as empty; any other selected
            // value, including "", is stored as given.
            if (ddlState.SelectedValue != "-1")
            {
                _objP.StateId = ddlState.SelectedValue;
            }
            else { _objP.StateId = string.Empty; }

            if (! string.IsNullOrEmpty(txtZip.Text))
            {
                _objP.Zip = txtZip.Text.Trim();
            }
            else
            {
                _objP.Zip = string.Empty;
            }

            // This second gender block is the one that decides the result: it sets both id and
            // text, or clears both when nothing is chosen.
            if ((rblGender.SelectedIndex != -1) && (rblGender.SelectedValue != string.Empty))
            {
                _objP.GenderId = rblGender.SelectedItem.Value;
                _objP.Gender = rblGender.SelectedItem.Text;
            }
            else
            {
                _objP.GenderId = string.Empty;
                _objP.Gender = string.Empty;
            }


            // The created and modified stamps both get the current user and time on every save
            // from this page.
            _objP.CreatedBy = SessionVars.CurrentUser;
            _objP.CreatedDate = DateTime.Now;
            _objP.ModifiedDate = _objP.CreatedDate;
            _objP.ModifiedBy = _objP.CreatedBy;

            var hospiceid = int.Parse(ddlHospice.SelectedValue);

            // The "No Hospice Reported" entry (-1) clears the hospice; any other value is stored
            // with its display text.
            if (hospiceid != -1)
            {
                _objP.HospiceId = int.Parse(ddlHospice.SelectedValue);
                _objP.Hospice = ddlHospice.SelectedItem.Text;
            }
            else {
                _objP.HospiceId = null;
                _objP.Hospice = string.Empty;
            }

            _objP.Note = txtNote.Text.Trim();

            // The mailing address is rebuilt from the fields only when the box is ticked;
            // unticked, it is set to null.
            if (chkMailingAddress.Checked)
            {
                MailingAddress _objMailingAddress = new MailingAddress
                {
                    InCareOf = txtMailingInCareOf.Text.Trim(),
                    Address = txtMailingAddress.Text.Trim(),
                    AptNumber = txtMailingApartmentNumber.Text.Trim(),
                    City = txtMailingCity.Text.Trim(),
                    State = ddlMailingState.SelectedItem.Text,
                    StateId = ddlMailingState.SelectedValue,
                    Zip = txtMailingZip.Text.Trim()
                };
                _objP.MailingAddress = _objMailingAddress;
            }
            else
            {
                _objP.MailingAddress = null;
            }
            participantProvider.UpdateParticipant(_objP, null);
        }

        /// <summary>
        /// Annotates counties with the share of the entered zip they cover and selects one. It
        /// first strips any earlier "(...)" suffix, so repeated zip changes do not stack labels.
        /// For example, rows for counties A at 60 and B at 40 give "A (60% of zip)" and "B (40% of
        /// zip)", and B stays selected because the last matching row wins.
        /// </summary>
        private void LoadZipPercentages()
        {
            try
            {
                // Only a five-character zip is looked up; any other length just clears the county
                // selection.
                if (txtZip.Text.Length == 5)
                {
                    ParticipantProvider participantProvider = new ParticipantProvider();
                    DataView dvw = participantProvider.GetZipCodeCountyList().DefaultView;
                    // Single quotes are doubled because the zip is embedded in a DataView filter
                    // expression quoted with '.
                    dvw.RowFilter = "zip = '" + txtZip.Text.Replace("'", "''") + "'";
                    int zipcount = 0;
                    foreach (ListItem item in ddlCounty.Items)
                    {
                        if (item.Text.IndexOf("(") != -1)
                        {
                            item.Text = item.Text.Substring(0, item.Text.IndexOf("(")).TrimEnd();
                        }
                    }
                    foreach (DataRowView dr in dvw)
                    {
                        if (dr["countyid"] != null)
                        {
                            ListItem item = ddlCounty.Items.FindByValue(dr["countyid"].ToString());
                            if (item != null)
                            {
                                item.Text = string.Format("{0} ({1}% of zip)", item.Text, dr["percent"].ToString());
                                ddlCounty.SelectedIndex = -1;
                                item.Selected = true;
                            }
                        }
                        zipcount++;
                    }
                }
                else
                {
                    ddlCounty.SelectedIndex = -1;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                //Do Nothing
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler objEr = new ErrorHandler();
                objEr.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// After recomputing the county hints, focus moves to the county list so the user can
        /// confirm or change the chosen county.
        /// </summary>
        protected void txtZip_TextChanged(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    LoadZipPercentages();
                }
                catch (System.Threading.ThreadAbortException)
                {
                    //Do Nothing
                }
                catch (Exception ex)
                {
                    lblMessage.Visible = true;
                    lblMessage.Text = "Error: " + ex.Message;

                    ErrorHandler objEr = new ErrorHandler();
                    objEr.SendErrorEmail(ex);
                }
                ddlCounty.Focus();
            }
            catch (System.Threading.ThreadAbortException)
            {
                //Do Nothing
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler objEr = new ErrorHandler();
                objEr.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Replaces the physical address with the newly chosen facility's address.
        /// </summary>
        protected void ddlFacility_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IsPostBack)
            {
                LoadFacilityAddress(int.Parse(ddlFacility.SelectedValue));
            }
        }

        /// <summary>
        /// Overwrites address, apartment, city, state, zip and county from the facility; in-care-of
        /// is left as typed. It has no catch of its own, so exceptions reach the caller's handler,
        /// where one exists.
        /// </summary>
        private void LoadFacilityAddress(int FacilityID)
        {
            FacilityProvider fProv = new FacilityProvider();
            Facility fac = fProv.GetFacility(FacilityID);

            txtAddress.Text = fac.Address;
            txtApartmentNumber.Text = fac.AptNumber;
            txtCity.Text = fac.City;

            this.ddlState.SelectedIndex = -1;

            if (fac.StateID != null)
            {
                var item = this.ddlState.Items.FindByValue(fac.StateID);
                if (item != null)
                {
                    item.Selected = true;
                }
            }

            txtZip.Text = fac.Zip;

            // The facility's county is selected first, but LoadZipPercentages runs afterwards and
            // may select another county from the zip table. If the zip is not five characters, it
            // clears the county selection instead.
            ddlCounty.SelectedIndex = -1;
            if (fac.CountyID != null)
            {
                var item = this.ddlCounty.Items.FindByValue(fac.CountyID.Value.ToString());
                this.ddlCounty.SelectedIndex = -1;
                if (item != null)
                {
                    item.Selected = true;
                }
            }

            LoadZipPercentages();
        }

        /// <summary>
        /// Unticking clears every mailing field and disables the validators, so stale mailing
        /// values are not saved; ticking only re-enables the block.
        /// </summary>
        protected void chkMailingAddress_CheckedChanged(object sender, EventArgs e)
        {
            if (!chkMailingAddress.Checked)
            {
                EnableDisableMailingAddress(false);

                txtMailingInCareOf.Text = string.Empty;
                txtMailingAddress.Text = string.Empty;
                txtMailingApartmentNumber.Text = string.Empty;
                txtMailingCity.Text = string.Empty;
                txtMailingZip.Text = string.Empty;
                ddlMailingState.SelectedIndex = -1;
            }
            else
            {
                EnableDisableMailingAddress(true);
            }
        }
    }
}
