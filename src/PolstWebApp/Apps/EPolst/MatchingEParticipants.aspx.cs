/*
 * Lets a user link an electronically submitted participant, identified by the epid query value, to
 * existing participant records found by name and birth date. Page_Load parses epid on every
 * request. On the first load, or on a "failform"/"refresh" postback, it reloads the record, its
 * sub-status, the candidate grid and the PDF link. Grid link buttons carry a participant id and
 * either open that participant's newest form or attach a new pending form. Continue builds a new
 * participant from the submission, and errors are shown in lblMessage and emailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Polst.BusinessLogic;
using Polst.BusinessLogic.WebAPI;
using Polst.Model;
using Polst.BusinessLogic.Pages;
using Polst.BusinessLogic.WebAPI.Model;
using Telerik.Web.UI;
using System.Web.Configuration;

namespace PolstWebApp.Apps.EPolst
{   
    public partial class MatchingEParticipants : WebPages.BasePage
    {  
        /// <summary>
        /// Parsed from epid at the start of every request, so event handlers, which run after
        /// Page_Load, can rely on it.
        /// </summary>
        public int _EParticipantId = 0;
        /// <summary>
        /// Filled only when Page_Load reloads data or btnlNew2011_Click runs; on other postbacks it
        /// stays null because each request gets a new page instance.
        /// </summary>
        public Polst.BusinessLogic.WebAPI.Model.EParticipant _currentEParticipant = null;

        public string _matchSubmittedText = "Match Submitted";
        public string _submitEPolstToPendingText = "Match: Submit ePolst to Pending";
                
        protected void Page_Load(object sender, EventArgs e)
        {            
            // No caching -- must return back to the server each time
            Response.Expires = 0;
            // Today.AddMinutes(-1) is 23:59 of the previous day, a time already past, so the
            // response is expired on arrival.
            Response.ExpiresAbsolute = System.DateTime.Today.AddMinutes(-1);
            Response.AddHeader("pragma", "no-cache");
            Response.AddHeader("cache-control", "private");
            Response.CacheControl = "no-cache";

            
            try
            {

                // Response.Redirect ends the response by throwing ThreadAbortException, which the
                // empty catch below swallows so the redirect is not reported as an error.
                if (Request.Params["epid"] == null)
                {
                    Response.Redirect("EParticipants.aspx");
                    
                }
                else
                {
                    // A non-numeric epid makes int.Parse throw FormatException, which lands in the
                    // general catch and shows "Error: ..." instead of the page data.
                    _EParticipantId = int.Parse(Request.Params["epid"]);
                }

                // Ordinary postbacks such as grid and button events skip this reload; only the
                // first request and a postback targeting "failform" with argument "refresh"
                // rebuild the displayed data.
                if (!IsPostBack || (IsPostBack && (Request.Form["__EVENTTARGET"] == "failform" && Request.Form["__EVENTARGUMENT"] == "refresh")))
                {
                    ParticipantDemographics.loadParticipant(ref objParticipant);

                    EParticipantProvider eParticipantProvider = new EParticipantProvider();
                    this._currentEParticipant = eParticipantProvider.GetEPParticipant(int.Parse(Request.Params["epid"]));

                    // A set ActualParticipantId means the submission is already tied to a
                    // participant, so Continue, Cancel and Failure are turned off.
                    if(this._currentEParticipant.ActualParticipantId != null)
                    {
                        //There isn't anything to match.
                        DisableButtons();
                    }

                    // A null SubmissionSubStatus throws here and falls into the general catch.
                    spSubStatus.InnerText = this._currentEParticipant.SubmissionSubStatus.Name;

                    BindData(this._currentEParticipant);

                    if(this._currentEParticipant.RegistryForm != null && this._currentEParticipant.RegistryForm.EScannedForm != null)
                    {
                        // The link is built from the viewer's address and the scanned form id, not from the
                        // anchor's href, which view state keeps from an earlier load.
                        ancViewPDF.HRef = "../ViewDocument.aspx?epitem=" + this._currentEParticipant.RegistryForm.EScannedForm.Id.ToString();
                    }
                    else
                    {
                        ancViewPDF.HRef = "";
                        ancViewPDF.Target = "_Self";
                        ancViewPDF.InnerText = "No PDF Available";
                    }
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {                
                // The page still renders after an error; the user sees the message and the full
                // exception goes to SendErrorEmail.
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler errorHandler = new ErrorHandler();
                errorHandler.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Binds participant grid with a matching participant data
        /// </summary>
        /// <param name="eParticipant"></param>
        private void BindData(Polst.BusinessLogic.WebAPI.Model.EParticipant eParticipant)
        {            
            ParticipantProvider participantProvider = new ParticipantProvider();

            // Candidates are looked up by last name, first name and the three birth-date parts of
            // the submission, not by any id.
            List<MatchingParticipant> matchingParticipants = participantProvider.GetMatchingParticipants(eParticipant.LastName, eParticipant.FirstName, eParticipant.BirthDay, eParticipant.BirthMonth, eParticipant.BirthYear);
            // With zero candidates the grid is left unbound and the buttons are disabled, even
            // when ActualParticipantId is null.
            if (matchingParticipants.Count > 0)
            {
                this.RadGrid1.DataSource = matchingParticipants;
                this.RadGrid1.DataBind();
            }
            else
            {
                //There isn't anything to match.
                DisableButtons();
            }
        }

        /// <summary>
        /// Checks for a valid POLST form.
        /// </summary>
        /// <param name="pFormID"></param>
        /// <returns></returns>
        protected static bool HasValidPolstForm(Object pFormID)
        {
            // Any non-null value, including 0, counts as valid; only null returns false.
            return (pFormID != null);
        }

        protected void btnlView_Click(object sender, EventArgs e)
        {
            //Making a transaction from a ePolst to a Normal Polst

            //////////////////////////////////////////////////////////////////
            //Getting data that i need to pass to viewpolst ScannedUploadPath
            //////////////////////////////////////////////////////////////////                
            LinkButton btnlView = (LinkButton)sender;

            //Getting the PolstFormID
            ParticipantProvider participantProvider = new ParticipantProvider();
            // CommandArgument holds the clicked row's participant id; its form with the highest
            // PolstFormId is taken as newest, e.g. ids 12 and 40 give 40.
            Participant p = participantProvider.GetParticipant(int.Parse(btnlView.CommandArgument));

            //Getting que latest POLST FORM of this particiapnt
            POLSTForm polstForm = p.POLSTForms.OrderByDescending(r => r.PolstFormId).FirstOrDefault();
            
            // Saved to SessionVars so the form viewer can offer a link back to this page with the
            // same epid.
            AdvancedSearchItem search = new AdvancedSearchItem()
            {

                // This ensure the back button for next view to pdf
                NavigateBackURL = String.Format("~/Apps/EPolst/MatchingEParticipants.aspx?epid={0}", _EParticipantId.ToString()),
                BackButtonText = "Back to EPolst Matches"
            };

            
            SessionVars.LastAdvancedSearch = search;
            //lets see if the polsts are 2011 version. Route appropriately
            if (polstForm.RegistryFormVersionId == POLSTForm.RegistryFormVersion.Original)
            {
                // Only forms marked Original open in PolstFormView.aspx; every other version goes
                // to PolstFormView2011.aspx, each with form id, participant id and epid.
                Response.Redirect(String.Format("~/apps/forms/PolstFormView.aspx?rfid={0}&pid={1}&epid={2}", polstForm.PolstFormId, p.ParticipantID,_EParticipantId.ToString()));
            }
            else
            {
                Response.Redirect(String.Format("~/apps/forms/PolstFormView2011.aspx?rfid={0}&pid={1}&epid={2}", polstForm.PolstFormId, p.ParticipantID, _EParticipantId.ToString()));
            }
                        
        }

        protected void btnlNew2011_Click(object sender, EventArgs e)
        {
            try
            {
                LinkButton btnlNew = (LinkButton)sender;
                ERegistryFormProvider eRegistryFormProvider = new ERegistryFormProvider();
                // The clicked row's participant id and this page's submission id are passed so a
                // pending form is created for that pairing.
                eRegistryFormProvider.CreateNewPendingFormForEParticipantMatch(int.Parse(btnlNew.CommandArgument), this._EParticipantId);

                EParticipantProvider eParticipantProvider = new EParticipantProvider();
                // The submission is read again after the form is created so the rebind reflects
                // its new state.
                this._currentEParticipant = eParticipantProvider.GetEPParticipant(int.Parse(Request.Params["epid"]));

                DisableButtons();
                BindData(this._currentEParticipant);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler errorHandler = new ErrorHandler();
                errorHandler.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Only the three page buttons are turned off; link buttons inside the grid stay usable.
        /// </summary>
        private void DisableButtons()
        {
            this.btnContinue.Enabled = false;
            this.btnCancel.Enabled = false;
            this.btnFailure.Enabled = false;
        }

        /// <summary>
        /// Create a new participant
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnContinue_Click(object sender, EventArgs e)
        {                        
            try
            {
                EParticipantProvider eParticipantProvider = new EParticipantProvider();
                Polst.BusinessLogic.WebAPI.Model.EParticipant eParticipant = eParticipantProvider.GetEPParticipant(this._EParticipantId);

                // A null result sends the user to NewRegistrant.aspx instead of creating anything.
                Participant p = eParticipantProvider.GetParticipantFromEParticipant(this._EParticipantId);
                if (p != null)
                {
                    p.CreatedBy = SessionVars.CurrentUser;
                    p.CreatedDate = DateTime.Now;

                    ParticipantProvider participantProvider = new ParticipantProvider();                    
                    // The participant ids passed below are read from p after UpsertParticipant
                    // returns.
                    participantProvider.UpsertParticipant(p, null);

                    int? newEPolstFormId = null;
                    // With a registry form, a pending form is created and opened in the 2011
                    // viewer; without one, the submission is marked Matched and the registrant
                    // page opens.
                    if (eParticipant.RegistryForm != null)
                    {
                        ERegistryFormProvider eRegistryFormProvider = new ERegistryFormProvider();
                       newEPolstFormId= eRegistryFormProvider.CreateNewPendingFormForEParticipantMatch(p.ParticipantID, this._EParticipantId);                        
                       Response.Redirect(String.Format("~/apps/forms/PolstFormView2011.aspx?rfid={0}&pid={1}&epid={2}", newEPolstFormId, p.ParticipantID, this._EParticipantId.ToString()));

                    }
                    else
                    {
                        // newEPolstFormId is still null in this branch; the optional sub-status id
                        // and error list pass through as null when absent.
                        eParticipantProvider.UpdateEParticipantStatus(this._EParticipantId, (int)Polst.BusinessLogic.WebAPI.Model.EParticipant.ParticipantStatus.Matched, eParticipant.SubmissionSubStatus?.Id, p.ParticipantID, newEPolstFormId, eParticipant.Errors?.Select(r => r.error).ToList(), p.ParticipantID, p.RegistryId);
                        // Passing true ends the response, raising the ThreadAbortException that
                        // the empty catch below ignores.
                        Response.Redirect("~/apps/forms/Registrant.aspx?pid=" + p.ParticipantID + "&epid=" + this._EParticipantId.ToString(), true);
                    }                                        
                }                
                else
                {
                    Response.Redirect("NewRegistrant.aspx", true);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;

                ErrorHandler errorHandler = new ErrorHandler();
                errorHandler.SendErrorEmail(ex);
            }
        }

        /// <summary>
        /// Cancels current action and goes back to the previus page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Returns to the submission list without saving anything on this page.
            Response.Redirect("EParticipants.aspx");
        }
    }
}
