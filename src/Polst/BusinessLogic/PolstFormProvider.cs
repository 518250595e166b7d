/*
 * Stores POLST forms in PostgreSQL through Npgsql and serves the lookup lists that the form pages
 * bind to. The list getters read through CacheProvider. ArchiveForm, UpdatePolstForm and
 * AddPolstForm each open one connection and one transaction, run their statements through the
 * private Execute helper, and commit once all their rows are written: the form row, plus its
 * polstform_roi rows and the scanned form's status for insert and update, plus a polstformupdate
 * history row for archive and update. FormParameters is the one mapping of form fields to columns
 * that insert and update share. Truncate keeps in-memory dates at the database's precision so that
 * FormHasChanged can compare them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Npgsql;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// Reads and writes POLST forms (polstform and its ROI rows and change history) and the form's
    /// lookup lists.
    /// </summary>
    public class PolstFormProvider
    {
        // CSS classes of the selected choice on the form pages (PolstForm2011's _RedClass etc.).
        public const string RedClass = "selectedRed";
        public const string BlueClass = "selectedBlue";
        public const string YellowClass = "selectedYellow";
        public const string GreenClass = "selectedGreen";

        /// <summary>
        /// The reasons a form can be archived: RFArchivedReasonID, RFArchivedReason, NotesRequired,
        /// ValidForm (the form stays valid for the date rule once archived) and Active.
        /// </summary>
        public DataTable GetPolstFormArchiveReasonList(bool activeOnly)
        {
            // The cached table always holds every reason, active or not; activeOnly only narrows
            // the table returned here.
            DataTable table = CacheProvider.GetTable(CacheProvider.ArchiveReasonTableKey, () => PolstDb.Fill(
                "SELECT rfarchivedreasonid, rfarchivedreason, notesrequired, validform, active " +
                "FROM rfarchivedreason ORDER BY rfarchivedreasonid"));
            if (activeOnly)
            {
                // Select returns a DataRow array, so rows can be removed from table.Rows while
                // looping over that array; removing them while enumerating table.Rows itself would
                // throw.
                foreach (DataRow row in table.Select("active = false"))
                {
                    table.Rows.Remove(row);
                }
            }
            return table;
        }

        /// <summary>
        /// The form statuses: rformstatusid, rformstatus.
        /// </summary>
        public DataTable GetRegistryFormStatusList()
        {
            // GetStatusName also reads this cached list to turn a status id into its display name.
            return CacheProvider.GetTable(CacheProvider.RegistryFormStatusTableKey,
                () => PolstDb.Fill("SELECT rformstatusid, rformstatus FROM registryformstatus ORDER BY rformstatusid"));
        }

        /// <summary>
        /// Section B choices: medinterventionid, medintervention, medinterventiondesc, active.
        /// </summary>
        public DataTable GetMedInterventionList()
        {
            return GetCachedList(CacheProvider.MedInterventionTableKey,
                "SELECT medinterventionid, medintervention, medinterventiondesc, active FROM medintervention ORDER BY medinterventionid");
        }

        /// <summary>
        /// Section A choices: cprid, cpr, active.
        /// </summary>
        public DataTable GetCPRList()
        {
            return GetCachedList(CacheProvider.CPRTableKey, "SELECT cprid, cpr, active FROM cpr ORDER BY cprid");
        }

        /// <summary>
        /// Antibiotics choices of the original form: antibioticid, antibiotic, active.
        /// </summary>
        public DataTable GetAntibioticsList()
        {
            return GetCachedList(CacheProvider.AntibioticsTableKey, "SELECT antibioticid, antibiotic, active FROM antibiotic ORDER BY antibioticid");
        }

        /// <summary>
        /// Artificially administered nutrition choices: aanutritionid, aanutrition, active.
        /// </summary>
        public DataTable GetAANList()
        {
            return GetCachedList(CacheProvider.AANTableKey, "SELECT aanutritionid, aanutrition, active FROM aanutrition ORDER BY aanutritionid");
        }

        /// <summary>
        /// "Primary care provider is the signer" choices: pcpissignerid, pcpissigner, Active.
        /// </summary>
        public DataTable GetPCPIsSignerList()
        {
            return GetCachedList(CacheProvider.PCPIsSignerTableKey, "SELECT pcpissignerid, pcpissigner, active FROM pcpissigner ORDER BY pcpissignerid");
        }

        /// <summary>
        /// Signing physician certifications: certid, cert, Active.
        /// </summary>
        public DataTable GetCertList()
        {
            // Unlike the other lists, these rows are sorted by certification name and not by id.
            return GetCachedList(CacheProvider.CertTableKey, "SELECT certid, cert, active FROM cert ORDER BY cert");
        }

        /// <summary>
        /// CSS class for the selected medical intervention or nutrition choice of the view page:
        /// 1 red, 2 yellow, 3 green, 4 blue; empty for any other id.
        /// </summary>
        public string GetDefaultClass(int id)
        {
            // For example, GetDefaultClass(2) returns "selectedYellow" and GetDefaultClass(5)
            // returns an empty string, so no highlight is shown.
            switch (id)
            {
                case 1:
                    return RedClass;
                case 2:
                    return YellowClass;
                case 3:
                    return GreenClass;
                case 4:
                    return BlueClass;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// CSS class for the selected CPR choice of the view page: 1 (attempt) green, 2 (do not
        /// attempt) red, 4 blue; empty for any other id.
        /// </summary>
        public string GetCPRSelectedClass(int id)
        {
            // Id 3 falls through to the default, so a CPR choice with id 3 is never highlighted.
            switch (id)
            {
                case 1:
                    return GreenClass;
                case 2:
                    return RedClass;
                case 4:
                    return BlueClass;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The forms of one status with their registrants, for the forms list: polstformid,
        /// participantid, registryid, lastname, firstname, birthdate (M/d/yyyy), rformversion,
        /// signingphysdate, datereceived, filename, createddate, createdbyname.
        /// </summary>
        public DataTable GetPolstFormsByStatus(int statusId)
        {
            // PostgreSQL's concat_ws skips NULL parts, so a missing birth day gives "3/1950" and
            // not "3//1950". The LEFT JOINs keep forms that have no scanned form or no creator;
            // their filename is NULL and createdbyname is empty.
            return PolstDb.Fill(
                "SELECT pf.polstformid, pf.participantid, p.registryid, p.lastname, p.firstname, " +
                "concat_ws('/', p.birthmonth, p.birthday, p.birthyear) AS birthdate, " +
                "v.rformversion, pf.signingphysdate, pf.datereceived, sf.filename, pf.createddate, " +
                "trim(concat_ws(' ', cu.firstname, cu.lastname)) AS createdbyname " +
                "FROM polstform pf " +
                "JOIN participant p ON p.participantid = pf.participantid " +
                "JOIN registryformversion v ON v.rformversionid = pf.rformversionid " +
                "LEFT JOIN scannedform sf ON sf.scannedformid = pf.scannedformid " +
                "LEFT JOIN users cu ON cu.userid = pf.createdby " +
                "WHERE pf.rformstatusid = @statusid ORDER BY pf.polstformid",
                PolstDb.Param("statusid", statusId));
        }

        /// <summary>
        /// Archives the form (its archive fields as set by the caller) and writes the update
        /// record. The form object gets the Archived status and its name.
        /// </summary>
        public void ArchiveForm(POLSTForm form, PolstFormUpdateRecord update)
        {
            // The current time is read and truncated once, so an unset archive date and an unset
            // update date get the same value.
            DateTime now = Truncate(DateTime.Now);
            // default(DateTime) marks a date the caller left unset; a date the caller did set is
            // truncated to the microsecond, as it will be read back.
            DateTime archivedDate = form.ArchivedDate == default(DateTime) ? now : Truncate(form.ArchivedDate);
            DateTime updateDate = update.UpdateDate == default(DateTime) ? now : Truncate(update.UpdateDate);

            using (NpgsqlConnection connection = PolstDb.Open())
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            {
                // Execute returns the number of affected rows, and a count of 0 means no row has
                // this id.
                int count = Execute(connection, transaction,
                    "UPDATE polstform SET rformstatusid = @status, archivedreasonid = @reasonid, archivedreasonnote = @note, " +
                    "validformwhenarchived = @valid, archivedby = @archivedby, archiveddate = @archiveddate, " +
                    "modifiedby = @modifiedby, modifieddate = @modifieddate, modifiednote = @modifiednote " +
                    "WHERE polstformid = @id",
                    PolstDb.Param("status", (int)POLSTForm.Registry_Form_Status.Archived),
                    PolstDb.Param("reasonid", form.ArchivedReasonId),
                    PolstDb.Param("note", form.ArchivedReasonNote ?? string.Empty),
                    PolstDb.Param("valid", form.ValidFormWhenArchived),
                    PolstDb.Param("archivedby", NullIfEmpty(form.ArchivedBy)),
                    PolstDb.Param("archiveddate", archivedDate),
                    PolstDb.Param("modifiedby", NullIfEmpty(update.UpdatedBy)),
                    PolstDb.Param("modifieddate", updateDate),
                    PolstDb.Param("modifiednote", update.UpdateNotes),
                    PolstDb.Param("id", form.PolstFormId));
                // The throw leaves the block before Commit, so disposing the transaction rolls
                // back the statement and the form object stays unchanged.
                if (count == 0)
                {
                    throw new InvalidOperationException("The POLST form " + form.PolstFormId + " does not exist.");
                }

                // The history row always records Archived as the new status, even when the form
                // was already archived.
                InsertUpdateRecord(connection, transaction, form.PolstFormId, POLSTForm.Registry_Form_Status.Archived, update, updateDate);
                transaction.Commit();
            }

            // The form object is changed only after the commit, so it matches what was stored.
            form.FormStatus = POLSTForm.Registry_Form_Status.Archived;
            form.FormStatusName = GetStatusName(form.FormStatus);
            form.ArchivedDate = archivedDate;
            // ModifiedDate gets the same truncated updateDate that was written, so a later
            // FormHasChanged on this object returns false.
            SetModified(form, update.UpdatedBy, updateDate, update.UpdateNotes);
        }

        /// <summary>
        /// Saves every field of the form, its ROI ids and sender, links its scanned form (status 2;
        /// a scanned form it no longer holds goes back to 1), sets modified by/date/note from the
        /// update record and writes that record (with the new status when the status changed).
        /// </summary>
        public void UpdatePolstForm(ref POLSTForm form, PolstFormUpdateRecord update)
        {
            // A default UpdateDate means "now". Either way the value is truncated, so the stored
            // date and the one kept on the object compare equal.
            DateTime updateDate = update.UpdateDate == default(DateTime) ? Truncate(DateTime.Now) : Truncate(update.UpdateDate);

            using (NpgsqlConnection connection = PolstDb.Open())
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            {
                int? oldStatus = null;
                int? oldScannedFormId = null;
                // FOR UPDATE locks the row until the transaction ends, so a concurrent update
                // waits. It also reads the old status and scanned form id before the UPDATE below
                // overwrites them.
                using (NpgsqlCommand command = PolstDb.CreateCommand(connection, transaction,
                    "SELECT rformstatusid, scannedformid FROM polstform WHERE polstformid = @id FOR UPDATE",
                    PolstDb.Param("id", form.PolstFormId)))
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    // A missing row throws before anything is written, and the transaction is then
                    // rolled back on dispose.
                    if (!reader.Read())
                    {
                        throw new InvalidOperationException("The POLST form " + form.PolstFormId + " does not exist.");
                    }
                    oldStatus = reader.GetInt32(0);
                    // A NULL scannedformid becomes null here and not 0, so LinkScannedForm can
                    // tell "held none" apart from a real id.
                    oldScannedFormId = reader.IsDBNull(1) ? (int?)null : reader.GetInt32(1);
                }

                List<NpgsqlParameter> parameters = FormParameters(form);
                parameters.Add(PolstDb.Param("modifiedby", NullIfEmpty(update.UpdatedBy)));
                parameters.Add(PolstDb.Param("modifieddate", updateDate));
                parameters.Add(PolstDb.Param("modifiednote", update.UpdateNotes));
                parameters.Add(PolstDb.Param("id", form.PolstFormId));
                // The SET list leaves out the archive and created columns, so those keep their
                // stored values. The archive entries in FormParameters are not referenced by this
                // statement.
                Execute(connection, transaction,
                    "UPDATE polstform SET participantid = @participantid, rformstatusid = @rformstatusid, rformversionid = @rformversionid, " +
                    "scannedformid = @scannedformid, cprid = @cprid, medinterventionid = @medinterventionid, " +
                    "medinterventionadditionorders = @medinterventionadditionorders, antibioticid = @antibioticid, aanid = @aanid, " +
                    "aanadditionorders = @aanadditionorders, additionalinformation = @additionalinformation, formissigned = @formissigned, " +
                    "signerrelationid = @signerrelationid, signerrelationdesc = @signerrelationdesc, backpagemissing = @backpagemissing, " +
                    "filledoutbyhcp = @filledoutbyhcp, hcpfillertitleid = @hcpfillertitleid, pcpissignerid = @pcpissignerid, " +
                    "signingphysname = @signingphysname, signingphyscertid = @signingphyscertid, signingphyslicenses = @signingphyslicenses, " +
                    "signingphyslicenseexpiredate = @signingphyslicenseexpiredate, signingphysdate = @signingphysdate, " +
                    "signingphysverified = @signingphysverified, rootthernote = @rootthernote, datereceived = @datereceived, " +
                    "nosenderrequired = @nosenderrequired, nosignerinfo = @nosignerinfo, sendername = @sendername, " +
                    "senderaddress1 = @senderaddress1, senderaddress2 = @senderaddress2, sendercity = @sendercity, " +
                    "senderstateid = @senderstateid, senderzip = @senderzip, senderfax = @senderfax, senderphone = @senderphone, " +
                    "senderext = @senderext, modifiedby = @modifiedby, modifieddate = @modifieddate, modifiednote = @modifiednote " +
                    "WHERE polstformid = @id",
                    parameters.ToArray());

                // ROI rows are replaced wholesale, so ids removed on the page disappear from
                // polstform_roi.
                SaveROIIds(connection, transaction, form);
                // This runs after the UPDATE, so the NOT EXISTS check in LinkScannedForm no longer
                // sees this form holding its old scanned form.
                LinkScannedForm(connection, transaction, form, oldScannedFormId);

                // A status named by the caller wins. Otherwise a change is detected: a stored
                // status of 1 with form.FormStatus 3 records 3, while equal statuses record NULL,
                // meaning no status change.
                POLSTForm.Registry_Form_Status? statusChangedTo = update.RFormStatusChangedTo;
                if (statusChangedTo == null && oldStatus != (int)form.FormStatus)
                {
                    statusChangedTo = form.FormStatus;
                }
                // A history row is written on every update, with or without a status change.
                InsertUpdateRecord(connection, transaction, form.PolstFormId, statusChangedTo, update, updateDate);
                transaction.Commit();
            }

            // Only the status name and the modified fields are refreshed on the caller's object;
            // everything else is already what was saved.
            form.FormStatusName = GetStatusName(form.FormStatus);
            SetModified(form, update.UpdatedBy, updateDate, update.UpdateNotes);
        }

        /// <summary>
        /// Inserts the form with its ROI ids and sender, links its scanned form (status 2) and sets
        /// PolstFormId. With addToCurrentParticipant the form is also added to the participant kept
        /// in the Session when it is the form's participant (the form page adds it itself).
        /// </summary>
        public void AddPolstForm(ref POLSTForm form, bool addToCurrentParticipant)
        {
            // An unset creation date becomes the current time. It is truncated next, like any
            // caller-supplied date, so it matches the stored value.
            if (form.CreatedDate == default(DateTime))
            {
                form.CreatedDate = DateTime.Now;
            }
            form.CreatedDate = Truncate(form.CreatedDate);
            if (form.ModifiedDate != default(DateTime))
            {
                // An unset modified date stays default here and is stored as NULL below.
                form.ModifiedDate = Truncate(form.ModifiedDate);
            }

            using (NpgsqlConnection connection = PolstDb.Open())
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            {
                List<NpgsqlParameter> parameters = FormParameters(form);
                // A missing CreatedBy user, or one whose UserID is Guid.Empty, is stored as NULL;
                // the same goes for ModifiedBy.
                parameters.Add(PolstDb.Param("createdby", form.CreatedBy == null ? null : NullIfEmpty(form.CreatedBy.UserID)));
                parameters.Add(PolstDb.Param("createddate", form.CreatedDate));
                parameters.Add(PolstDb.Param("modifiedby", form.ModifiedBy == null ? null : NullIfEmpty(form.ModifiedBy.UserID)));
                parameters.Add(PolstDb.Param("modifieddate", form.ModifiedDate == default(DateTime) ? (object)null : form.ModifiedDate));
                parameters.Add(PolstDb.Param("modifiednote", form.ModifiedNote));

                // Unlike the UPDATE, the INSERT uses every FormParameters entry, archive columns
                // included, so a form can be added already archived.
                using (NpgsqlCommand command = PolstDb.CreateCommand(connection, transaction,
                    "INSERT INTO polstform (participantid, rformstatusid, rformversionid, scannedformid, cprid, medinterventionid, " +
                    "medinterventionadditionorders, antibioticid, aanid, aanadditionorders, additionalinformation, formissigned, " +
                    "signerrelationid, signerrelationdesc, backpagemissing, filledoutbyhcp, hcpfillertitleid, pcpissignerid, " +
                    "signingphysname, signingphyscertid, signingphyslicenses, signingphyslicenseexpiredate, signingphysdate, " +
                    "signingphysverified, rootthernote, datereceived, nosenderrequired, nosignerinfo, sendername, senderaddress1, " +
                    "senderaddress2, sendercity, senderstateid, senderzip, senderfax, senderphone, senderext, archivedreasonid, " +
                    "archivedreasonnote, validformwhenarchived, archivedby, archiveddate, createdby, createddate, modifiedby, " +
                    "modifieddate, modifiednote) VALUES (@participantid, @rformstatusid, @rformversionid, @scannedformid, @cprid, " +
                    "@medinterventionid, @medinterventionadditionorders, @antibioticid, @aanid, @aanadditionorders, " +
                    "@additionalinformation, @formissigned, @signerrelationid, @signerrelationdesc, @backpagemissing, " +
                    "@filledoutbyhcp, @hcpfillertitleid, @pcpissignerid, @signingphysname, @signingphyscertid, " +
                    "@signingphyslicenses, @signingphyslicenseexpiredate, @signingphysdate, @signingphysverified, @rootthernote, " +
                    "@datereceived, @nosenderrequired, @nosignerinfo, @sendername, @senderaddress1, @senderaddress2, @sendercity, " +
                    "@senderstateid, @senderzip, @senderfax, @senderphone, @senderext, @archivedreasonid, @archivedreasonnote, " +
                    "@validformwhenarchived, @archivedby, @archiveddate, @createdby, @createddate, @modifiedby, @modifieddate, " +
                    "@modifiednote) RETURNING polstformid",
                    parameters.ToArray()))
                {
                    // RETURNING hands back the new id. It must be set before SaveROIIds and
                    // LinkScannedForm, which key their rows on it.
                    form.PolstFormId = Convert.ToInt32(command.ExecuteScalar());
                }

                // The DELETE inside SaveROIIds finds nothing for a new id; only the INSERTs matter
                // here.
                SaveROIIds(connection, transaction, form);
                // A new form held no scanned form before, so only the new one is set to Assigned.
                LinkScannedForm(connection, transaction, form, null);
                transaction.Commit();
            }

            form.FormStatusName = GetStatusName(form.FormStatus);

            // Outside a web request, or without a session, the form is stored but no in-memory
            // participant is touched.
            if (addToCurrentParticipant && HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                // A ref parameter cannot be captured by a lambda in C#, so the form is copied to a
                // local for the Any predicate.
                POLSTForm added = form;
                Participant current = HttpContext.Current.Session[ParticipantProvider.CurrentParticipantKey] as Participant;
                // The id check keeps the form from being listed twice if the participant already
                // has it, and it goes only to the participant whose id it carries.
                if (current != null && current.ParticipantID == added.ParticipantId
                    && !current.POLSTForms.Any(f => f.PolstFormId == added.PolstFormId))
                {
                    current.POLSTForms.Add(added);
                }
            }
        }

        /// <summary>
        /// True when no POLST form other than polstFormId holds the scanned form.
        /// </summary>
        public bool ScannedFormIsAvailable(int scannedFormId, int polstFormId)
        {
            // PostgreSQL's count(*) is a bigint, so the scalar is converted to Int64 and not
            // Int32.
            object count = PolstDb.Scalar(
                "SELECT count(*) FROM polstform WHERE scannedformid = @scannedformid AND polstformid <> @polstformid",
                PolstDb.Param("scannedformid", scannedFormId),
                PolstDb.Param("polstformid", polstFormId));
            return Convert.ToInt64(count) == 0;
        }

        /// <summary>
        /// True when the stored form was saved by someone since the given copy was read (its
        /// modified date differs from the copy's), or when it no longer exists. A form not yet
        /// saved (id 0 or less) has not changed.
        /// </summary>
        public bool FormHasChanged(POLSTForm form)
        {
            // A null form or an unsaved one (id 0 or less) returns false without a query.
            if (form == null || form.PolstFormId <= 0)
            {
                return false;
            }

            // Only modifieddate is read; it serves as the row's version stamp.
            DataTable table = PolstDb.Fill("SELECT modifieddate FROM polstform WHERE polstformid = @id",
                PolstDb.Param("id", form.PolstFormId));
            // A deleted form counts as changed, so a caller holding a stale copy does not save
            // over a missing row.
            if (table.Rows.Count == 0)
            {
                return true;
            }

            // A NULL modifieddate means no update has stored a date yet.
            DateTime? stored = PolstDb.Value<DateTime?>(table.Rows[0], "modifieddate");
            if (stored == null)
            {
                // Never saved since it was created, so nobody can have changed it.
                return false;
            }
            // Both sides are truncated to the microsecond. A copy whose ModifiedDate was never set
            // (default) reports a change as soon as the stored date is non-NULL.
            return Truncate(stored.Value) != Truncate(form.ModifiedDate);
        }

        /// <summary>
        /// Sets the URL that the form page's Cancel button goes to (its CommandArgument): the view
        /// of the form being edited; for a new form the registrant page when it came from an ePOLST
        /// submission or the participant has no form yet, else the view of the newest form.
        /// </summary>
        public void ConfigurePolstFormCancelButton(Button button, HttpRequest request, int polstFormId, Participant participant)
        {
            string url;
            // A null request is treated like a request without rid and epid.
            string rid = request == null ? null : request.Params["rid"];
            string epid = request == null ? null : request.Params["epid"];
            // Without a participant, -1 goes into the pid query value.
            int participantId = participant == null ? -1 : participant.ParticipantID;

            POLSTForm newest = null;
            if (participant != null && participant.POLSTForms != null)
            {
                // The highest PolstFormId is taken as the newest form. With forms 5 and 9, newest
                // is 9.
                newest = participant.POLSTForms.OrderByDescending(f => f.PolstFormId).FirstOrDefault();
            }

            // An existing form cancels back to its own view page, and only this branch carries rid
            // along.
            if (polstFormId > 0)
            {
                url = "~/apps/Forms/PolstFormView2011.aspx?rfid=" + polstFormId + "&pid=" + participantId;
                if (rid != null)
                {
                    url += "&rid=" + HttpUtility.UrlEncode(rid);
                }
            }
            else if (epid != null || newest == null)
            {
                // An ePOLST submission, or a participant with no forms, returns to the registrant
                // page. For example, a new form with epid=7 gives Registrant.aspx?pid=…&epid=7.
                url = "~/apps/forms/Registrant.aspx?pid=" + participantId;
                if (epid != null)
                {
                    url += "&epid=" + HttpUtility.UrlEncode(epid);
                }
            }
            else
            {
                // A new form for a participant with forms 5 and 9, and no epid, cancels to the
                // view of form 9.
                url = "~/apps/Forms/PolstFormView2011.aspx?rfid=" + newest.PolstFormId + "&pid=" + participantId;
            }

            // The button itself does nothing with the URL; it is only stored as CommandArgument
            // for the page's command handler.
            button.CommandArgument = url;
        }

        /// <summary>
        /// Builds the parameters shared by AddPolstForm and UpdatePolstForm, one per column, named
        /// to match the placeholders in both SQL strings. Each caller appends its own created,
        /// modified and id parameters. Default dates and a zero or negative ArchivedReasonId become
        /// NULL, and a form without a Sender gets NULL in every sender column.
        /// </summary>
        private static List<NpgsqlParameter> FormParameters(POLSTForm form)
        {
            // The sender is read once so that every sender column comes from the same object.
            PolstFormSender sender = form.Sender;
            // DateReceived and ArchivedDate left at default(DateTime) are stored as NULL, not as
            // year 1.
            return new List<NpgsqlParameter>
            {
                PolstDb.Param("participantid", form.ParticipantId),
                PolstDb.Param("rformstatusid", (int)form.FormStatus),
                PolstDb.Param("rformversionid", (int)form.RegistryFormVersionId),
                PolstDb.Param("scannedformid", ScannedFormIdOf(form)),
                PolstDb.Param("cprid", form.CPRId),
                PolstDb.Param("medinterventionid", form.MedinterventionId),
                PolstDb.Param("medinterventionadditionorders", form.MedInterventionAdditionOrders),
                PolstDb.Param("antibioticid", form.AntibioticId),
                PolstDb.Param("aanid", form.AANId),
                PolstDb.Param("aanadditionorders", form.AANAdditionOrders),
                PolstDb.Param("additionalinformation", form.AdditionalInformation),
                PolstDb.Param("formissigned", form.FormIsSigned),
                PolstDb.Param("signerrelationid", form.SignerRelationId),
                PolstDb.Param("signerrelationdesc", form.SignerRelationDesc),
                PolstDb.Param("backpagemissing", form.BackPageMissing),
                PolstDb.Param("filledoutbyhcp", form.FilledOutByHCP),
                PolstDb.Param("hcpfillertitleid", form.HCPFillerTitleId),
                PolstDb.Param("pcpissignerid", (int)form.PCPIsSignerId),
                PolstDb.Param("signingphysname", form.SigningPhysName),
                PolstDb.Param("signingphyscertid", form.SigningPhysCertId),
                PolstDb.Param("signingphyslicenses", form.SigningPhysLicenses),
                PolstDb.Param("signingphyslicenseexpiredate", form.SigningPhysLicenseExpireDate),
                PolstDb.Param("signingphysdate", form.SigningPhysDate),
                PolstDb.Param("signingphysverified", form.SigningPhysVerified),
                PolstDb.Param("rootthernote", form.ROOtherNote),
                PolstDb.Param("datereceived", form.DateReceived == default(DateTime) ? (object)null : form.DateReceived),
                PolstDb.Param("nosenderrequired", form.NoSenderRequired),
                PolstDb.Param("nosignerinfo", form.NoSignerInfo),
                PolstDb.Param("sendername", sender == null ? null : sender.Name),
                PolstDb.Param("senderaddress1", sender == null ? null : sender.Address1),
                PolstDb.Param("senderaddress2", sender == null ? null : sender.Address2),
                PolstDb.Param("sendercity", sender == null ? null : sender.City),
                PolstDb.Param("senderstateid", sender == null ? null : sender.StateID),
                PolstDb.Param("senderzip", sender == null ? null : sender.Zip),
                PolstDb.Param("senderfax", sender == null ? null : sender.Fax),
                PolstDb.Param("senderphone", sender == null ? null : sender.Phone),
                PolstDb.Param("senderext", sender == null ? null : sender.Ext),
                PolstDb.Param("archivedreasonid", form.ArchivedReasonId > 0 ? (object)form.ArchivedReasonId : null),
                PolstDb.Param("archivedreasonnote", form.ArchivedReasonNote),
                PolstDb.Param("validformwhenarchived", form.ValidFormWhenArchived),
                PolstDb.Param("archivedby", NullIfEmpty(form.ArchivedBy)),
                PolstDb.Param("archiveddate", form.ArchivedDate == default(DateTime) ? (object)null : form.ArchivedDate)
            };
        }

        /// <summary>
        /// The id of the form's scanned form; null when it has none (no object, or id 0 as
        /// PolstFormMapper reads a NULL).
        /// </summary>
        private static int? ScannedFormIdOf(POLSTForm form)
        {
            // An id of 0 or less is treated as "none", so a form mapped from a NULL column
            // round-trips back to NULL.
            if (form.ScannedForm == null || form.ScannedForm.ScannedFormId <= 0)
            {
                return null;
            }
            return form.ScannedForm.ScannedFormId;
        }

        private static void SaveROIIds(NpgsqlConnection connection, NpgsqlTransaction transaction, POLSTForm form)
        {
            // Existing ROI rows are deleted first and the current set is then inserted, so this
            // gives the same result when called on insert or on update.
            Execute(connection, transaction, "DELETE FROM polstform_roi WHERE polstformid = @id", PolstDb.Param("id", form.PolstFormId));
            if (form.ROIIds == null)
            {
                return;
            }
            // Distinct keeps one row per id, so ROIIds of [3, 3, 5] insert 3 and 5 once each.
            foreach (int roiId in form.ROIIds.Distinct())
            {
                Execute(connection, transaction, "INSERT INTO polstform_roi (polstformid, roiid) VALUES (@id, @roiid)",
                    PolstDb.Param("id", form.PolstFormId), PolstDb.Param("roiid", roiId));
            }
        }

        /// <summary>
        /// The form's scanned form gets status 2 (on a form); the one it held before, if another,
        /// goes back to 1 unless some other form holds it.
        /// </summary>
        private static void LinkScannedForm(NpgsqlConnection connection, NpgsqlTransaction transaction, POLSTForm form, int? oldScannedFormId)
        {
            // Marking the new scanned form Assigned is repeated even when it has not changed; this
            // is harmless.
            int? newScannedFormId = ScannedFormIdOf(form);
            if (newScannedFormId != null)
            {
                Execute(connection, transaction, "UPDATE scannedform SET scannedformstatusid = @status WHERE scannedformid = @id",
                    PolstDb.Param("status", (int)ScannedForm.FormStatus.Assigned), PolstDb.Param("id", newScannedFormId.Value));
            }
            // Nothing is released when there was no old form, or when the form still holds the
            // same one.
            if (oldScannedFormId != null && oldScannedFormId != newScannedFormId)
            {
                // The NOT EXISTS guard keeps a scanned form Assigned while any other polstform row
                // still points to it.
                Execute(connection, transaction,
                    "UPDATE scannedform SET scannedformstatusid = @status WHERE scannedformid = @id " +
                    "AND NOT EXISTS (SELECT 1 FROM polstform WHERE scannedformid = @id)",
                    PolstDb.Param("status", (int)ScannedForm.FormStatus.New), PolstDb.Param("id", oldScannedFormId.Value));
            }
        }

        private static void InsertUpdateRecord(NpgsqlConnection connection, NpgsqlTransaction transaction, int polstFormId,
            POLSTForm.Registry_Form_Status? statusChangedTo, PolstFormUpdateRecord update, DateTime updateDate)
        {
            // rformstatuschangedto is NULL when the update did not change the status, so the
            // history tells status changes from plain edits.
            Execute(connection, transaction,
                "INSERT INTO polstformupdate (polstformid, rformstatuschangedto, updatedate, updatedby, updatedbyname, updatenotes) " +
                "VALUES (@id, @status, @updatedate, @updatedby, @updatedbyname, @updatenotes)",
                PolstDb.Param("id", polstFormId),
                PolstDb.Param("status", statusChangedTo == null ? (object)null : (int)statusChangedTo.Value),
                PolstDb.Param("updatedate", updateDate),
                PolstDb.Param("updatedby", NullIfEmpty(update.UpdatedBy)),
                PolstDb.Param("updatedbyname", update.UpdatedByName),
                PolstDb.Param("updatenotes", update.UpdateNotes));
        }

        /// <summary>
        /// Runs one statement on the caller's connection and transaction and returns the affected
        /// row count, which ArchiveForm uses to detect a missing form.
        /// </summary>
        private static int Execute(NpgsqlConnection connection, NpgsqlTransaction transaction, string sql, params NpgsqlParameter[] parameters)
        {
            using (NpgsqlCommand command = PolstDb.CreateCommand(connection, transaction, sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        private static void SetModified(POLSTForm form, Guid userId, DateTime date, string note)
        {
            // Guid.Empty skips the user lookup and leaves ModifiedBy as it was.
            if (userId != Guid.Empty)
            {
                // If the lookup finds no user, the previous ModifiedBy is kept rather than
                // cleared.
                form.ModifiedBy = new UserProvider().GetUser(userId) ?? form.ModifiedBy;
            }
            form.ModifiedDate = date;
            // A null note becomes an empty string on the object, though the database row was given
            // the null value as passed.
            form.ModifiedNote = note ?? string.Empty;
        }

        private string GetStatusName(POLSTForm.Registry_Form_Status status)
        {
            // The lookup goes through the cached status list, so naming a status does not query
            // the database each time.
            DataRow row = GetRegistryFormStatusList().Rows.Cast<DataRow>()
                .FirstOrDefault(r => Convert.ToInt32(r["rformstatusid"]) == (int)status);
            // An id missing from the list yields an empty name.
            return row == null ? string.Empty : row["rformstatus"].ToString();
        }

        private static object NullIfEmpty(Guid id)
        {
            // Guid.Empty is stored as a database NULL instead of an all-zero id.
            return id == Guid.Empty ? (object)null : id;
        }

        /// <summary>
        /// The date to the microsecond, as PostgreSQL keeps it, so that a saved date and the one read
        /// back compare equal.
        /// </summary>
        private static DateTime Truncate(DateTime date)
        {
            // A tick is 100 ns, so dropping Ticks % 10 keeps whole microseconds; for example,
            // 1234567 ticks become 1234560. The Kind is preserved.
            return new DateTime(date.Ticks - date.Ticks % 10, date.Kind);
        }

        /// <summary>
        /// A lookup list read once and kept in the application cache (CacheProvider's
        /// ClearPolstDBListCache drops it); each caller gets its own copy, so filters set on its
        /// DefaultView stay with that caller.
        /// </summary>
        private static DataTable GetCachedList(string key, string sql)
        {
            // The fill delegate is passed to CacheProvider, which decides when the query runs.
            return CacheProvider.GetTable(key, () => PolstDb.Fill(sql));
        }
    }
}
