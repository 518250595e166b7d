/*
 * Lists POLST forms filtered by a registry form status picked in a radio list, and keeps that pick
 * in session across a trip to a form view and back. Page_Load fills the list on the first request
 * and selects either the saved status, when the query string has rid, or Unmatched. Changing the
 * choice sends RadGrid1 back to its first page and reloads it. btnlView_Click stores the current
 * status and a return URL before leaving the page, and client AJAX requests can also rebind the
 * grid.
 */
using System; 
using System.Web.UI.WebControls;
using Polst.BusinessLogic.Pages; 
using Polst.Model; 
using Telerik.Web.UI; 

namespace PolstWebApp.Apps
{ 
    public partial class PolstForms : WebPages.BasePage  
    { 
        protected void btnlView_Click(object sender, EventArgs e)
        {
            try
            {
                // The grid's view link carries the participant id in CommandArgument and a second
                // integer in CommandName; both must parse as int, or the generic handler below
                // reports a FormatException.
                LinkButton obj = (LinkButton)sender;
                Polst.BusinessLogic.ParticipantProvider objParticipantProvider = new Polst.BusinessLogic.ParticipantProvider();
                Polst.Model.Participant objParticipant = objParticipantProvider.GetParticipant(int.Parse(obj.CommandArgument));

                AdvancedSearchItem objSearchItem = new AdvancedSearchItem();
                // The return URL carries rid=1, which makes Page_Load restore the status saved
                // here instead of falling back to Unmatched.
                objSearchItem.BackButtonText = "Back to Polst Forms";
                objSearchItem.NavigateBackURL = "~/Apps/PolstForms.aspx?rid=1";
                // SelectedValue holds the numeric id bound in Page_Load, such as "2"; Enum.Parse
                // accepts numeric strings, so it maps to the member with that value.
                objSearchItem.PolstFormsFormStatusValue = (POLSTForm.Registry_Form_Status)Enum.Parse(typeof(POLSTForm.Registry_Form_Status),
                    rblStatusOptions.SelectedValue);

                SessionVars.LastAdvancedSearch = objSearchItem;
                RedirectToPolstFormView(objParticipant,int.Parse(obj.CommandName));

            }
            catch (System.Threading.ThreadAbortException ex)
            {
            }
            catch (Exception ex)
            {
                // A redirect that ends the response raises ThreadAbortException, which the empty
                // catch above absorbs so it is not shown as an error; other exceptions are shown
                // in lblMessage and emailed.
                this.lblMessage.Visible = true;
                this.lblMessage.Text = "Error: " + ex.Message;
                Polst.BusinessLogic.ErrorHandler objErrorHandler = new Polst.BusinessLogic.ErrorHandler();
                objErrorHandler.SendErrorEmail(ex);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {

            // Accounts in the "User" role go to the registrant search, and passing true ends the
            // response, so nothing below runs for them; this call sits outside the try.
            if (System.Web.HttpContext.Current.User.IsInRole("User"))
            {
                Response.Redirect("~/Apps/Search/SearchRegistrants.aspx", true);
            }

            // Binding only on the first request means a postback keeps the list's current items
            // and selection instead of resetting them.
            if (!Page.IsPostBack)
            {
                try
                {
                    Polst.BusinessLogic.PolstFormProvider objPolstFormProvider =
                    new Polst.BusinessLogic.PolstFormProvider();

                    this.rblStatusOptions.DataSource = objPolstFormProvider.GetRegistryFormStatusList();
                    this.rblStatusOptions.DataTextField = "rformstatus";
                    this.rblStatusOptions.DataValueField = "rformstatusid";
                    this.rblStatusOptions.DataBind();

                    // With rid present, the session must hold a LastAdvancedSearch whose status
                    // matches a list item; a null entry or a value FindByValue cannot find throws
                    // and ends in the error label.
                    if (Request.Params["rid"] != null)
                    {
                        AdvancedSearchItem objSearchItem = SessionVars.LastAdvancedSearch;
                        int intValue = (int)objSearchItem.PolstFormsFormStatusValue;
                        rblStatusOptions.Items.FindByValue(intValue.ToString()).Selected = true;
                    }
                    else
                    {
                        rblStatusOptions.Items.FindByValue(((int)POLSTForm.Registry_Form_Status.Unmatched).ToString()).Selected = true;
                    }
                }
                catch (System.Threading.ThreadAbortException ex)
                {
                }
                catch (Exception ex)
                {
                    this.lblMessage.Visible = true;
                    this.lblMessage.Text = "Error: " + ex.Message;
                    Polst.BusinessLogic.ErrorHandler objErrorHandler = new Polst.BusinessLogic.ErrorHandler();
                    objErrorHandler.SendErrorEmail(ex);
                }
            }
        }

        /// <summary>
        /// Both recognised arguments drop any sorting and grouping before rebinding; any other
        /// argument does nothing.
        /// </summary>
        protected void RadAjaxManager1_AjaxRequest(object sender, AjaxRequestEventArgs e)
        {

            if (e.Argument == "Rebind")
            {
                RadGrid1.MasterTableView.SortExpressions.Clear();
                RadGrid1.MasterTableView.GroupByExpressions.Clear();
                RadGrid1.Rebind();
            }
            else if (e.Argument == "RebindAndNavigate")
            {
                RadGrid1.MasterTableView.SortExpressions.Clear();
                RadGrid1.MasterTableView.GroupByExpressions.Clear();
                // PageCount comes from the current binding, so a grid showing 3 pages gets index
                // 2, its last page.
                RadGrid1.MasterTableView.CurrentPageIndex = RadGrid1.MasterTableView.PageCount - 1;
                RadGrid1.Rebind();
            }

        

        }


        protected void rblStatusOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Resetting to page 0 keeps the grid from staying on a page number that the rows
                // for the new status may not reach.
                RadGrid1.CurrentPageIndex = 0;
                RadGrid1.Rebind();
            }
            catch (System.Threading.ThreadAbortException ex)
            {
            }
            catch (Exception ex)
            {
                this.lblMessage.Visible = true;
                this.lblMessage.Text = "Error: " + ex.Message;
                Polst.BusinessLogic.ErrorHandler objErrorHandler = new Polst.BusinessLogic.ErrorHandler();
                objErrorHandler.SendErrorEmail(ex);
            }
        }


    } 
} 
