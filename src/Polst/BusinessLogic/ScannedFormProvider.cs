using System;
using System.Data;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// Uploaded scans of paper POLST forms (scannedform). Status 1: on no POLST form yet; 2: on a
    /// POLST form.
    /// </summary>
    public class ScannedFormProvider
    {
        /// <summary>
        /// The scanned form without its content; null when there is none with this id.
        /// </summary>
        public ScannedForm GetScannedForm(int scannedFormId)
        {
            DataTable table = PolstDb.Fill(
                "SELECT scannedformid, filename FROM scannedform WHERE scannedformid = @id",
                PolstDb.Param("id", scannedFormId));
            if (table.Rows.Count == 0)
            {
                return null;
            }
            DataRow row = table.Rows[0];
            return new ScannedForm
            {
                ScannedFormId = PolstDb.Value<int>(row, "scannedformid"),
                FileName = PolstDb.Value<string>(row, "filename")
            };
        }

        /// <summary>
        /// The file's bytes; null when there is no scanned form with this id.
        /// </summary>
        public byte[] GetScannedFormContent(int scannedFormId)
        {
            DataTable table = PolstDb.Fill("SELECT content FROM scannedform WHERE scannedformid = @id",
                PolstDb.Param("id", scannedFormId));
            if (table.Rows.Count == 0)
            {
                return null;
            }
            return PolstDb.Value<byte[]>(table.Rows[0], "content") ?? new byte[0];
        }

        /// <summary>
        /// Deletes a scanned form that is on no POLST form.
        /// </summary>
        public void DeleteScannedForm(int scannedFormId)
        {
            object used = PolstDb.Scalar("SELECT count(*) FROM polstform WHERE scannedformid = @id", PolstDb.Param("id", scannedFormId));
            if (Convert.ToInt64(used) > 0)
            {
                throw new InvalidOperationException("The scanned form is on a POLST form and can not be deleted.");
            }
            PolstDb.Execute("DELETE FROM scannedform WHERE scannedformid = @id", PolstDb.Param("id", scannedFormId));
        }

        /// <summary>
        /// The scanned forms of a status by file name, columns as SelectScannedForms.
        /// </summary>
        public DataTable GetScannedForms(ScannedForm.FormStatus status)
        {
            return SelectScannedForms((int)status, "sf.filename, sf.scannedformid");
        }

        /// <summary>
        /// The scanned forms grid's select method (status 1: new, 2: on a POLST form), columns as
        /// SelectScannedForms, in upload order.
        /// </summary>
        public DataTable GetScannedFormsByStatus(int status)
        {
            return SelectScannedForms(status, "sf.scannedformid");
        }

        /// <summary>
        /// Stores an uploaded file and returns it with its new id.
        /// </summary>
        public ScannedForm AddScannedForm(string fileName, byte[] data, string contentType, int contentLength, User uploadedBy,
            DateTime uploadedDate, ScannedForm.FormStatus status)
        {
            byte[] content = data ?? new byte[0];

            ScannedForm form = new ScannedForm
            {
                FileName = fileName
            };

            object id = PolstDb.Scalar(
                "INSERT INTO scannedform (filename, contenttype, contentlength, content, scannedformstatusid, uploadedby, uploadeddate) " +
                "VALUES (@filename, @contenttype, @contentlength, @content, @status, @uploadedby, @uploadeddate) RETURNING scannedformid",
                PolstDb.Param("filename", fileName),
                PolstDb.Param("contenttype", contentType),
                PolstDb.Param("contentlength", contentLength),
                PolstDb.Param("content", content),
                PolstDb.Param("status", (int)status),
                PolstDb.Param("uploadedby", uploadedBy == null || uploadedBy.UserID == Guid.Empty ? (object)null : uploadedBy.UserID),
                PolstDb.Param("uploadeddate", uploadedDate));
            form.ScannedFormId = Convert.ToInt32(id);
            return form;
        }

        /// <summary>
        /// The scanned forms of a status in the given order: ScannedFormID, FileName,
        /// UploadedByName, UploadedDate, and for a form on a POLST form its RegistryID and
        /// ParticipantName.
        /// </summary>
        private static DataTable SelectScannedForms(int status, string orderBy)
        {
            return PolstDb.Fill(
                "SELECT sf.scannedformid, sf.filename, trim(concat_ws(' ', u.firstname, u.lastname)) AS uploadedbyname, " +
                "sf.uploadeddate, p.registryid, trim(concat_ws(', ', p.lastname, p.firstname)) AS participantname " +
                "FROM scannedform sf " +
                "LEFT JOIN users u ON u.userid = sf.uploadedby " +
                "LEFT JOIN LATERAL (SELECT participantid FROM polstform WHERE scannedformid = sf.scannedformid " +
                "ORDER BY polstformid DESC LIMIT 1) pf ON true " +
                "LEFT JOIN participant p ON p.participantid = pf.participantid " +
                "WHERE sf.scannedformstatusid = @status ORDER BY " + orderBy,
                PolstDb.Param("status", status));
        }
    }
}
