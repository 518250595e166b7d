/*
 * Code-behind for a page that lists facility records in a Telerik RadGrid and lets users edit them
 * or add new ones inline, saving through FacilityProvider. The grid is bound by hand: BindGrid
 * loads every facility from GetFacilities on first load, and again after paging, sorting,
 * filtering, editing, cancelling and each AJAX rebind request. The insert and update handlers
 * build a Polst.Model.Facility from the edit form's controls and pass it to UpsertFacility.
 * ItemCommand clears the list cache when an Insert or Update command arrives. Each handler catches
 * exceptions, shows the message in lblMessage and emails it through ErrorHandler.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Polst.BusinessLogic;
using Polst.Model;


namespace PolstWebApp.Apps.Lists
{
	public class Facility : System.Web.UI.Page
	{
		protected RadAjaxManager RadAjaxManager1;
		protected System.Web.UI.WebControls.Panel pnlForm;
		protected System.Web.UI.WebControls.Label lblMessage;
		protected RadGrid RadGrid1;
		protected System.Web.UI.WebControls.ObjectDataSource odsCounty;
		protected System.Web.UI.WebControls.ObjectDataSource odsState;

		protected void Page_Load(object sender, EventArgs e)
		{
            try
            {
                // The grid loads only on the first request; on postbacks the event handlers below
                // rebind it.
                if (!IsPostBack)
				{
					BindGrid();
				}
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                
            }
            catch (Exception ex)
            {
                // The exception text is shown on the page and the details are emailed, and the
                // page still renders.
                this.lblMessage.Visible = true;
                this.lblMessage.Text = "Error: " + ex.Message;
                ErrorHandler eh = new ErrorHandler();
                eh.SendErrorEmail(ex);
            }
			
		}
		
		/// <summary>
		/// Sets the full facility list as the grid's DataSource and binds it at once. If loading
		/// fails, the grid is left unbound and the error is reported through lblMessage and email.
		/// </summary>
		private void BindGrid()
		{
            try
            {
                FacilityProvider fp = new FacilityProvider();
                RadGrid1.DataSource = fp.GetFacilities();
                RadGrid1.DataBind();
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
		
		/// <summary>
		/// Clears sorting and grouping and returns to page 0 before rebinding. It runs after an
		/// insert and on the RebindAndNavigate AJAX request.
		/// </summary>
		private void BindAndResetGrid()
		{
			RadGrid1.MasterTableView.SortExpressions.Clear();
			RadGrid1.MasterTableView.GroupByExpressions.Clear();
			RadGrid1.MasterTableView.CurrentPageIndex = 0;
			BindGrid();
		}
		
		/// <summary>
		/// Client script sends the argument through the AJAX manager, and any value other than the
		/// two checked here does nothing.
		/// </summary>
		protected void RadAjaxManager1_AjaxRequest(object sender, AjaxRequestEventArgs e)
		{
			if ( e.Argument == "Rebind" )
			{
				BindGrid();
			}
			else if ( e.Argument == "RebindAndNavigate" )
			{
				BindAndResetGrid();
			}
		}
		
		/// <summary>
		/// Runs after the grid's own automatic insert, and resets sort, grouping and paging just as
		/// a manual insert does.
		/// </summary>
		protected void RadGrid1_ItemInserted(object source, GridInsertedEventArgs e)
		{
			BindAndResetGrid();
		}
		
		protected void RadGrid1_UpdateCommand(object source, GridCommandEventArgs e) 
		{
			try
            {
                
                 // If the update was already cancelled, nothing is read or saved.
                 if(!e.Canceled)
			 {
				GridEditFormItem editform=(GridEditFormItem)e.Item;
				FacilityProvider fp = new FacilityProvider();
				// The stored record is loaded by the row's FacilityID data key, so fields that are
				// not on the form keep their saved values. A missing or non-numeric key throws,
				// and the general catch handles it.
				Polst.Model.Facility facility = fp.GetFacility(int.Parse(editform.GetDataKeyValue("FacilityID").ToString()));
				
				DropDownList ddlState = (DropDownList)e.Item.FindControl("ddlState");
				// Index 0 is the blank item that DropDownList_DataBound adds, so only an index
				// above 0 is a real choice and 0 stores null. For example, picking the third entry
				// gives index 2 and saves that entry's value.
				if(ddlState.SelectedIndex > 0)
					facility.StateID = ddlState.SelectedValue;
				else
					facility.StateID = null;
				DropDownList ddlCounty = (DropDownList)e.Item.FindControl("ddlCounty");
				// The county value must parse as an int, or the save fails and the error is
				// reported.
				if(ddlCounty.SelectedIndex > 0)
					facility.CountyID = int.Parse(ddlCounty.SelectedValue);
				else
					facility.CountyID = null;
				
				// These text fields are stored trimmed, and an empty box is saved as an empty
				// string, not null.
				facility.Address = ((TextBox)e.Item.FindControl("txtAddress")).Text.Trim();
				facility.AptNumber = ((TextBox)e.Item.FindControl("txtAptNumber")).Text.Trim();
				facility.City = ((TextBox)e.Item.FindControl("txtCity")).Text.Trim();
				facility.Name = ((TextBox)e.Item.FindControl("txtName")).Text.Trim();
				string zipText = ((TextBox)e.Item.FindControl("txtZip")).Text.Trim();
				// A zip that is empty or only spaces, such as "   ", trims to length 0 and is
				// stored as null.
				if(zipText.Length > 0)
					facility.Zip = ((TextBox)e.Item.FindControl("txtZip")).Text.Trim();
				else
					facility.Zip = null;
				facility.Active = ((CheckBox)e.Item.FindControl("chkActive")).Checked;
				
				fp.UpsertFacility(facility);
				// Cancelling after the manual save stops the grid from running its own update.
				// Setting Edit to false closes the edit form before the rebind.
				e.Canceled=true;
				e.Item.Edit = false;
                BindGrid();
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
		
		protected void RadGrid1_InsertCommand(object source, GridCommandEventArgs e)
		{
			try
            {
                
                // Starts from a new Facility with no FacilityID set here, so fields the form does
                // not fill keep the model's defaults.
                Polst.Model.Facility facility = new Polst.Model.Facility();
				
				DropDownList ddlState = (DropDownList)e.Item.FindControl("ddlState");
				if(ddlState.SelectedIndex > 0)
					facility.StateID = ddlState.SelectedValue;
				else
					facility.StateID = null;
				DropDownList ddlCounty = (DropDownList)e.Item.FindControl("ddlCounty");
				if(ddlCounty.SelectedIndex > 0)
					facility.CountyID = int.Parse(ddlCounty.SelectedValue);
				else
					facility.CountyID = null;
				
				facility.Address = ((TextBox)e.Item.FindControl("txtAddress")).Text.Trim();
				facility.AptNumber = ((TextBox)e.Item.FindControl("txtAptNumber")).Text.Trim();
				facility.City = ((TextBox)e.Item.FindControl("txtCity")).Text.Trim();
				facility.Name = ((TextBox)e.Item.FindControl("txtName")).Text.Trim();
				string zipText = ((TextBox)e.Item.FindControl("txtZip")).Text.Trim();
				// A blank zip leaves Zip at the new object's default.
				if(zipText.Length > 0)
					facility.Zip = ((TextBox)e.Item.FindControl("txtZip")).Text.Trim();
				facility.Active = ((CheckBox)e.Item.FindControl("chkActive")).Checked;
				
				FacilityProvider fp = new FacilityProvider();
				fp.UpsertFacility(facility);
				//need to signal that an insert has been completed
				RadGrid1.MasterTableView.IsItemInserted = false;
				BindAndResetGrid();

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
		
		/// <summary>
		/// Rebinding reloads the full list so the grid can show the new page index.
		/// </summary>
		protected void RadGrid1_PageIndexChanged(object source, GridPageChangedEventArgs e)
		{
			BindGrid();
		}
		
		protected void RadGrid1_SortCommand(object source, GridSortCommandEventArgs e)
		{
			BindGrid();
		}
		
		/// <summary>
		/// Runs after a drop-down's items are bound. The blank item it puts at index 0 is what the
		/// SelectedIndex &gt; 0 checks in the insert and update handlers treat as no selection.
		/// </summary>
		protected void DropDownList_DataBound(object sender, EventArgs e)
		{
            try
            {
                //add in a blank option to select first
                DropDownList ddl = (DropDownList)sender;
                ddl.Items.Insert(0, new ListItem("", ""));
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
                // Insert and Update clear the list cache through CacheProvider. The other handled
                // commands rebind the grid, and any other command name does nothing here.
                CacheProvider cp = new CacheProvider();
                switch (e.CommandName)
                {
                    case RadGrid.InitInsertCommandName: //"Add new" button clicked
                        BindGrid();
                        break;

                    case "Insert": //"Insert" button clicked
                        cp.ClearPolstDBListCache();
                        break;

                    case RadGrid.UpdateCommandName: //"Update" button clicked
                        cp.ClearPolstDBListCache();
                        break;

                    case RadGrid.FilterCommandName:
                        BindGrid();
                        break;

                    case RadGrid.EditCommandName:
                        BindGrid();
                        break;

                    case RadGrid.CancelCommandName:
                        BindGrid();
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

        /// <summary>
        /// Turns a bound value into a state drop-down selection: null and an empty string both give
        /// null, and any other value gives its ToString().
        /// </summary>
        protected string GetDDLStateSelectedItem(object Item)
        {
            if (Item == null)
            {
                return null;
            }

            if (Item.ToString() == string.Empty)
            {
                return null;
            }
            else
            {
                return Item.ToString();
            }
        }

        /// <summary>
        /// Does the same mapping as GetDDLStateSelectedItem for the county drop-down. If ToString
        /// throws, the error is reported through lblMessage and the method still returns null.
        /// </summary>
        protected string GetDDLCountySelectedItem(object Item)
        {
            string returnval = null;
            try
            {
                if (Item != null)
                {
                    if (Item.ToString() != string.Empty)
                        returnval = Item.ToString();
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
            return returnval;
        }





    }
}
