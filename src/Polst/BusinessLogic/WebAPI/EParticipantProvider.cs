/*
 * Reads ePOLST submissions from ep_participant and its side tables, and writes back what the
 * registry did with them. GetEPParticipant loads the submission row, then calls
 * GetEParticipantErrors and GetRegistryForm, each with its own query. GetEParticipantsForManage
 * builds the list view in one query. GetParticipantFromEParticipant turns a submission into an
 * unsaved Participant through ParticipantProvider.PersonFromRow. UpdateEParticipantStatus makes
 * all its writes in one transaction, so the status, the matched participant, the form link and the
 * errors change together or not at all.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using Polst.BusinessLogic.WebAPI.Model;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic.WebAPI
{
    /// <summary>
    /// Reads the ePOLST submissions (ep_participant with its errors, form and PDF) and records
    /// what the registry did with them. Submissions themselves arrive from the ePOLST system.
    /// </summary>
    public class EParticipantProvider
    {
        /// <summary>
        /// The submission with its status, sub-status, errors and form (with the form's PDF, without
        /// its content); null when there is none.
        /// </summary>
        public Polst.BusinessLogic.WebAPI.Model.EParticipant GetEPParticipant(int eParticipantId)
        {
            // The sub-status is joined with a LEFT JOIN, so a submission without one is still
            // found. The status, by contrast, is selected only as a bare id, with no name.
            DataTable table = PolstDb.Fill(
                "SELECT ep.eparticipantid, ep.actualparticipantid, ep.submissionstatusid, ep.submissionsubstatusid, " +
                "ss.submissionsubstatus, ep.lastname, ep.firstname, ep.birthday, ep.birthmonth, ep.birthyear " +
                "FROM ep_participant ep " +
                "LEFT JOIN ep_submissionsubstatus ss ON ss.submissionsubstatusid = ep.submissionsubstatusid " +
                "WHERE ep.eparticipantid = @id",
                PolstDb.Param("id", eParticipantId));
            // No row means there is no such submission, and null is returned before the errors and
            // the form are queried.
            if (table.Rows.Count == 0)
            {
                return null;
            }

            DataRow row = table.Rows[0];
            Polst.BusinessLogic.WebAPI.Model.EParticipant ep = new Polst.BusinessLogic.WebAPI.Model.EParticipant();
            ep.Id = PolstDb.Value<int>(row, "eparticipantid");
            ep.ActualParticipantId = PolstDb.Value<int?>(row, "actualparticipantid");
            ep.SubmissionStatus = new SubmissionStatus
            {
                Id = PolstDb.Value<int>(row, "submissionstatusid")
            };
            // When the sub-status id is NULL, SubmissionSubStatus is never assigned and keeps
            // whatever the new EParticipant holds.
            int? subStatusId = PolstDb.Value<int?>(row, "submissionsubstatusid");
            if (subStatusId.HasValue)
            {
                ep.SubmissionSubStatus = new SubmissionSubStatus
                {
                    Id = subStatusId.Value,
                    Name = PolstDb.Value<string>(row, "submissionsubstatus")
                };
            }
            ep.LastName = PolstDb.Value<string>(row, "lastname");
            ep.FirstName = PolstDb.Value<string>(row, "firstname");
            ep.BirthDay = PolstDb.Value<int>(row, "birthday");
            ep.BirthMonth = PolstDb.Value<int>(row, "birthmonth");
            ep.BirthYear = PolstDb.Value<int>(row, "birthyear");

            // The errors and the form come from two more queries keyed by the same id. Errors is
            // an empty list when there are none, and RegistryForm is null when the submission has
            // no form.
            ep.Errors = GetEParticipantErrors(eParticipantId);
            ep.RegistryForm = GetRegistryForm(eParticipantId);
            return ep;
        }

        /// <summary>
        /// The errors recorded for the submission, oldest first.
        /// </summary>
        public List<EParticipantError> GetEParticipantErrors(int eParticipantId)
        {
            // Errors are ordered by error id, the same order the string_agg in
            // GetEParticipantsForManage uses, so both places list errors alike.
            DataTable table = PolstDb.Fill(
                "SELECT eparticipanterrorid, eparticipantid, error FROM ep_participanterror " +
                "WHERE eparticipantid = @id ORDER BY eparticipanterrorid",
                PolstDb.Param("id", eParticipantId));
            List<EParticipantError> errors = new List<EParticipantError>();
            foreach (DataRow row in table.Rows)
            {
                errors.Add(new EParticipantError
                {
                    Id = PolstDb.Value<int>(row, "eparticipanterrorid"),
                    EParticipantId = PolstDb.Value<int>(row, "eparticipantid"),
                    error = PolstDb.Value<string>(row, "error")
                });
            }
            return errors;
        }

        /// <summary>
        /// The submissions of a status received in the last <paramref name="days"/> days, newest
        /// first, for the ePOLST list: eparticipantid, lastname, firstname, middlename, birthdate
        /// (M/d/yyyy), receiveddate, statusdate, submissionsubstatus, actualregistryid,
        /// actualpolstformid and errors (the error texts joined by "; ").
        /// </summary>
        public DataTable GetEParticipantsForManage(int statusId, int days)
        {
            // birthdate is built without zero padding: month 3, day 7 and year 1950 give 3/7/1950,
            // and it is NULL when any part is NULL. errors is NULL, not empty, for a submission
            // without errors. actualpolstformid comes from the submission's newest ep_registryform
            // by eregistryformid. The time window uses the database's now(): days 30 keeps the
            // last 30 days, and days 0 keeps only submissions dated at or after the moment of the
            // query.
            return PolstDb.Fill(
                "SELECT ep.eparticipantid, ep.lastname, ep.firstname, ep.middlename, " +
                "ep.birthmonth::text || '/' || ep.birthday::text || '/' || ep.birthyear::text AS birthdate, " +
                "ep.submitteddate AS receiveddate, ep.statusdate, ss.submissionsubstatus, " +
                "ep.actualregistryid, rf.actualpolstformid, " +
                "(SELECT string_agg(e.error, '; ' ORDER BY e.eparticipanterrorid) FROM ep_participanterror e " +
                " WHERE e.eparticipantid = ep.eparticipantid) AS errors " +
                "FROM ep_participant ep " +
                "LEFT JOIN ep_submissionsubstatus ss ON ss.submissionsubstatusid = ep.submissionsubstatusid " +
                "LEFT JOIN LATERAL (SELECT r.actualpolstformid FROM ep_registryform r " +
                " WHERE r.eparticipantid = ep.eparticipantid ORDER BY r.eregistryformid DESC LIMIT 1) rf ON true " +
                "WHERE ep.submissionstatusid = @status " +
                "AND ep.submitteddate >= now() - make_interval(days => @days) " +
                "ORDER BY ep.submitteddate DESC, ep.eparticipantid DESC",
                PolstDb.Param("status", statusId),
                PolstDb.Param("days", days));
        }

        /// <summary>
        /// The submission's person as a registry participant that is not saved yet (ParticipantID
        /// 0, no POLST forms); null when there is no such submission.
        /// </summary>
        public Participant GetParticipantFromEParticipant(int eParticipantId)
        {
            // ep.* is selected whole and handed to ParticipantProvider.PersonFromRow, with the
            // gender's name joined in beside it as gendername.
            DataTable table = PolstDb.Fill(
                "SELECT ep.*, g.gender AS gendername FROM ep_participant ep " +
                "LEFT JOIN gender g ON g.genderid = ep.genderid " +
                "WHERE ep.eparticipantid = @id",
                PolstDb.Param("id", eParticipantId));
            if (table.Rows.Count == 0)
            {
                return null;
            }

            DataRow row = table.Rows[0];
            Participant p = new Participant();
            p.ParticipantID = 0;
            ParticipantProvider.PersonFromRow(p, row);
            // The status is set to Active whatever the submission's own status is, and POLSTForms
            // is set to an empty list rather than left null.
            p.ParticipantStatusId = Participant.ParticipantStatus.Active;
            p.POLSTForms = new List<POLSTForm>();
            return p;
        }

        /// <summary>
        /// Records what was done with a submission: its status, sub-status, the registry participant
        /// and POLST form it led to, and (when <paramref name="errors"/> is not null) replaces its
        /// errors with the given texts.
        /// </summary>
        public void UpdateEParticipantStatus(int eParticipantId, int statusId, int? subStatusId, int? actualParticipantId,
            int? actualPolstFormId, List<string> errors)
        {
            // Null is passed for both registry arguments, so the actualregistryid clause is left
            // out and actualparticipantid becomes exactly actualParticipantId. A null there clears
            // the column.
            UpdateEParticipantStatus(eParticipantId, statusId, subStatusId, actualParticipantId, actualPolstFormId, errors,
                null, null);
        }

        /// <summary>
        /// As the six-argument form, and also records the registry id of the registry participant
        /// the submission was matched to (read from that participant when
        /// <paramref name="registryId"/> is null). The registry participant stands for the actual
        /// participant when <paramref name="actualParticipantId"/> is null.
        /// </summary>
        public void UpdateEParticipantStatus(int eParticipantId, int statusId, int? subStatusId, int? actualParticipantId,
            int? actualPolstFormId, List<string> errors, int? registryParticipantId, string registryId)
        {
            // Every write below runs in this transaction. If anything throws before Commit,
            // disposing the transaction rolls it back, so a missing submission or a failed insert
            // leaves the row, its form link and its errors as they were.
            using (NpgsqlConnection connection = PolstDb.Open())
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            {
                // COALESCE lets the registry participant stand in for the actual one: participant
                // null and registryparticipant 42 store 42, and both null store NULL. statusdate
                // is set to the database's now() on every call.
                string sql = "UPDATE ep_participant SET submissionstatusid = @status, submissionsubstatusid = @substatus, " +
                    "actualparticipantid = COALESCE(@participant, @registryparticipant), statusdate = now()";
                // actualregistryid is written only when one of the two registry arguments is
                // given, so the six-argument form never changes it. An explicit registryId wins;
                // otherwise the subquery reads the registry participant's registryid, which gives
                // NULL when no participant has that id.
                if (registryParticipantId.HasValue || registryId != null)
                {
                    sql += ", actualregistryid = COALESCE(@registryid, " +
                        "(SELECT registryid FROM participant WHERE participantid = @registryparticipant))";
                }
                sql += " WHERE eparticipantid = @id";

                int updated;
                using (NpgsqlCommand command = PolstDb.CreateCommand(connection, transaction, sql,
                    PolstDb.Param("status", statusId),
                    PolstDb.Param("substatus", subStatusId),
                    PolstDb.Param("participant", actualParticipantId),
                    PolstDb.Param("registryparticipant", registryParticipantId),
                    PolstDb.Param("registryid", registryId),
                    PolstDb.Param("id", eParticipantId)))
                {
                    // Declaring the types makes Npgsql send these parameters typed even when their
                    // value is null, as they may be inside COALESCE and the subquery.
                    command.Parameters["participant"].NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Integer;
                    command.Parameters["registryparticipant"].NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Integer;
                    command.Parameters["substatus"].NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Integer;
                    command.Parameters["registryid"].NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Varchar;
                    updated = command.ExecuteNonQuery();
                }
                // Zero updated rows means no submission has this id. The throw comes before
                // Commit, so nothing is kept.
                if (updated == 0)
                {
                    throw new ArgumentException("There is no ePOLST submission with id " + eParticipantId + ".", "eParticipantId");
                }

                // The link is set on every ep_registryform row of the submission, not only on the
                // newest one that GetRegistryForm reads, and a null actualPolstFormId clears it.
                // The row count is not checked, so a submission without a form passes.
                using (NpgsqlCommand command = PolstDb.CreateCommand(connection, transaction,
                    "UPDATE ep_registryform SET actualpolstformid = @form WHERE eparticipantid = @id",
                    PolstDb.Param("form", actualPolstFormId),
                    PolstDb.Param("id", eParticipantId)))
                {
                    command.Parameters["form"].NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Integer;
                    command.ExecuteNonQuery();
                }

                // A null list leaves the stored errors alone, and an empty list deletes them all.
                // Otherwise the old errors are deleted and each non-blank text is inserted in list
                // order, so ["", "x"] stores only x.
                if (errors != null)
                {
                    using (NpgsqlCommand command = PolstDb.CreateCommand(connection, transaction,
                        "DELETE FROM ep_participanterror WHERE eparticipantid = @id",
                        PolstDb.Param("id", eParticipantId)))
                    {
                        command.ExecuteNonQuery();
                    }
                    foreach (string error in errors)
                    {
                        if (string.IsNullOrWhiteSpace(error))
                        {
                            continue;
                        }
                        using (NpgsqlCommand command = PolstDb.CreateCommand(connection, transaction,
                            "INSERT INTO ep_participanterror (eparticipantid, error) VALUES (@id, @error)",
                            PolstDb.Param("id", eParticipantId),
                            PolstDb.Param("error", error)))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// Reads only the submission's newest form by eregistryformid, and returns null when it has
        /// none.
        /// </summary>
        private static ERegistryForm GetRegistryForm(int eParticipantId)
        {
            DataTable table = PolstDb.Fill(
                "SELECT rf.actualpolstformid, rf.escannedformid FROM ep_registryform rf " +
                "WHERE rf.eparticipantid = @id ORDER BY rf.eregistryformid DESC LIMIT 1",
                PolstDb.Param("id", eParticipantId));
            if (table.Rows.Count == 0)
            {
                return null;
            }

            DataRow row = table.Rows[0];
            ERegistryForm form = new ERegistryForm();
            form.ActualPolstFormId = PolstDb.Value<int?>(row, "actualpolstformid");
            // EScannedForm carries only the id, with no file or content, and is left unset when
            // escannedformid is NULL.
            int? scannedFormId = PolstDb.Value<int?>(row, "escannedformid");
            if (scannedFormId.HasValue)
            {
                form.EScannedForm = new EScannedForm
                {
                    Id = scannedFormId.Value
                };
            }
            return form;
        }
    }
}
