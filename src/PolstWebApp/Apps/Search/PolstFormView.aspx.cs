/*
 * Shows a participant's POLST form read-only, chosen by the pid and optional rfid query
 * parameters. It also renders the CPR and medical-intervention sections as HTML built from lookup
 * tables. When a cfid is given and there is no search parameter, the view counts as an active
 * call: each view is logged through CallFormProvider, and the found/not-found buttons stay
 * visible. Those buttons stamp the end of the call search and then redirect to a call form.
 * CurrentPFID and ReturnPage persist in view state across postbacks, while CallFormID is read
 * again from the query string on each request.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Polst.Model;
using Polst.BusinessLogic;
using System.Text;
using Telerik.Web.UI;
using Polst.BusinessLogic.Pages;
using PolstWebApp.Apps.WebPages;

namespace PolstWebApp.Apps.Search
{
    public partial class PolstFormView : BasePage
    {
        /// <summary>
        /// Kept in view state so the button handlers can still read it on postback. Reading it
        /// before Page_Load has set it throws, because the view state entry is null.
        /// </summary>
        private int CurrentPFID
        {
            get { return Int32.Parse(ViewState["pfid"].ToString()); }
            set { ViewState["pfid"] = value; }
        }

        /// <summary>
        /// Returns -1 when cfid is absent, which Page_Load treats as no active call. A non-numeric
        /// cfid throws FormatException.
        /// </summary>
        private int CallFormID
        {
            get
            {
                int iCallFormID = -1;
                if (Request.Params["cfid"] != null)
                {
                    iCallFormID = Int32.Parse(Request.Params["cfid"]);
                }
                return iCallFormID;
            }
        }

        private string ReturnPage
        {
            get { return ViewState["returnPage"].ToString(); }
            set { ViewState["returnPage"] =value; }
        }

        /// <summary>
        /// These fields live only for one request and are set only on the first-load path. On
        /// postbacks _objPF is null and _blnActiveCall is false.
        /// </summary>
        private Participant _objP;
        private POLSTForm _objPF;
        private bool _blnActiveCall;
        
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // If the page is called w/o a Call Form ID, automatically,
                    // assume that the form is being viewed from Search.
                    if (Request.Params["search"] != null || CallFormID ==-1)
                    {
                        // When no call is active, the link reads "Close", the call buttons are
                        // hidden, and no view is logged further down.
                        lnkClose.Text = "Close";
                        trwButtons.Visible = false;
                        _blnActiveCall = false;
                    }
                    else
                    {
                        _blnActiveCall = true;
                    }
                    
                    if (Request.Params["pid"] != null)
                    {
                        if (Request.Params["rfid"] != null)
                        {
                            // An explicit rfid takes priority over choosing the newest form.
                            CurrentPFID = Int32.Parse(Request.Params["rfid"]);
                        }
                        else
                        {
                            // Assume that the user if viewing the current/most recent Polst form.
                            CurrentPFID = 0;
                            // Picks the highest PolstFormId; for forms 12, 15 and 9 it picks 15.
                            // With no forms it stays 0, and the no-valid-form branch below handles
                            // that.
                            foreach (POLSTForm objItem in objParticipant.POLSTForms)
                            {
                                if (objItem.PolstFormId > CurrentPFID)
                                {
                                    CurrentPFID = objItem.PolstFormId;
                                }
                            }
                        }
                        
                        if (Request.UrlReferrer != null)
                        {
                            // UrlReferrer is null when the browser sends no Referer header, hence
                            // the fallback.
                            ReturnPage = Request.UrlReferrer.ToString();
                        }
                        else
                        {
                            ReturnPage = "~/apps/Search/SearchRegistrants";
                        }

                        // Make sure the participant ID is valid
                        if (objParticipant.ParticipantID < 0)
                        {
                            // A negative ParticipantID marks a registrant that could not be
                            // loaded, so nothing else is rendered or logged.
                            lblNoForm.Visible = true;
                            lblNoForm.Text = "The requested Registrant no longer exists";
                        }
                        else
                        {
                            LoadParticipantData();
                           

                            //Log POLSTForm view
                            CallFormProvider objCallFormProvider = new CallFormProvider();

                            if (CurrentPFID > 0)
                            {
                                // FirstOrDefault yields null when rfid names a form that does not
                                // belong to this participant.
                                _objPF = objParticipant.POLSTForms.Where(c => c.PolstFormId == CurrentPFID).FirstOrDefault();
                                // The found button carries the scanned form id, or "-1" when there
                                // is no form, and lnkPFound_Click passes it on as sfid. A found
                                // form is expected to have a ScannedForm.
                                lnkPFound.CommandArgument = _objPF == null ? "-1" : _objPF.ScannedForm.ScannedFormId.ToString();

                                if (_objPF == null)
                                {
                                    lblNoForm.Visible = true;
                                    lblNoForm.Text = "The requested POLST Form no longer exists";
                                    if (_blnActiveCall)
                                    {
                                        // A form id of -1 in the log records that no valid form
                                        // was shown during the call.
                                        objCallFormProvider.LogPolstFormView(objParticipant.ParticipantID, -1, CallFormID, DateTime.Now, SessionVars.CurrentUser.UserID);
                                    }
                                }
                                else
                                {
                                    // Check to see if the most recent POLST Form is valid.
                                    if (_objPF.FormStatus != POLSTForm.Registry_Form_Status.FormValid)
                                    {
                                        // The form exists but its status is not FormValid, so the
                                        // no-valid-form row replaces the form details.
                                        trwNoValidForm.Visible = true;
                                        trwValidForm.Visible = false;
                                        if (_blnActiveCall)
                                        {
                                            objCallFormProvider.LogPolstFormView(objParticipant.ParticipantID, -1, CallFormID, DateTime.Now, SessionVars.CurrentUser.UserID);
                                        }
                                    }
                                    else
                                    {
                                        trwNoValidForm.Visible = false;
                                        trwValidForm.Visible = true;
                                        if (_blnActiveCall)
                                        {
                                            // Only this branch logs the real form id, because only
                                            // here is a valid form displayed.
                                            objCallFormProvider.LogPolstFormView(objParticipant.ParticipantID, CurrentPFID, CallFormID, DateTime.Now, SessionVars.CurrentUser.UserID);
                                        }
                                        // Must run after _objPF is assigned above, since the
                                        // loaders read it.
                                        LoadParticipantFormData2011();
                                    }
                                }
                            }
                            else
                            {
                                // With no form at all, no error label is shown; the no-valid-form
                                // row says enough.
                                lblNoForm.Visible = false;
                                trwNoValidForm.Visible = true;
                                trwValidForm.Visible = false;
                                if (_blnActiveCall)
                                {
                                    objCallFormProvider.LogPolstFormView(objParticipant.ParticipantID, -1, CallFormID, DateTime.Now, SessionVars.CurrentUser.UserID);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                //ignore
            }

            catch (System.Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;
                ErrorHandler objError = new ErrorHandler();
                objError.SendErrorEmail(ex);
            }
        }

        private void LoadParticipantData()
        {
            try
            {
                // The participant is passed by ref, so the control may replace objParticipant.
                ParticipantDemographics1.loadParticipant(ref objParticipant);
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                //ignore
            }
            catch (System.Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;
                ErrorHandler objError = new ErrorHandler();
                objError.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Builds both sections from lookup tables, emitting only the row whose id matches the
        /// form's selection; with no match the table holds just its header. Medical intervention
        /// ids 4, 3, 2 and 1 map to blue, green, orange and red, and any other id to black. For
        /// example, MedinterventionId 3 renders a green heading with that row's description.
        /// </summary>
        private void LoadFormCommonData()
        {
            StringBuilder sbldr = new StringBuilder();
            PolstFormProvider objPolstFormProvider = new PolstFormProvider();
            
            DataTable dtMedInterventions= objPolstFormProvider.GetMedInterventionList();
            sbldr.Append("<table>");
            sbldr.Append("<tr><td class='fmFieldHeader' style='text-align: left'>Section B: Medical Interventions: If patient has pulse and is breathing</td></tr>");          

            int medInterventionID;
            string colorCode;
            foreach (DataRow dr in dtMedInterventions.Rows)
            {
                medInterventionID = Int32.Parse(dr["medinterventionID"].ToString());
                if (medInterventionID == _objPF.MedinterventionId)
                {
                    colorCode = "#000000";
                    switch (medInterventionID)
                    {
                        case 4:
                            colorCode = "#059be9";
                            break;
                        case 3:
                            colorCode = "#006600";
                            break;
                        case 2:
                            colorCode = "#ff9900";
                            break;
                        case 1:
                            colorCode = "#cc0000";
                            break;
                        default:
                            colorCode = "#000000";
                            break;
                    }

                    sbldr.Append(string.Format("<tr><td style='padding-top: 5px; padding-left:10px'><div style='font-size: 13px;color:{0}' align='center'><strong>{1}</strong></div><div class='fmFieldText'>{2}</div></td></tr>", colorCode, dr["medintervention"], dr["medinterventiondesc"]));
                }
            }
            sbldr.Append("</table>");
            divMedIntervention.InnerHtml = sbldr.ToString();
            lblMedInterventionAO.Text = _objPF.MedInterventionAdditionOrders;

            //Display Resusciation Status
            dtMedInterventions = objPolstFormProvider.GetCPRList();

            sbldr = new StringBuilder();
            sbldr.Append("<table width='100%'>");
            
            sbldr.Append("<tr><td class='fmFieldHeader' width='100%' style='text-align: left'>Section A: Cardiopulmonary Resuscitation (CPR): Unresponsive, pulseless, & not breathing.</td></tr>");
 
         
            foreach (DataRow dr in dtMedInterventions.Rows)
            {
                int cprID = int.Parse(dr["cprid"].ToString());
                if (cprID == _objPF.CPRId)
                {
                    colorCode = "#000000";
                    // CPR id 1 is green, 2 is red and 4 is blue; any other id, such as 3, stays
                    // black.
                    if (cprID == 1)
                        colorCode = "#006600";
                    else if (cprID == 2)
                        colorCode = "#cc0000";
                    else if (cprID == 4)
                        colorCode = "#059be9";

                    // The description under the CPR choice is fixed text instead of a value from
                    // the lookup row.
                    sbldr.Append(string.Format("<tr><td style='padding-top: 5px;width: 100%;padding-left:10px;'><div style='color:{0};font-size: 13px' align='center'><strong>{1}</strong></div><div class='fmFieldText'>{2}</div></td></tr>",
                        colorCode, dr["cpr"].ToString(), "If patient is not in cardiopulmonary arrest, follow orders <strong>B</strong> and <strong>C</strong>."));
                }
            }
            sbldr.Append("</tr></table>");
            divCPR.InnerHtml = sbldr.ToString();
        }

        private void LoadParticipantFormData2011()
        {
            try
            {
                trwSigningPhys2011.Visible = true;
                

                // Only a saved form (id above 0) fills the section labels and the signing details.
                if (_objPF.PolstFormId > 0)
                {
                    if (_objPF.RegistryFormVersionId == POLSTForm.RegistryFormVersion.Version2011)
                    {
                        // Any version other than Version2011 is labelled as 2009 and gets the
                        // older signature heading.
                        lblFormYear.Text = "2011";
                        tclSigningPhysLabel.InnerText = "E. Signature of Physician/NP/PA:";
                    }
                    else
                    {
                        lblFormYear.Text = "2009";
                        tclSigningPhysLabel.InnerText = "E. Reason for Orders and Signatures:";
                    }
                    
                    LoadFormCommonData();

                   // Removes spaces from the culture-formatted short date so it stays compact in
                   // the label.
                   lblDateSigned2011.Text = _objPF.SigningPhysDate.ToShortDateString().Replace(" ","");                                  
                   lblSigningPhys2011.Text = _objPF.SigningPhysName;
                   lblSigningPhysCert2011.Text = _objPF.SigningPhysCert;
                   lblSigningPhysLicenses2011.Text = _objPF.SigningPhysLicenses;
                }
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                //ignore
            }
            catch (System.Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;
                ErrorHandler objError = new ErrorHandler();
                objError.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Available only during an active call, where the buttons row is shown. It uses
        /// CurrentPFID from view state and CallFormID from the query string, since the per-request
        /// fields are unset on postback.
        /// </summary>
        protected void lnkPFound_Click(object sender, EventArgs e)
        {
            // Runs before the redirect because Redirect with true ends the request and nothing
            // after it would run.
            EndCall();
            Button button = (Button)sender;
            Response.Redirect(string.Format("PF_CallForm.aspx?rfid={0}&sfid={1}&pid={2}&cfid={3}",
                                            CurrentPFID, button.CommandArgument, objParticipant.ParticipantID, CallFormID), true);
        }

        /// <summary>
        /// Same flow as the found button, but leads to the not-found call form and sends no scanned
        /// form id.
        /// </summary>
        protected void lnkNPFound_Click(object sender, EventArgs e)
        {
            EndCall();
            Response.Redirect(string.Format("NPF_CallForm.aspx?rfid={0}&pid={1}&cfid={2}",
                                            CurrentPFID, objParticipant.ParticipantID, CallFormID), true);
        }

        /// <summary>
        /// Stamps the end of the call search with local time on the call form named by cfid and
        /// saves it.
        /// </summary>
        private void EndCall()
        {
            CallFormProvider objCallFormProvider = new CallFormProvider();
            CallForm objCallForm = objCallFormProvider.GetCallForm(CallFormID);
            objCallForm.SearchEndedAt = DateTime.Now;
            objCallFormProvider.UpdateCallForm(ref objCallForm);
        }
        
    }
}
