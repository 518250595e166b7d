/*
 * Code-behind for a page that edits a list in a Telerik RadGrid. It rebinds the grid on AJAX
 * requests and clears the list cache after the grid inserts or updates a row. "Rebind" clears
 * sorting and grouping before rebinding, and "RebindAndNavigate" also moves to the last page.
 * Errors from grid commands are shown in lblMessage and emailed through ErrorHandler.
 */
using System;
using Polst.BusinessLogic;
using System.Drawing;

namespace PolstWebApp.Apps.Lists
{
    public partial class Cert : System.Web.UI.Page
    {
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
                // Uses the page count from before the rebind, so a grid with 4 pages moves to
                // index 3.
                RadGrid1.MasterTableView.CurrentPageIndex = RadGrid1.MasterTableView.PageCount - 1;
                RadGrid1.Rebind();
            }
        }
        #endregion


        #region private methods
        /// <summary>
        /// Shows text in lblMessage, in red for errors and in green for other messages.
        /// </summary>
        private void DisplayMessage(bool isError, string text)
        {
            lblMessage.Visible = true;

            if (isError)
            {
                lblMessage.ForeColor = Color.Red;
            }
            else
            {
                lblMessage.ForeColor = Color.Green;
            }
            lblMessage.Text = text;

        }

        #endregion

        protected void RadGrid1_ItemCommand(object source, Telerik.Web.UI.GridCommandEventArgs e)
        {
            try
            {
                CacheProvider cp = new CacheProvider();

                // Only Insert and Update clear the cache; any other command name, including
                // delete, leaves it untouched.
                switch (e.CommandName)
                {
                    case "Insert":
                        cp.ClearPolstDBListCache();
                        break;
                    case "Update":
                        cp.ClearPolstDBListCache();
                        break;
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
    }
}
