/*
 * Shows one POLST form of the participant held by the base page as a read-only view, with controls
 * to pick another form, start a new one, activate or archive it, and open the edit page. Page_Load
 * checks that a participant and an "rfid" parameter exist and sets the back and edit links. It
 * then confirms the requested form belongs to the participant before LoadParticipantFormData fills
 * labels, images and lookup-list tables. The form id survives postbacks in ViewState. The button
 * and dropdown handlers read that id and redirect rather than redraw, so the full display is built
 * only on a first request or a "refreshData" postback.
 */
using System;
using System.Web;
using System.Data;
using System.Linq;
using Polst.Model;
using Polst.BusinessLogic;
using Polst.BusinessLogic.Pages;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.Text;


namespace PolstWebApp.Apps.Forms
{
    public class PolstFormView2011 : WebPages.BasePage
    {

        /// <summary>
        /// Participant taken from the base page at the start of every Page_Load; all handlers and
        /// LoadParticipantFormData read the form list and id from it.
        /// </summary>
        protected Participant _objP;

        protected Telerik.Web.UI.RadWindowManager RadWindowManager1;
        protected Telerik.Web.UI.RadWindow rwArchive;
        protected Panel pnlForm;
        protected HtmlTableCell tclHead;
        protected HtmlTableRow trwAddEdit;
        protected HyperLink lnkEdit;
        protected LinkButton btnlNew2011;
        protected LinkButton btnlNew;
        protected HtmlGenericControl spBack;
        protected HyperLink lnkBack;
        protected Label lblMessageNewForm;
        protected Label lblNoForm;
        protected PolstWebApp.Apps.Controls.ParticipantDemographics ParticipantDemographics1;
        protected Label lblMessage;
        protected Button btnActivate;
        protected Button btnArchive;
        protected HtmlTableRow trwNoPolstForm;
        protected Label lblNoPlostForm;
        protected HtmlTableRow trwSelectedForm;
        protected DropDownList ddlPostForms;
        protected Label lblFormStatus;
        protected HtmlTableRow trwArchiveDetails;
        protected Label lblArchivedReason;
        protected Label lblArchiveNotes;
        protected Label lblArchivedDate;
        protected Label lblArchivedBy;
        protected HyperLink lnkScannedForm;
        protected HtmlGenericControl divCPR;
        protected HtmlGenericControl divMedIntervention;
        protected Label lblMedInterventionAO;
        protected HtmlGenericControl divAAN;
        protected Label lblAANutritionAO;
        protected System.Web.UI.WebControls.Image imgROSPatient;
        protected System.Web.UI.WebControls.Image imgROSHCR;
        protected System.Web.UI.WebControls.Image imgROSOther;
        protected HtmlTableCell tclOtherText;
        protected System.Web.UI.WebControls.Image imgROSParentOfMinor;
        protected System.Web.UI.WebControls.Image imgROSGaurdian;
        protected System.Web.UI.WebControls.Image imgROSNotFilledOut;
        protected System.Web.UI.WebControls.Image imgROSSurrogate;
        protected System.Web.UI.WebControls.Image imgFormIsSignedYes;
        protected System.Web.UI.WebControls.Image imgFormIsSignedNo;
        protected Label lblSignedRelationship;
        protected Label lblSigningPhys;
        protected Label lblSigningPhysCert;
        protected Label lblSigningPhysLicenses;
        protected Label lblDateSigned;
        protected System.Web.UI.WebControls.Image imgSignerVerified;
        protected Label lblLicenseExpireDate;
        protected Label lblAdditionInformation;
        protected System.Web.UI.WebControls.Image imgBackPageIsMissing;
        protected System.Web.UI.WebControls.Image imgHCPYes;
        protected System.Web.UI.WebControls.Image imgHCPNo;
        protected Label lblHCPFillerTitle;
        protected HtmlTableCell tclPCPIsFormSigner;
        protected Label lblDateRcvd;
        protected Label lblSenderName;
        protected Label lblAddress1;
        protected Label lblAddress2;
        protected Label lblCity;
        protected Label lblState;
        protected Label lblZip;
        protected Label lblPhone;
        protected Label lblExt;
        protected Label lblFax;
        protected System.Web.UI.WebControls.Image imgNoSenderRequired;
        protected System.Web.UI.WebControls.Image imgNoSignerInfo;
        protected Label lblEnteredBy;
        protected HtmlTableCell tclModifiedBy;
        protected HtmlTableRow trwUpdateMade;
        protected HtmlTableCell tclModifiedNote;
        protected Label lblModifiedBy;
                
        /// <summary>
        /// Registrant id from the "rid" query parameter, set only when that parameter is present on
        /// a non-postback load. It stays -1 otherwise, and that value is what goes into the edit
        /// link.
        /// </summary>
        private int _intRID = -1;

        #region Properties
        protected int CurrentPFID
        {
            // Throws if read before a value was stored. Page_Load stores it on the first load, and
            // ViewState carries it into later postbacks such as the activate click.
            get { return int.Parse(ViewState["pfid"].ToString()); }
            set { ViewState["pfid"] = value.ToString(); }
        }

        string ReturnPage
        {
            // Holds the referrer URL, or the search page when there is no referrer; it is kept in
            // ViewState like CurrentPFID.
            set { ViewState["returnPage"] = value; }
            get { return ViewState["returnPage"].ToString(); }
        }
        #endregion
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Response.Redirect without a second argument ends the response by raising
                // ThreadAbortException. The catch below swallows it, so no code after a redirect
                // runs and it is not reported as an error.
                _objP = base.objParticipant;

                // Both the participant and the requested form id are required, because everything
                // below reads them without further null checks.
                if (_objP == null || Request.Params["rfid"] == null)
                    //no participant in memory
                    Response.Redirect("~/apps/Registrants.aspx");

                // Other postbacks (dropdown change, button clicks) skip this block and rely on
                // view state for what is already rendered. A postback whose event argument is
                // "refreshData" rebuilds the whole display as on a first visit.
                if (!(IsPostBack) || Request.Form["__EVENTARGUMENT"] == "refreshData")
                {
                    //back link
                    if (Request.Params["rid"] != null)
                    {
                        // A non-numeric "rid" throws FormatException here, which the general catch
                        // turns into an on-page error message.
                        _intRID = int.Parse(Request.Params["rid"]);
                        // Both the "rid" and the "epid" entry paths point the back link at the
                        // last advanced search kept in session. Without either parameter the back
                        // span is hidden.
                        SearchItem objSI = SessionVars.LastAdvancedSearch;
                        this.lnkBack.NavigateUrl = objSI.NavigateBackURL;
                        this.lnkBack.Text = objSI.BackButtonText;

                        this.spBack.Visible = true;
                    }
                    else if (Request.Params["epid"] != null)
                    {
                        SearchItem objSI = SessionVars.LastAdvancedSearch;
                        this.lnkBack.NavigateUrl = objSI.NavigateBackURL;
                        this.lnkBack.Text = objSI.BackButtonText;

                        this.spBack.Visible = true;
                    }
                    else
                        this.spBack.Visible = false;


                    //get Parameters
                    CurrentPFID = int.Parse(Request.Params["rfid"]);

                    //no new form if participant is un-registered
                    if (_objP.ParticipantStatusId == Participant.ParticipantStatus.Un_registered)
                    {
                        this.btnlNew2011.Enabled = false;
                        this.btnlNew.Enabled = false;
                    }

                    
                    if (Request.UrlReferrer != null)
                        ReturnPage = Request.UrlReferrer.ToString();
                    else
                        ReturnPage = "~/apps/Search/SearchRegistrants";

                    //hide edit button from read only users
                    if (System.Web.HttpContext.Current.User.IsInRole("user"))
                        trwAddEdit.Visible = false;
                    else
                    {
                        trwAddEdit.Visible = true;
                        // Example: rfid 12, no "rid" parameter, participant 345 gives
                        // "PolstForm2011.aspx?edit=true&rfid=12&rid=-1&pid=345".
                        lnkEdit.NavigateUrl = "PolstForm2011.aspx?edit=true&rfid=" + CurrentPFID + "&rid=" + _intRID + "&pid=" + _objP.ParticipantID;
                    }


                    //Test if selected participant still exists
                    if (_objP.ParticipantID < 0)
                    {
                        lblNoForm.Visible = true;
                        lblNoForm.Text = "The requested Registrant no longer exists";
                        return;
                    }

                    //load participant data
                    LoadParticipantData();


                    // An id of zero or below means no form was requested. The else branch shows
                    // the "no form" row and hides the form actions.
                    if (CurrentPFID > 0)
                    {
                        bool ExistsPForm = false;
                        //verify requested polst form matches current participant
                        foreach (POLSTForm frm in _objP.POLSTForms)
                        {
                            if (frm.PolstFormId == CurrentPFID)
                                ExistsPForm = true;
                        }

                        if (!(ExistsPForm))
                        {
                            lblNoPlostForm.Text = "The requested POLST Form no longer exists";
                            trwNoPolstForm.Visible = true;
                            trwSelectedForm.Visible = false;

                            // With no valid form there is nothing to activate, archive or edit.
                            btnActivate.Visible = false;
                            btnArchive.Visible = false;
                            lnkEdit.Enabled = false;
                        }
                        else
                            LoadParticipantFormData(CurrentPFID);
                    }
                    else
                    {
                        trwNoPolstForm.Visible = true;
                        trwSelectedForm.Visible = false;

                        //hide archive and activate button when no form is provided
                        btnActivate.Visible = false;
                        btnArchive.Visible = false;
                        lnkEdit.Enabled = false;
                    }
                }

            }
            catch (System.Threading.ThreadAbortException)
            {
                //do nothing, expected error
            }
            catch (Exception ex)
            {
                // Every handler here reports failures the same way: it shows the exception message
                // on the page and sends the exception through ErrorHandler.SendErrorEmail.
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler Handler = new ErrorHandler();
                Handler.SendErrorEmail(ex);
            }
        }

        private void LoadParticipantData()
        {
            try
            {
                // The participant is passed by reference, so the demographics control is able to
                // replace the object _objP points to.
                ParticipantDemographics1.loadParticipant(ref _objP);
            }
            catch (System.Threading.ThreadAbortException)
            {
                //do nothing, expected error
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler Handler = new ErrorHandler();
                Handler.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Fills every display control for the form with the given id, which must appear exactly
        /// once in _objP.POLSTForms. Single throws if there are no matches or several, and the
        /// general catch shows that as an error message. Page_Load checks that the form exists
        /// before calling this method.
        /// </summary>
        private void LoadParticipantFormData(int PolstFormID)
        {
            try
            {
                // load specified polst form
                POLSTForm objPF = _objP.POLSTForms.Single(r => r.PolstFormId == PolstFormID);
                
                // Only users outside the "user" role get the form selector. It lists every form of
                // the participant and preselects the one being shown.
                if (!(User.IsInRole("user")))
                {
                    trwSelectedForm.Visible = true;
                    ddlPostForms.Items.Clear();
                    foreach (POLSTForm frm in _objP.POLSTForms)
                    {
                        // Item text combines the status name and the signing date, for example
                        // "Active (Signed: <short date>)". The value is the form id, which
                        // ddlPostForms_SelectedIndexChanged parses back.
                        ListItem li = new ListItem(frm.FormStatusName + " (Signed: " + frm.SigningPhysDate.ToShortDateString() + ")", frm.PolstFormId.ToString());
                    
                        if (frm.PolstFormId == PolstFormID)
                        {
                            // Clearing the list's current selection before marking this item keeps
                            // only one item selected, since a DropDownList rejects several
                            // selected items.
                            ddlPostForms.SelectedIndex = -1;
                            li.Selected = true;
                        }
                        ddlPostForms.Items.Add(li);
                    }
                }
                else//hide form selector for "user" role
                    trwSelectedForm.Visible = false;

                // Encoded so any markup typed into the free text is shown literally.
                lblAdditionInformation.Text = HttpUtility.HtmlEncode(objPF.AdditionalInformation);

                // Spaces are stripped from the culture's short date string.
                lblDateSigned.Text = objPF.SigningPhysDate.ToShortDateString().Replace(" ", "");
                // The licence expiry date is nullable. When it is null the label keeps its markup
                // default.
                if (objPF.SigningPhysLicenseExpireDate != null)                
                    lblLicenseExpireDate.Text = ((DateTime)objPF.SigningPhysLicenseExpireDate).ToShortDateString().Replace(" " , "");

                lblFormStatus.Text = objPF.FormStatusName;

                // Status decides which actions are offered. Archived shows the archive details and
                // disables activate, archive and edit. Active allows only archive. Pending allows
                // activate, archive and edit, and blocks new forms. Any other status matches no
                // case and leaves the buttons as they are.
                switch (objPF.FormStatus)
                {
                    case POLSTForm.Registry_Form_Status.Archived:
                        trwArchiveDetails.Visible = true;

                        lblArchivedBy.Text = objPF.ArchivedByName;
                        lblArchivedDate.Text = objPF.ArchivedDate.ToShortDateString();
                        lblArchivedReason.Text = objPF.ArchivedReason;
                        lblArchiveNotes.Text = objPF.ArchivedReasonNote;

                        btnActivate.Enabled = false;
                        btnArchive.Enabled = false;
                        lnkEdit.Enabled = false;

                        lblFormStatus.ForeColor = Color.DarkRed;

                        break;
                    case POLSTForm.Registry_Form_Status.Active:
                        trwArchiveDetails.Visible = false;
                        btnArchive.Enabled = true;
                        btnArchive.BackColor = Color.DarkRed;
                        btnArchive.ForeColor = Color.LightGray;
                        btnActivate.Enabled = false;
                        lnkEdit.Enabled = false;

                        lblFormStatus.ForeColor = Color.DarkGreen;
                        break;
                    case POLSTForm.Registry_Form_Status.Pending:
                        trwArchiveDetails.Visible = false;
                        btnlNew.Enabled = false;
                        btnlNew2011.Enabled = false;
                        btnArchive.Enabled = true;
                        btnArchive.BackColor = Color.DarkRed;
                        btnArchive.ForeColor = Color.LightGray;
                        btnActivate.Enabled = true;
                        btnActivate.BackColor = Color.DarkGreen;
                        btnActivate.ForeColor = Color.LightGray;

                        lnkEdit.Enabled = true;

                        lblFormStatus.ForeColor = Color.Teal;
                        break;
                }

                // Image markup used as radio-button marks inside the HTML tables built below.
                string strSelected = "<img src='../../images/rbSelected.gif' border=0 />", strEmpty = "<img src='../../images/rbEmpty.gif' border=0 />";
                StringBuilder objTable = new StringBuilder();

                //MedIntervention
                string strClass = string.Empty;
                string strId = string.Empty;
                PolstFormProvider provider = new PolstFormProvider();
                // Each lookup table is drawn the same way: one row per list entry, with the entry
                // whose id matches the form's choice marked selected. Example: entries 1, 2, 3 and
                // MedinterventionId 2 means only row 2 gets the selected image, the provider's
                // class and the id "tclMedIntervention"; the others get the empty image and empty
                // class and id attributes.
                DataTable dt = provider.GetMedInterventionList();

                objTable.Append("<Table>");

                foreach (DataRow dr in dt.Rows)
                {
                    int mediid = int.Parse(dr["medinterventionid"].ToString());

                    objTable.Append("<tr><td>" + (mediid == objPF.MedinterventionId ? strSelected : strEmpty) + "</td>");

                    strClass = (mediid == objPF.MedinterventionId ? provider.GetDefaultClass(mediid) : string.Empty);
                    strId = (mediid == objPF.MedinterventionId ? "tclMedIntervention" : string.Empty);

                    objTable.Append("<td style='padding-right: 5px' id='" + strId + "'><span class='" + strClass + "' >" + dr["medintervention"] + "</span></td></tr>");

                }
                objTable.Append("</table>");

                divMedIntervention.InnerHtml = objTable.ToString();

                lblMedInterventionAO.Text = objPF.MedInterventionAdditionOrders;

                //CPR 
                dt = provider.GetCPRList();

                objTable = new StringBuilder();
                // CPR choices are laid out side by side in a single table row, and the selected
                // one gets its class from GetCPRSelectedClass.
                objTable.Append("<Table><tr>");
                foreach (DataRow dr in dt.Rows)
                {
                    int cprid = int.Parse(dr["cprid"].ToString());
                    objTable.Append("<td>" + (cprid == objPF.CPRId ? strSelected : strEmpty) + "</td>");

                    strClass = (cprid == objPF.CPRId ? provider.GetCPRSelectedClass(cprid) : string.Empty);
                    strId = (cprid == objPF.CPRId ? "tclCPR" : string.Empty);

                    objTable.Append("<td style='padding-right: 5px' id='" + strId + "'><span class='" + strClass + "' >" + dr["cpr"] + "</span></td>");
                }
                objTable.Append("</tr></table>");

                divCPR.InnerHtml = objTable.ToString();

                //Antibiotics 
                dt = provider.GetAntibioticsList();

                objTable = new StringBuilder();
                objTable.Append("<Table>");
                foreach (DataRow dr in dt.Rows)
                {
                    int antibioticId = int.Parse(dr["antibioticid"].ToString());
                    objTable.Append("<tr><td>" + (antibioticId == objPF.AntibioticId ? strSelected : strEmpty) + "</td>");

                    objTable.Append("<td>" + dr["antibiotic"] + "</td></tr>");
                }
                objTable.Append("</table>");

                //AAN
                dt = provider.GetAANList();

                objTable = new StringBuilder();
                objTable.Append("<Table>");
                foreach (DataRow dr in dt.Rows)
                {
                    // Same pattern as the medical intervention table; the chosen entry gets the id
                    // "tclAANutrition" and its class from GetDefaultClass.
                    int aanId = int.Parse(dr["aanutritionid"].ToString());

                    objTable.Append("<tr><td>" + (aanId == objPF.AANId ? strSelected : strEmpty) + "</td>");

                    strClass = (aanId == objPF.AANId ? provider.GetDefaultClass(aanId) : string.Empty);
                    strId = (aanId == objPF.AANId ? "tclAANutrition" : string.Empty);

                    objTable.Append("<td style='padding-right: 5px' id='" + strId + "'><span class='" + strClass + "' >" + dr["aanutrition"] + "</span></td></tr>");
                }
                objTable.Append("</table>");

                divAAN.InnerHtml = objTable.ToString();

                lblAANutritionAO.Text = objPF.AANAdditionOrders;

                //Form is signed
                if (objPF.FormIsSigned)
                {
                    imgFormIsSignedYes.ImageUrl = "~/images/rbSelected.gif";
                    imgFormIsSignedNo.ImageUrl = "~/images/rbEmpty.gif";
                }
                else
                {
                    imgFormIsSignedNo.ImageUrl = "~/images/rbSelected.gif";
                    imgFormIsSignedYes.ImageUrl = "~/images/rbEmpty.gif";
                }

                //Relationship related to signer
                lblSignedRelationship.Text = objPF.SignerRelation;
                // Example: relation "Other" with description "Neighbor" is shown as "Other
                // (Neighbor)". An empty description adds nothing.
                if (objPF.SignerRelationDesc != string.Empty)
                    lblSignedRelationship.Text += " (" + objPF.SignerRelationDesc + ")";

                string cbChecked = "~/images/cbChecked.gif", emptyChecbox = "~/images/cbEmpty.gif";
                //back page is missing
                if (objPF.BackPageMissing)
                {
                    imgBackPageIsMissing.ImageUrl = cbChecked;

                    //clear and hide data
                    lblHCPFillerTitle.Text = string.Empty;
                    imgHCPYes.ImageUrl = "~/images/rbEmpty.gif";
                    imgHCPNo.ImageUrl = "~/images/rbEmpty.gif";
                }
                else
                {
                    imgBackPageIsMissing.ImageUrl = emptyChecbox;

                    //HCP  if true else is PCP
                    if (objPF.FilledOutByHCP != null && (bool)objPF.FilledOutByHCP)
                    {
                        imgHCPYes.ImageUrl = "~/images/rbSelected.gif";
                        imgHCPNo.ImageUrl = "~/images/rbEmpty.gif";
                    }
                    else
                    {
                        imgHCPNo.ImageUrl = "~/images/rbSelected.gif";
                        imgHCPYes.ImageUrl = "~/images/rbEmpty.gif";
                    }
                    lblHCPFillerTitle.Text = objPF.HCPFillerTitle;
                }
                
                #region Pcp is signer
              
                dt = provider.GetPCPIsSignerList();

                objTable = new StringBuilder();
                objTable.Append("<table><tr>");
                foreach (DataRow dr in dt.Rows)
                {
                    int pcpisSignerId = int.Parse(dr["pcpissignerid"].ToString());
                    // The row id is cast to the PCPIsSigner enum so it can be compared with the
                    // form's enum-typed value.
                    objTable.Append("<td>" + ((Polst.Model.POLSTForm.PCPIsSigner)pcpisSignerId == objPF.PCPIsSignerId ? strSelected : strEmpty) + "</td>");
                    objTable.Append("<td>" + dr["pcpissigner"] + "</td>");

                }
                objTable.Append("</tr></table>");

                tclPCPIsFormSigner.InnerHtml = objTable.ToString();

                #endregion

                //Scanned Form (if any)
                lnkScannedForm.Text = objPF.ScannedForm.FileName;
                // The link opens the document viewer for this form's scanned file id.
                lnkScannedForm.NavigateUrl = "~/apps/ViewDocument.aspx?item=" + objPF.ScannedForm.ScannedFormId;

                //Physician signed information
                lblSigningPhysCert.Text = objPF.SigningPhysCert;
                lblSigningPhys.Text = objPF.SigningPhysName;
                lblSigningPhysLicenses.Text = objPF.SigningPhysLicenses;

                // Only a verified signer sets the checkbox; otherwise the image keeps its markup
                // default.
                if (objPF.SigningPhysVerified)
                    imgSignerVerified.ImageUrl = cbChecked;


                //ReceiptOfInformation (consent) 
                imgROSGaurdian.ImageUrl = emptyChecbox;
                imgROSHCR.ImageUrl = emptyChecbox;
                imgROSNotFilledOut.ImageUrl = emptyChecbox;
                imgROSOther.ImageUrl = emptyChecbox;
                imgROSParentOfMinor.ImageUrl = emptyChecbox;
                imgROSPatient.ImageUrl = emptyChecbox;
                imgROSSurrogate.ImageUrl = emptyChecbox;

                foreach (int item in objPF.ROIIds)
                {
                    switch (item)
                    {
                        case (int)Polst.Model.POLSTForm.ReceiptOfInformation.Patient:
                            imgROSPatient.ImageUrl = cbChecked;
                            break;
                        case (int)Polst.Model.POLSTForm.ReceiptOfInformation.Health_Care_Representative:
                            imgROSHCR.ImageUrl = cbChecked;
                            break;
                        case (int)Polst.Model.POLSTForm.ReceiptOfInformation.Parent_of_minor:
                            imgROSParentOfMinor.ImageUrl = cbChecked;
                            break;
                        case (int)Polst.Model.POLSTForm.ReceiptOfInformation.Gaurdian:
                            imgROSGaurdian.ImageUrl = cbChecked;
                            break;
                        case (int)Polst.Model.POLSTForm.ReceiptOfInformation.Surrogate:
                            imgROSSurrogate.ImageUrl = cbChecked;
                            break;
                        case (int)Polst.Model.POLSTForm.ReceiptOfInformation.Other:
                            imgROSOther.ImageUrl = cbChecked;
                            tclOtherText.InnerText = " - " + objPF.ROOtherNote;
                            break;
                        default:
                            imgROSNotFilledOut.ImageUrl = cbChecked;
                            break;
                    }
                }

                #region Sender information
                //date Form was received
                if (objPF.DateReceived > DateTime.Parse("1/1/2000"))
                    lblDateRcvd.Text = objPF.DateReceived.ToShortDateString();
                else
                    lblDateRcvd.Text = string.Empty;

                //sender information

                if (objPF.NoSenderRequired || objPF.NoSignerInfo)
                {
                    if (objPF.NoSenderRequired)
                        imgNoSenderRequired.ImageUrl = cbChecked;
                    if (objPF.NoSignerInfo)
                        imgNoSignerInfo.ImageUrl = cbChecked;

                    lblSenderName.Text = string.Empty;
                    lblAddress1.Text = string.Empty;
                    lblAddress2.Text = string.Empty;
                    lblCity.Text = string.Empty;
                    lblState.Text = string.Empty;
                    lblZip.Text = string.Empty;
                    lblPhone.Text = string.Empty;
                    lblExt.Text = string.Empty;
                    lblFax.Text = string.Empty;
                }
                else
                {
                    imgNoSenderRequired.ImageUrl = emptyChecbox;
                    imgNoSignerInfo.ImageUrl = emptyChecbox;
                    lblSenderName.Text = objPF.Sender.Name;
                    lblAddress1.Text = objPF.Sender.Address1;
                    lblAddress2.Text = objPF.Sender.Address2;
                    lblCity.Text = objPF.Sender.City;
                    lblState.Text = objPF.Sender.StateID;
                    lblZip.Text = objPF.Sender.Zip;
                    lblPhone.Text = objPF.Sender.Phone;
                    lblExt.Text = objPF.Sender.Ext;
                    lblFax.Text = objPF.Sender.Fax;
                }
                #endregion

                
                #region Data entry information

                // Creator name and date are HTML-encoded before going into the label. The date
                // uses DateTime's default string format.
                lblEnteredBy.Text = HttpUtility.HtmlEncode(objPF.CreatedBy.FirstName + " " + objPF.CreatedBy.LastName + " on " + objPF.CreatedDate);
                if (objPF.ModifiedBy != null)
                {
                    // InnerText HTML-encodes the modifier name and note.
                    tclModifiedBy.InnerText = objPF.ModifiedBy.FirstName + " " + objPF.ModifiedBy.LastName + " on " + objPF.ModifiedDate;
                    tclModifiedNote.InnerText = objPF.ModifiedNote;
                }
                else
                {
                    // A form that was never modified shows "N/A", and the update-note row is
                    // hidden.
                    tclModifiedBy.InnerHtml = "N/A";
                    trwUpdateMade.Visible = false;
                }
                #endregion


            }
            catch (System.Threading.ThreadAbortException)
            {
                //do nothing, expected error
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler Handler = new ErrorHandler();
                Handler.SendErrorEmail(ex);
            }

        }

        protected void ddlPostForms_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The new id comes from the selected item's value, which is the form id set when
                // the list was filled. The base page's redirect then reloads this page for that
                // form.
                CurrentPFID = int.Parse(ddlPostForms.SelectedValue);
                base.RedirectToPolstFormView(_objP, CurrentPFID);
            }
            catch (System.Threading.ThreadAbortException)
            {
                //do nothing, expected error
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler Handler = new ErrorHandler();
                Handler.SendErrorEmail(ex);
            }
        }

        protected void btnlNew_Click(object sender, EventArgs e)
        {
            try
            {
                // A participant can have only one pending form at a time. When
                // ParticipantHasPendingForm reports one, the warning label is shown and the page
                // stays.
                if (ParticipantHasPendingForm())
                {
                    lblMessageNewForm.Visible = true;
                    return;
                }

                // PolstForm.aspx is the target of this button; btnlNew2011_Click below goes to
                // PolstForm2011.aspx instead. The true argument ends the response through
                // ThreadAbortException, which the catch absorbs.
                Response.Redirect("PolstForm.aspx?pid=" + _objP.ParticipantID, true);
            }
            catch (System.Threading.ThreadAbortException)
            {
                //do nothing, expected error
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler Handler = new ErrorHandler();
                Handler.SendErrorEmail(ex);
            }
        }

        protected void btnlNew2011_Click(object sender, EventArgs e)
        {
            try
            {
                // Same pending-form check as btnlNew_Click before the redirect.
                if (ParticipantHasPendingForm())
                {
                    lblMessageNewForm.Visible = true;
                    return;
                }

                Response.Redirect("PolstForm2011.aspx?pid=" + _objP.ParticipantID, true);
            }
            catch (System.Threading.ThreadAbortException)
            {
                //do nothing, expected error
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler Handler = new ErrorHandler();
                Handler.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Activates the form whose id is in CurrentPFID, which was stored in ViewState on an
        /// earlier load. It finds the form in the participant's list, sets the in-memory status to
        /// Active, and saves it through the provider with an update record. It then redirects back
        /// to this view.
        /// </summary>
        protected void btnActivate_Click(object sender, EventArgs e)
        {

            foreach (POLSTForm pf in _objP.POLSTForms)
            {
                if (pf.PolstFormId == CurrentPFID)
                {
                    pf.FormStatus = POLSTForm.Registry_Form_Status.Active;

                    // The update record logs the status change with the current session user, the
                    // server's local time and a fixed note.
                    PolstFormUpdateRecord update = new PolstFormUpdateRecord();
                    update.PFormID = pf.PolstFormId;
                    update.RFormStatusChangedTo = POLSTForm.Registry_Form_Status.Active;
                    update.UpdatedBy = SessionVars.CurrentUser.UserID;
                    update.UpdatedByName = SessionVars.CurrentUser.Username;
                    update.UpdateDate = DateTime.Now;
                    update.UpdateNotes = "Activated Polst Form";


                    PolstFormProvider PolstProvider = new PolstFormProvider();
                    POLSTForm formUpdate = pf;
                    // The form is passed by reference, so the provider can replace formUpdate; pf
                    // itself is not reassigned.
                    PolstProvider.UpdatePolstForm(ref formUpdate, update);

                    // Example: form 12, participant 345 and "rid" 7 give
                    // "~/apps/Forms/PolstFormView2011.aspx?rfid=12&pid=345&rid=7". The reload
                    // rebuilds the page with the new status.
                    string sendTo = "~/apps/Forms/PolstFormView2011.aspx?rfid=" + pf.PolstFormId + "&pid=" + _objP.ParticipantID;

                    if (Request.Params["rid"] != null)
                        sendTo = sendTo + "&rid=" + Request.Params["rid"];


                    // The redirect ends the request, so the loop never continues past the matching
                    // form. If no form matches, the click does nothing.
                    Response.Redirect(sendTo, true);
                }
            }
        }
    }
}
