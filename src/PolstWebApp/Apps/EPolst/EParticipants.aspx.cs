/*
 * Lists e-participant submissions for administrators, filtered by submission status and by a
 * number of days. The radio list picks the status and the text box gives the days, and every
 * refresh goes through BindGrid, which shows the grid columns for that status and loads the rows
 * from EParticipantProvider. The view links send the user to the POLST form view, the matching
 * page or the registrant page for the chosen row. Each handler shows errors in lblMessage and
 * emails them through ErrorHandler. It ignores the ThreadAbortException that
 * Response.Redirect(url, true) raises when it ends the request.
 */
using Polst.BusinessLogic;
using Polst.BusinessLogic.Pages;
using Polst.BusinessLogic.WebAPI;
using Polst.BusinessLogic.WebAPI.Model;
using Polst.DataService;
using Polst.Model;
using PolstWebApp.Apps.WebPages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace PolstWebApp.Apps.EPolst
{
    public partial class EParticipants : BasePage
    {
        /// <summary>
        /// Handles more than one link button in the grid rows. The button's ID picks the
        /// destination, CommandArgument holds the e-participant id, and CommandName is passed on as
        /// rfid to the form view.
        /// </summary>
        protected void btnlView_Click(object sender, EventArgs e)
        {
            try
            {
                LinkButton linkButton = (LinkButton)sender;
                EParticipantProvider provider = new EParticipantProvider();

                // CommandArgument must parse as an int; otherwise a FormatException goes to the
                // general catch and is shown and emailed.
                var eParticipant = provider.GetEPParticipant(int.Parse(linkButton.CommandArgument));
                if (linkButton.ID == "btnlPolst")
                {
                    // Before leaving, stores a back link in the session that carries the currently
                    // selected status, together with its button text.
                    AdvancedSearchItem advSearchItem = new AdvancedSearchItem();
                    advSearchItem.NavigateBackURL = "~/Apps/Epolst/EParticipants.aspx?status=" + rblStatusOptions.SelectedValue;
                    advSearchItem.BackButtonText = "Back to E-Polst";
                    SessionVars.LastAdvancedSearch = advSearchItem;
                    Response.Redirect(String.Format("~/apps/forms/PolstFormView2011.aspx?pid={0}&epid={1}&rfid={2}", 
                            eParticipant.ActualParticipantId, eParticipant.Id, linkButton.CommandName), true);
                }
                else
                { 
                    // With no linked actual participant, or with any substatus set, the row still
                    // needs matching, so the user goes to the matching page instead of the
                    // registrant.
                    if (eParticipant.ActualParticipantId == null || eParticipant.SubmissionSubStatus != null)
                    {
                        // Redirect with true ends the request here, so the registrant redirect
                        // below runs only when ActualParticipantId has a value and there is no
                        // substatus.
                        Response.Redirect("MatchingEParticipants.aspx?epid=" + linkButton.CommandArgument, true);
                    }
                    Response.Redirect("~/apps/forms/Registrant.aspx?pid=" + eParticipant.ActualParticipantId.Value.ToString() + "&epid=" + eParticipant.Id.ToString(), true);
                }
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                //ignore
            }
            catch (System.Exception ex)
            {
                // Shows the message on the page and emails the exception; the page keeps rendering
                // instead of failing.
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;
                ErrorHandler objError = new ErrorHandler();
                objError.SendErrorEmail(ex);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only allow this page to be viewed by those with a role of PolstAdmin, RegionalAdmin, or SiteCoordinator.
            // No one else should be able to see it.
            if (System.Web.HttpContext.Current.User.IsInRole("User"))
            {
                // Redirect with true stops the request, so users in the "User" role never reach
                // the list set-up below.
                Response.Redirect("~/Apps/Search/SearchRegistrants.aspx", true);
            }

            // The status options are added only on first load; on postbacks the list comes back
            // from view state, and adding them again would duplicate the items.
            if (!this.Page.IsPostBack)
            {
                try
                {
                    // Maps each enum value to its display label. Pending is shown as "Success" and
                    // ReceivedFromEPolst as "Possible Matches", and the order of the Add calls is
                    // the order on screen.
                    int iAdded = (int)tbl_EP_SubmissionStatus.SubmissionStatusType.Pending;
                    rblStatusOptions.Items.Add(new ListItem { Value = iAdded.ToString(), Text = "Success" });
                    iAdded = (int)tbl_EP_SubmissionStatus.SubmissionStatusType.ReceivedFromEPolst;
                    rblStatusOptions.Items.Add(new ListItem { Value = iAdded.ToString(), Text = "Possible Matches" });
                    iAdded = (int)tbl_EP_SubmissionStatus.SubmissionStatusType.Failure;
                    rblStatusOptions.Items.Add(new ListItem { Value = iAdded.ToString(), Text = "Failure" });
                    
                    int defaultStatus = (int)tbl_EP_SubmissionStatus.SubmissionStatusType.ReceivedFromEPolst;
                    IEnumerable<int> vals =  tbl_EP_SubmissionStatus.SubmissionStatus;
                    if (Request.Params["status"] != null)
                    {
                        // For ?status=N, defaultStatus becomes N if SubmissionStatus contains it,
                        // and 0 if it does not. A non-numeric value throws FormatException, which
                        // the general catch handles.
                        defaultStatus = vals.Where(r => r == Int32.Parse(Request.Params["status"])).SingleOrDefault();
                    }
                    // FindByValue returns null when the value is not one of the three added items,
                    // and setting Selected then throws into the catch below, so the grid is not
                    // bound.
                    rblStatusOptions.Items.FindByValue(defaultStatus.ToString()).Selected = true;                   
                    BindGrid(defaultStatus);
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
        }

        /// <summary>
        /// Handles client-side AJAX requests by their argument string; any other argument does
        /// nothing.
        /// </summary>
        protected void RadAjaxManager1_AjaxRequest(object sender, AjaxRequestEventArgs e)
        {
            if (e.Argument == "Rebind")
            {
                // Clears sorting and grouping so the rebound grid shows rows in data order.
                RadGrid1.MasterTableView.SortExpressions.Clear();
                RadGrid1.MasterTableView.GroupByExpressions.Clear();
                RadGrid1.Rebind();
            }
            else if (e.Argument == "RebindAndNavigate")
            {
                RadGrid1.MasterTableView.SortExpressions.Clear();
                RadGrid1.MasterTableView.GroupByExpressions.Clear();
                // Moves to the last page before rebinding; with 3 pages PageCount - 1 gives index
                // 2. PageCount is read before the rebind.
                RadGrid1.MasterTableView.CurrentPageIndex = RadGrid1.MasterTableView.PageCount - 1;
                RadGrid1.Rebind();
            }
        }

        protected void rblStatusOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Resets to the first page, because the new status may return fewer pages than the
                // current index.
                RadGrid1.CurrentPageIndex = 0;
                BindGrid(Int32.Parse(rblStatusOptions.SelectedValue));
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

        public void RadGrid1_ItemCommand(object source, GridCommandEventArgs e)
        {
            try
            {
                // Rebinds on every grid command, such as paging or sorting, with the current
                // status filter and without resetting the page index. DataSource is not kept
                // across postbacks.
                BindGrid(Int32.Parse(rblStatusOptions.SelectedItem.Value));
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
        /// Column indexes refer to the grid's column order in the markup. ReceivedFromEPolst shows
        /// columns 0 and 7, Pending shows 0 and 8, and Failure shows only 9 of the four. Any other
        /// status leaves the visibility from the previous bind.
        /// </summary>
        public void BindGrid(int statusId)
        {
            if (statusId == (int)tbl_EP_SubmissionStatus.SubmissionStatusType.Failure)
            {
                this.RadGrid1.Columns[0].Visible = false;
                this.RadGrid1.Columns[7].Visible = false;
                this.RadGrid1.Columns[8].Visible = false;
                this.RadGrid1.Columns[9].Visible = true;

            }
            else if (statusId == (int)tbl_EP_SubmissionStatus.SubmissionStatusType.ReceivedFromEPolst)
            {
                this.RadGrid1.Columns[0].Visible = true;
                this.RadGrid1.Columns[7].Visible = true;
                this.RadGrid1.Columns[8].Visible = false;
                this.RadGrid1.Columns[9].Visible = false;
            }
            else if (statusId == (int)tbl_EP_SubmissionStatus.SubmissionStatusType.Pending)
            {
                this.RadGrid1.Columns[0].Visible = true;
                this.RadGrid1.Columns[7].Visible = false;
                this.RadGrid1.Columns[8].Visible = true;
                this.RadGrid1.Columns[9].Visible = false;
            }
            EParticipantProvider eParticipantProvider = new EParticipantProvider();
            // txtDaysToGet must parse as an int. Otherwise this throws before the grid is bound, and the
            // caller shows the error.
            var eParticipants = eParticipantProvider.GetEParticipantsForManage(statusId, Int32.Parse(txtDaysToGet.Text));
            // Binds immediately, so the columns shown are the ones just set for this status.
            this.RadGrid1.DataSource = eParticipants;
            this.RadGrid1.DataBind();
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                // Resets to the first page and reloads, picking up any change to the days text box
                // as well as the status.
                RadGrid1.CurrentPageIndex = 0;
                BindGrid(Int32.Parse(rblStatusOptions.SelectedItem.Value));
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
    }
}
