/*
 * Archives one POLST form of the participant supplied by BasePage, chosen by the rfid request
 * parameter. The first non-postback load binds the archive-reason list. Submit checks whether the
 * chosen reason requires a note, then fills an update record and the form's archive fields and
 * hands both to the provider. Finally it closes the popup via client script, while Cancel closes
 * it without changes.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using Polst.BusinessLogic;
using Polst.BusinessLogic.Pages;
using Polst.Model;
using PolstWebApp.Apps.WebPages;

namespace PolstWebApp.Apps.Forms
{
    public partial class ArchivePolstForm : BasePage
    {
        private Participant _objP;
        protected void Page_Load(object sender, EventArgs e)
        {
            _objP = objParticipant;

            // Reasons are bound only on the first request that has both a participant and an rfid.
            // On postbacks, the radio list keeps its items through view state.
            if ((_objP != null) && (Request.Params["rfid"] != null) && (!IsPostBack))
            {
                LoadFormData();
            }
        }
        private void LoadFormData()
        {
            PolstFormProvider provider = new PolstFormProvider();
            rblArchiveReason.DataSource = provider.GetPolstFormArchiveReasonList(true);
            rblArchiveReason.DataTextField = "RFArchivedReason";
            rblArchiveReason.DataValueField = "RFArchivedReasonID";
            rblArchiveReason.DataBind();
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid) return;
            PolstFormProvider _provider = new PolstFormProvider();

            //notes are required this reason and no note was given
            if (txtNote.Text.Trim().Length == 0)
            {
                // The reason list is fetched again and filtered to the selected id so the
                // NotesRequired flag can be read from its first matching row.
                var dv = _provider.GetPolstFormArchiveReasonList(true).DefaultView;
                dv.RowFilter = "RFArchivedReasonID = " + rblArchiveReason.SelectedValue;

                if (bool.Parse(dv[0]["NotesRequired"].ToString()))
                {
                    lblMessage.Visible = true;
                    return;
                }
            }
 
            int intRFID = int.Parse(Request.Params["rfid"]);

            // Single throws unless exactly one of the participant's forms has this id.
            POLSTForm _Form = _objP.POLSTForms.Single(r => r.PolstFormId == intRFID);
            
            if (_Form.PolstFormId == intRFID)
            {
                User _CurrentUser = SessionVars.CurrentUser;
                string strNote = !string.IsNullOrWhiteSpace(txtNote.Text) ? txtNote.Text.Trim() : string.Empty;

                var rfUpdate = new PolstFormUpdateRecord();
                rfUpdate.PFormID = _Form.PolstFormId;
                rfUpdate.RFormStatusChangedTo = POLSTForm.Registry_Form_Status.Archived;
                rfUpdate.UpdateDate = DateTime.Now;
                rfUpdate.UpdatedBy = _CurrentUser.UserID;
                rfUpdate.UpdatedByName = _CurrentUser.Username;
                rfUpdate.UpdateNotes = "Archived Polst Form: " + rblArchiveReason.SelectedItem.Text + strNote;

                // The reason list is fetched again here to read the chosen reason's ValidForm
                // flag, which is stored on the form as ValidFormWhenArchived.
                var dv = _provider.GetPolstFormArchiveReasonList(true).DefaultView;
                dv.RowFilter = "rfArchivedReasonID = " + rblArchiveReason.SelectedValue;
                
                var _pprovider = new ParticipantProvider();

                // The participant's in-memory form object is changed here, before the provider
                // call, so the archive fields travel with it.
                _Form.ArchivedReasonId = int.Parse(rblArchiveReason.SelectedValue);
                _Form.ArchivedReason = rblArchiveReason.SelectedItem.Text;
                _Form.ArchivedReasonNote = strNote;
                _Form.ValidFormWhenArchived = bool.Parse(dv[0]["ValidForm"].ToString());
                _Form.ArchivedBy = _CurrentUser.UserID;
                _Form.ArchivedByName = _CurrentUser.Username;
                _Form.ArchivedDate = DateTime.Now;

                // The provider receives both the updated form and the update record describing the
                // status change to Archived.
                _provider.ArchiveForm(_Form, rfUpdate);

                var _P = _pprovider.GetParticipant(_objP.ParticipantID);
                ClientScript.RegisterStartupScript(this.Page.GetType(), "mykey", "CloseAndRebind();", true);
            }

        }
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            ClientScript.RegisterStartupScript(this.Page.GetType(), "mykey", "Close();", true);
        }
    }
}
