/*
 * Code-behind for a page that lists scanned forms in a Telerik RadGrid. It sends members of the
 * "User" role to the registrant search, and for the "user" role it hides the new-form button and
 * the first grid column. The grid is rebound three ways: a postback naming RadGrid1 with the
 * argument "bindGrid", an AJAX request of "Rebind" or "RebindAndNavigate", and a change in the
 * status radio list. Deletes go through ScannedFormProvider, with the row's command argument as
 * the key. Each handler shows exception messages in lblMessage and emails them through
 * ErrorHandler.
 */
using System;
using System.Linq;
using Polst.BusinessLogic;

namespace PolstWebApp.Apps.Forms
{
    public partial class ScannedForms : System.Web.UI.Page
    {
        #region web control events
        protected void Page_Load(object sender, EventArgs e)
        {
            // This check sits outside the try block, so the ThreadAbortException that ends the
            // redirected response is not caught by the handlers below.
            if (System.Web.HttpContext.Current.User.IsInRole("User"))
            {
                Response.Redirect("~/Apps/Search/SearchRegistrants.aspx", true);
            }

            try
            {
                if (User.IsInRole("user"))
                {
                    btnNewForm.Visible = false;
                    // The status list handler also toggles column 0, so both depend on the column
                    // order set in the markup.
                    RadGrid1.Columns[0].Visible = false;
                }

                // postback from ajax
                if (IsPostBack)
                {
                    // Reads the standard postback event target and argument form fields; only a
                    // postback naming RadGrid1 with "bindGrid" forces a data bind.
                    if (Request.Form[postEventSourceID] == "RadGrid1" && Request.Form[postEventArgumentID] == "bindGrid")
                        RadGrid1.DataBind();
                }

            }
            catch (System.Threading.ThreadAbortException ex)
            {
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;
                // email error
                ErrorHandler eh = new ErrorHandler();
                eh.SendErrorEmail(ex);
            }
        }

        #region ajax 2
        protected void RadAjaxManager1_AjaxRequest(object sender, Telerik.Web.UI.AjaxRequestEventArgs e)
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
                // Uses the page count from before the rebind, so a grid with 3 pages moves to
                // index 2.
                RadGrid1.MasterTableView.CurrentPageIndex = RadGrid1.MasterTableView.PageCount - 1;
                RadGrid1.Rebind();
            }
        }

        #endregion

        protected void RadGrid1_DeleteCommand(object source, Telerik.Web.UI.GridCommandEventArgs e)
        {
            try
            {
				// A non-numeric command argument throws here and is reported by the general catch
				// below.
				int key = Convert.ToInt32(e.CommandArgument);

                ScannedFormProvider sfp = new ScannedFormProvider();
                sfp.DeleteScannedForm(key);
            }

            catch (System.Threading.ThreadAbortException ex)
            {
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;
                // email error
                ErrorHandler eh = new ErrorHandler();
                eh.SendErrorEmail(ex);
            }
        }

        protected void rblStatusOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!User.IsInRole("user"))
                {
                    // If the selected value is not an integer, int.Parse throws and the catch
                    // reports it. Column 0 is shown for every status except Assigned, and this
                    // handler never changes it for "user" role members.
                    if (int.Parse(rblStatusOptions.SelectedValue) == (int)Polst.Model.ScannedForm.FormStatus.Assigned)
                    {
                        RadGrid1.Columns[0].Visible = false;
                    }
                    else
                    {
                        RadGrid1.Columns[0].Visible = true;
                    }
                }

                // Returns to the first page because the new status filter may produce fewer pages.
                RadGrid1.CurrentPageIndex = 0;
                RadGrid1.Rebind();
            }

            catch (System.Threading.ThreadAbortException ex)
            {
            }
            catch (Exception ex)
            {
                lblMessage.Visible = true;
                lblMessage.Text = "Error: " + ex.Message;
                // email error
                ErrorHandler eh = new ErrorHandler();
                eh.SendErrorEmail(ex);
            }
        }
        #endregion


    }
}
