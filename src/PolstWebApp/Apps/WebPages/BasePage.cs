using System;
using System.Linq;
using System.Web.UI;
using Polst.BusinessLogic;
using Polst.BusinessLogic.WebAPI;
using Polst.Model;

namespace PolstWebApp.Apps.WebPages
{
    /// <summary>
    /// Base of the pages that work on one participant. The participant named by the query string
    /// (pid, else the ePOLST submission's person by epid) is loaded before the page's Page_Load:
    /// fresh on a first request, and from the Session's copy on a postback.
    /// </summary>
    public class BasePage : Page
    {
        protected Participant objParticipant;

        protected override void OnLoad(EventArgs e)
        {
            int pid;
            int epid;
            if (int.TryParse(Request.Params["pid"], out pid))
            {
                Participant current = Session[ParticipantProvider.CurrentParticipantKey] as Participant;
                if (IsPostBack && current != null && current.ParticipantID == pid)
                    objParticipant = current;
                else
                    objParticipant = new ParticipantProvider().GetParticipant(pid);
            }
            else if (int.TryParse(Request.Params["epid"], out epid))
            {
                objParticipant = new EParticipantProvider().GetParticipantFromEParticipant(epid);
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Sends the user to the view page that fits the version of the participant's form.
        /// </summary>
        protected void RedirectToPolstFormView(Participant participant, int polstFormId)
        {
            POLSTForm form = participant.POLSTForms.FirstOrDefault(f => f.PolstFormId == polstFormId);
            if (form != null && form.RegistryFormVersionId == POLSTForm.RegistryFormVersion.Original)
                Response.Redirect("~/apps/forms/PolstFormView.aspx?rfid=" + polstFormId + "&pid=" + participant.ParticipantID + "&rid=1", true);
            else
                Response.Redirect("~/apps/Forms/PolstFormView2011.aspx?rfid=" + polstFormId + "&pid=" + participant.ParticipantID + "&rid=1", true);
        }

        protected bool ParticipantHasPendingForm()
        {
            return objParticipant != null
                && objParticipant.POLSTForms.Any(f => f.FormStatus == POLSTForm.Registry_Form_Status.Pending);
        }
    }
}
