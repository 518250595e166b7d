using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Npgsql;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// Reads POLST forms (polstform table with its lookups, ROI boxes, scanned form and users)
    /// into POLSTForm objects. The one place where polstform's columns are mapped to the model, for
    /// ParticipantProvider and PolstFormProvider alike.
    /// Conventions of the mapping (writers follow them too): lookup ids the form leaves unanswered
    /// are -1; ScannedForm is never null (ScannedFormId 0 and an empty FileName when the form has
    /// no scanned form, to be written as NULL); Sender is never null; ArchivedReasonId 0 and
    /// ArchivedBy Guid.Empty stand for NULL; DateReceived, ArchivedDate and ModifiedDate are
    /// DateTime.MinValue when NULL; CreatedBy is never null (a user with empty names when the
    /// creator is unknown), ModifiedBy is null until the form is modified.
    /// </summary>
    internal static class PolstFormMapper
    {
        /// <summary>
        /// The query PolstFormFromRow reads (polstform f with its lookups); add a WHERE clause and
        /// an ORDER BY.
        /// </summary>
        internal const string SelectForms =
            "SELECT f.*, "
            + "rs.rformstatus AS formstatusname, "
            + "sr.signaturerelationship AS signerrelation, "
            + "ht.hcptitle AS hcpfillertitle, "
            + "ct.cert AS signingphyscert, "
            + "ar.rfarchivedreason AS archivedreason, "
            + "sf.scannedformid AS sf_scannedformid, sf.filename AS sf_filename, "
            + "cu.userid AS cu_userid, cu.username AS cu_username, cu.firstname AS cu_firstname, cu.lastname AS cu_lastname, cu.role AS cu_role, "
            + "mu.userid AS mu_userid, mu.username AS mu_username, mu.firstname AS mu_firstname, mu.lastname AS mu_lastname, mu.role AS mu_role, "
            + "au.username AS au_username "
            + "FROM polstform f "
            + "JOIN registryformstatus rs ON rs.rformstatusid = f.rformstatusid "
            + "LEFT JOIN signaturerelationship sr ON sr.signaturerelationshipid = f.signerrelationid "
            + "LEFT JOIN hcptitle ht ON ht.hcptitleid = f.hcpfillertitleid "
            + "LEFT JOIN cert ct ON ct.certid = f.signingphyscertid "
            + "LEFT JOIN rfarchivedreason ar ON ar.rfarchivedreasonid = f.archivedreasonid "
            + "LEFT JOIN scannedform sf ON sf.scannedformid = f.scannedformid "
            + "LEFT JOIN users cu ON cu.userid = f.createdby "
            + "LEFT JOIN users mu ON mu.userid = f.modifiedby "
            + "LEFT JOIN users au ON au.userid = f.archivedby ";

        /// <summary>
        /// The forms that the WHERE clause selects (columns of polstform as f.*), with their ROI
        /// ids, newest signing date first.
        /// </summary>
        internal static List<POLSTForm> LoadForms(NpgsqlConnection connection, string where, params NpgsqlParameter[] parameters)
        {
            DataTable table = new DataTable();
            using (NpgsqlCommand command = PolstDb.CreateCommand(connection,
                SelectForms + where + " ORDER BY f.signingphysdate DESC, f.polstformid DESC", parameters))
            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
            {
                adapter.Fill(table);
            }

            List<POLSTForm> forms = new List<POLSTForm>();
            foreach (DataRow row in table.Rows)
            {
                forms.Add(PolstFormFromRow(row));
            }
            LoadROIIds(connection, forms);
            return forms;
        }

        /// <summary>
        /// A form from a row of SelectForms (ROIIds left empty: LoadForms fills them).
        /// </summary>
        internal static POLSTForm PolstFormFromRow(DataRow r)
        {
            POLSTForm form = new POLSTForm();
            form.PolstFormId = PolstDb.Value<int>(r, "polstformid");
            form.ParticipantId = PolstDb.Value<int>(r, "participantid");
            form.FormStatus = PolstDb.Value<POLSTForm.Registry_Form_Status>(r, "rformstatusid");
            form.FormStatusName = PolstDb.Text(r, "formstatusname");
            form.ScannedForm = ScannedFormFromRow(r);
            FormDataFromRow(form, r);

            form.SignerRelation = PolstDb.Text(r, "signerrelation");
            form.HCPFillerTitle = PolstDb.Text(r, "hcpfillertitle");
            form.SigningPhysCert = PolstDb.Text(r, "signingphyscert");
            form.SigningPhysDate = PolstDb.Value<DateTime>(r, "signingphysdate");

            form.DateReceived = PolstDb.Value<DateTime>(r, "datereceived");
            form.NoSenderRequired = PolstDb.Value<bool>(r, "nosenderrequired");
            form.NoSignerInfo = PolstDb.Value<bool>(r, "nosignerinfo");
            form.Sender = new PolstFormSender
            {
                Name = PolstDb.Text(r, "sendername"),
                Address1 = PolstDb.Text(r, "senderaddress1"),
                Address2 = PolstDb.Text(r, "senderaddress2"),
                City = PolstDb.Text(r, "sendercity"),
                StateID = PolstDb.Text(r, "senderstateid"),
                Zip = PolstDb.Text(r, "senderzip"),
                Fax = PolstDb.Text(r, "senderfax"),
                Phone = PolstDb.Text(r, "senderphone"),
                Ext = PolstDb.Text(r, "senderext")
            };

            form.ArchivedReasonId = PolstDb.Value<int>(r, "archivedreasonid");
            form.ArchivedReason = PolstDb.Text(r, "archivedreason");
            form.ArchivedReasonNote = PolstDb.Text(r, "archivedreasonnote");
            form.ValidFormWhenArchived = PolstDb.Value<bool>(r, "validformwhenarchived");
            form.ArchivedBy = PolstDb.Value<Guid>(r, "archivedby");
            form.ArchivedByName = PolstDb.Text(r, "au_username");
            form.ArchivedDate = PolstDb.Value<DateTime>(r, "archiveddate");

            form.CreatedBy = UserFromRow(r, "cu_") ?? new User
            {
                UserID = PolstDb.Value<Guid>(r, "createdby"),
                Username = string.Empty,
                FirstName = string.Empty,
                LastName = string.Empty,
                Role = string.Empty
            };
            form.CreatedDate = PolstDb.Value<DateTime>(r, "createddate");
            form.ModifiedBy = UserFromRow(r, "mu_");
            form.ModifiedDate = PolstDb.Value<DateTime>(r, "modifieddate");
            form.ModifiedNote = PolstDb.Text(r, "modifiednote");
            return form;
        }

        /// <summary>
        /// The form's answers that polstform and an ePOLST submission's form (ep_registryform)
        /// both hold, by the same column names: version, sections A to D, signer, back page,
        /// signing physician (but the signing date) and the ROI note.
        /// </summary>
        internal static void FormDataFromRow(POLSTForm form, DataRow r)
        {
            form.RegistryFormVersionId = PolstDb.Value<POLSTForm.RegistryFormVersion>(r, "rformversionid");

            form.CPRId = PolstDb.Value<int>(r, "cprid");
            form.MedinterventionId = PolstDb.Value<int>(r, "medinterventionid");
            form.MedInterventionAdditionOrders = PolstDb.Text(r, "medinterventionadditionorders");
            form.AntibioticId = PolstDb.Value<int>(r, "antibioticid");
            form.AANId = PolstDb.Value<int>(r, "aanid");
            form.AANAdditionOrders = PolstDb.Text(r, "aanadditionorders");
            form.AdditionalInformation = PolstDb.Text(r, "additionalinformation");

            form.FormIsSigned = PolstDb.Value<bool>(r, "formissigned");
            form.SignerRelationId = PolstDb.Value<int>(r, "signerrelationid");
            form.SignerRelationDesc = PolstDb.Text(r, "signerrelationdesc");

            form.BackPageMissing = PolstDb.Value<bool>(r, "backpagemissing");
            form.FilledOutByHCP = PolstDb.Value<bool?>(r, "filledoutbyhcp");
            form.HCPFillerTitleId = PolstDb.Value<int>(r, "hcpfillertitleid");
            form.PCPIsSignerId = PolstDb.Value<POLSTForm.PCPIsSigner>(r, "pcpissignerid");

            form.SigningPhysName = PolstDb.Text(r, "signingphysname");
            form.SigningPhysCertId = PolstDb.Value<int?>(r, "signingphyscertid");
            form.SigningPhysLicenses = PolstDb.Text(r, "signingphyslicenses");
            form.SigningPhysLicenseExpireDate = PolstDb.Value<DateTime?>(r, "signingphyslicenseexpiredate");
            form.SigningPhysVerified = PolstDb.Value<bool>(r, "signingphysverified");

            form.ROOtherNote = PolstDb.Text(r, "rootthernote");
        }

        /// <summary>
        /// The user whose columns carry the prefix (prefix + userid, username, firstname, lastname,
        /// role); null when prefix + userid is NULL.
        /// </summary>
        internal static User UserFromRow(DataRow r, string prefix)
        {
            if (r.IsNull(prefix + "userid"))
            {
                return null;
            }
            return new User
            {
                UserID = PolstDb.Value<Guid>(r, prefix + "userid"),
                Username = PolstDb.Text(r, prefix + "username"),
                FirstName = PolstDb.Text(r, prefix + "firstname"),
                LastName = PolstDb.Text(r, prefix + "lastname"),
                Role = PolstDb.Text(r, prefix + "role")
            };
        }

        /// <summary>
        /// The scanned form (without content) from the sf_ columns of SelectForms.
        /// </summary>
        private static ScannedForm ScannedFormFromRow(DataRow r)
        {
            if (r.IsNull("sf_scannedformid"))
            {
                return new ScannedForm { ScannedFormId = 0, FileName = string.Empty };
            }
            return new ScannedForm
            {
                ScannedFormId = PolstDb.Value<int>(r, "sf_scannedformid"),
                FileName = PolstDb.Text(r, "sf_filename")
            };
        }

        /// <summary>
        /// Fills ROIIds of the forms from polstform_roi, in roi id order.
        /// </summary>
        private static void LoadROIIds(NpgsqlConnection connection, List<POLSTForm> forms)
        {
            if (forms.Count == 0)
            {
                return;
            }
            Dictionary<int, POLSTForm> byId = forms.ToDictionary(f => f.PolstFormId);
            using (NpgsqlCommand command = PolstDb.CreateCommand(connection,
                "SELECT polstformid, roiid FROM polstform_roi WHERE polstformid = ANY(@ids) ORDER BY polstformid, roiid",
                PolstDb.Param("ids", byId.Keys.ToArray())))
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    byId[reader.GetInt32(0)].ROIIds.Add(reader.GetInt32(1));
                }
            }
        }
    }
}
