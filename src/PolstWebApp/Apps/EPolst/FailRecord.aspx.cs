/*
 * Marks an e-participant submission as failed from a popup form. On submit, the record named by
 * the epid request parameter is loaded. Only if it is in Uploaded status are its existing error
 * texts gathered and the typed note added. The status is then set to Failure, with the sub-status,
 * participant id and form id passed through as they were. The page then closes via client script;
 * otherwise a message label is shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Polst.BusinessLogic.WebAPI;
using WebAPIModel = Polst.BusinessLogic.WebAPI.Model;

namespace PolstWebApp.Apps.EPolst
{
    public partial class FailRecord : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
                if (!Page.IsValid) return;
                EParticipantProvider EProvider = new EParticipantProvider();
                WebAPIModel.EParticipant EParticipant = EProvider.GetEPParticipant(int.Parse(Request.Params["epid"]));

                // Records in any other status are left unchanged, and only the message label is
                // shown.
                if (EParticipant.SubmissionStatus.Id == (int)Polst.Model.EParticipant.EPolstStatus.Uploaded)
                {
                    List<string> lstErrors = new List<string>();
                    if (EParticipant.Errors != null && EParticipant.Errors.Any())
                    {
                        lstErrors.AddRange(EParticipant.Errors.Select(r => r.error));

                    }
                    int? actualPolstFormId = null;

                    if (EParticipant.RegistryForm != null)
                    {
                        actualPolstFormId = EParticipant.RegistryForm.ActualPolstFormId;

                    }

                    // The note goes after the prior errors, e.g. two stored errors plus the note
                    // give a list of three, with the note last.
                    lstErrors.Add(txtNote.Text);
                    EProvider.UpdateEParticipantStatus(EParticipant.Id, (int)Polst.DataService.tbl_EP_SubmissionStatus.SubmissionStatusType.Failure, EParticipant.SubmissionSubStatus?.Id, EParticipant.ActualParticipantId, actualPolstFormId, lstErrors);
                    ClientScript.RegisterStartupScript(this.Page.GetType(), "mykey", "CloseAndRedirect(null);", true);
                }
                else
                {
                    lblMessage.Visible = true;
                }
            
    }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            ClientScript.RegisterStartupScript(this.Page.GetType(), "mykey", "CloseAndRebind(null);", true);

        }
    }
}
