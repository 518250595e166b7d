using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Polst.BusinessLogic.WebAPI;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// Turns the POLST form of an ePOLST submission (ep_registryform) into a registry POLST form.
    /// </summary>
    public class ERegistryFormProvider
    {
        /// <summary>
        /// Makes a Pending POLST form for the participant from the submission's form data; the
        /// submission's PDF becomes the form's scanned form. The submission is marked Pending, with
        /// the participant (and its registry id) and the new form recorded on it. Returns the new
        /// form's id; the id of the form made before when one was already made from this
        /// submission; null when the submission holds no form.
        /// </summary>
        public int? CreateNewPendingFormForEParticipantMatch(int participantId, int eParticipantId)
        {
            DataTable table = PolstDb.Fill(
                "SELECT ep.eparticipantid, ep.submissionsubstatusid, ep.submitteddate, rf.*, " +
                "(SELECT registryid FROM participant WHERE participantid = @participantid) AS registryid " +
                "FROM ep_participant ep " +
                "LEFT JOIN LATERAL (SELECT * FROM ep_registryform r WHERE r.eparticipantid = ep.eparticipantid " +
                " ORDER BY r.eregistryformid DESC LIMIT 1) rf ON true " +
                "WHERE ep.eparticipantid = @eparticipantid",
                PolstDb.Param("participantid", participantId),
                PolstDb.Param("eparticipantid", eParticipantId));
            if (table.Rows.Count == 0)
            {
                throw new ArgumentException("There is no ePOLST submission with id " + eParticipantId + ".", "eParticipantId");
            }
            DataRow row = table.Rows[0];
            string registryId = PolstDb.Value<string>(row, "registryid");
            if (registryId == null)
            {
                throw new ArgumentException("There is no participant with id " + participantId + ".", "participantId");
            }
            if (row.IsNull("eregistryformid"))
            {
                return null;
            }
            int? madeBefore = PolstDb.Value<int?>(row, "actualpolstformid");
            if (madeBefore.HasValue)
            {
                return madeBefore;
            }

            int eRegistryFormId = PolstDb.Value<int>(row, "eregistryformid");
            DateTime submittedDate = PolstDb.Value<DateTime>(row, "submitteddate");
            User currentUser = Pages.SessionVars.CurrentUser;

            POLSTForm form = new POLSTForm();
            form.ParticipantId = participantId;
            form.FormStatus = POLSTForm.Registry_Form_Status.Pending;
            PolstFormMapper.FormDataFromRow(form, row);
            form.DateReceived = PolstDb.Value<DateTime?>(row, "datereceived") ?? submittedDate;
            // polstform needs a signing date; a submission without one counts from its receipt.
            form.SigningPhysDate = PolstDb.Value<DateTime?>(row, "signingphysdate") ?? form.DateReceived;
            form.Sender = new PolstFormSender();
            form.ROIIds = GetROIIds(eRegistryFormId);
            form.CreatedBy = currentUser;
            form.CreatedDate = DateTime.Now;

            ScannedFormProvider scannedFormProvider = new ScannedFormProvider();
            ScannedForm scannedForm = null;
            int? eScannedFormId = PolstDb.Value<int?>(row, "escannedformid");
            if (eScannedFormId.HasValue)
            {
                EScannedFormWithContent pdf = new EScannedFormProvider().GetEScannedFormWithContent(eScannedFormId.Value);
                if (pdf != null)
                {
                    // Scanned forms keep their file name without the extension (ViewDocument adds ".pdf").
                    string fileName = Path.GetFileNameWithoutExtension(pdf.FileName ?? string.Empty);
                    if (fileName.Length == 0)
                    {
                        fileName = "ePOLST " + eParticipantId;
                    }
                    scannedForm = scannedFormProvider.AddScannedForm(fileName, pdf.Form, pdf.ContentType ?? "application/pdf",
                        pdf.Form.Length, currentUser, DateTime.Now, ScannedForm.FormStatus.Assigned);
                }
            }
            form.ScannedForm = scannedForm;

            try
            {
                new PolstFormProvider().AddPolstForm(ref form, true);
            }
            catch
            {
                if (scannedForm != null)
                {
                    scannedFormProvider.DeleteScannedForm(scannedForm.ScannedFormId);
                }
                throw;
            }

            new EParticipantProvider().UpdateEParticipantStatus(eParticipantId,
                (int)Polst.BusinessLogic.WebAPI.Model.EParticipant.ParticipantStatus.Pending,
                PolstDb.Value<int?>(row, "submissionsubstatusid"), participantId, form.PolstFormId, null,
                participantId, registryId);
            return form.PolstFormId;
        }

        private static List<int> GetROIIds(int eRegistryFormId)
        {
            DataTable table = PolstDb.Fill(
                "SELECT roiid FROM ep_registryform_roi WHERE eregistryformid = @id ORDER BY roiid",
                PolstDb.Param("id", eRegistryFormId));
            List<int> ids = new List<int>();
            foreach (DataRow row in table.Rows)
            {
                ids.Add(PolstDb.Value<int>(row, "roiid"));
            }
            return ids;
        }
    }
}
