/*
 * Resets and reloads a Telerik grid when client-side AJAX requests it, and clears a list cache
 * when grid rows are inserted or updated. The argument "Rebind" clears sorting and grouping and
 * then rebinds. "RebindAndNavigate" does the same but also moves to the last page. Errors from
 * grid commands are shown in lblMessage and emailed through ErrorHandler, while
 * ThreadAbortException is ignored.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Polst.BusinessLogic;


namespace PolstWebApp.Apps.Lists
{
    public partial class Hospice : System.Web.UI.Page
    {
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
                // The page index is zero-based, so with 3 pages this sets index 2, the last page.
                RadGrid1.MasterTableView.CurrentPageIndex = RadGrid1.MasterTableView.PageCount - 1;
                RadGrid1.Rebind();
            }
        }

        #region private methods

        /// <summary>
        /// Shows the text in red when isError is true and in green otherwise.
        /// </summary>
        private void DisplayMessage(bool isError, string text)
        {
            lblMessage.Visible = true;
            if (isError)
            {
                lblMessage.ForeColor =  System.Drawing.Color.Red;
            }
            else
            {
                lblMessage.ForeColor =  System.Drawing.Color.Green;
            }
            lblMessage.Text = text;
        }

        #endregion
        protected void RadGrid1_ItemCommand(object source, GridCommandEventArgs e)
        {
            try
            {
                CacheProvider cache = new CacheProvider();

                switch (e.CommandName)
                {
                    // Insert and Update both clear the same cache, and any other command name
                    // leaves it as it is.
                    case "Insert":
                        cache.ClearPolstDBListCache();
                        break;

                    case "Update":
                        cache.ClearPolstDBListCache();
                        break;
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
    }
}
