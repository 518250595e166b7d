/*
 * Code-behind for a RadGrid page of HCP titles that never loads or saves records itself. On AJAX
 * requests it clears sorting and grouping and calls the grid's Rebind. When an Insert or Update
 * command is raised, it clears the list cache and reports any error in lblMessage and by email.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Polst.BusinessLogic;


namespace PolstWebApp.Apps.Lists
{
	public class HCPTitle : System.Web.UI.Page
	{
		protected RadAjaxManager RadAjaxManager1;
		protected System.Web.UI.WebControls.Panel pnlForm;
		protected System.Web.UI.WebControls.Label lblMessage;
		protected RadGrid RadGrid1;
		protected System.Web.UI.WebControls.ObjectDataSource ods1;

		/// <summary>
		/// Rebind keeps the current page, while RebindAndNavigate jumps to the last page. That page
		/// index comes from PageCount before the rebind, so 5 pages gives index 4.
		/// </summary>
		protected void RadAjaxManager1_AjaxRequest(object sender, AjaxRequestEventArgs e)
		{
			if ( e.Argument == "Rebind" )
			{
				this.RadGrid1.MasterTableView.SortExpressions.Clear() ;
				this.RadGrid1.MasterTableView.GroupByExpressions.Clear() ;
				this.RadGrid1.Rebind();
			}
			else if ( e.Argument == "RebindAndNavigate" )
			{
				this.RadGrid1.MasterTableView.SortExpressions.Clear();
				this.RadGrid1.MasterTableView.GroupByExpressions.Clear() ;
       			this.RadGrid1.MasterTableView.CurrentPageIndex = this.RadGrid1.MasterTableView.PageCount - 1 ;
				this.RadGrid1.Rebind();
			}
		}
		

		private void DisplayMessage(bool isError, string text)	
		{
			this.lblMessage.Visible = true;
			if (isError)
				this.lblMessage.ForeColor = System.Drawing.Color.Red;
			else
				this.lblMessage.ForeColor = System.Drawing.Color.Green;
			lblMessage.Text = text;
		}

        protected void RadGrid1_ItemCommand(object source, GridCommandEventArgs e)
        {
            try
            {
                // Only Insert and Update clear the list cache, and every other command passes
                // through untouched.
                CacheProvider cp = new CacheProvider();
                switch (e.CommandName)
                {

                    case "Insert": //"Insert" button clicked
                        cp.ClearPolstDBListCache();
                        break;

                    case RadGrid.UpdateCommandName: //"Update" button clicked
                        cp.ClearPolstDBListCache();
                        break;
                }
            }

            catch (System.Threading.ThreadAbortException ex)
            {
                
            }
            catch (Exception ex)
            {
                this.lblMessage.Visible = true;
                this.lblMessage.Text = "Error: " + ex.Message;
                ErrorHandler eh = new ErrorHandler();
                eh.SendErrorEmail(ex);
            }

        }

        





    }
}
