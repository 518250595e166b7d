/*
 * Reads, saves, deletes and logs call-log rows through PolstDb with named parameters. GetCallForm
 * turns a callform row into a CallForm, mapping NULL ids to -1 and resolving the two user Guids
 * through UserProvider. UpdateCallForm goes the other way, with IdOrNull turning those -1 ids back
 * into NULL. GetCallFormLists fills one DataSet with the tables a call form page picks from, and
 * each Log method adds one row to a view log. No method here keeps state between calls.
 */
using System;
using System.Data;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// The call log: call forms (searches of the registry made for a caller), their lists, and the
    /// logs of forms viewed during a call. Ids the call leaves unanswered are -1 in the object and
    /// NULL in the table.
    /// </summary>
    public class CallFormProvider
    {
        /// <summary>
        /// The call form with its recording and taking users; null when there is none with this id.
        /// </summary>
        public CallForm GetCallForm(int callFormId)
        {
            // The column list is what the mapping below reads by name, so a column added to
            // CallForm has to be added here and to the UPDATE as well.
            DataTable table = PolstDb.Fill(
                "SELECT callformid, polstformid, registryid, participantfound, medicunitid, hospitalid, callreasonid, calltakenat, " +
                "mrhconsult, requestingname, edfax, additionalnotes, searchstartedat, searchendedat, callrecordedby, calltakenby " +
                "FROM callform WHERE callformid = @id",
                PolstDb.Param("id", callFormId));
            // An unknown id gives null rather than an exception, so callers must check the result.
            if (table.Rows.Count == 0)
            {
                return null;
            }

            DataRow row = table.Rows[0];
            // Nullable id columns fall back to -1 when NULL, matching the -1 that IdOrNull writes
            // back as NULL, while MRHConsult and SearchEndedAt stay nullable. For example, a row
            // with hospitalid NULL gives HospitalID -1, and saving it unchanged writes NULL again.
            CallForm callForm = new CallForm
            {
                CallFormID = PolstDb.Value<int>(row, "callformid"),
                PolstFormID = PolstDb.Value<int?>(row, "polstformid") ?? -1,
                RegistryID = PolstDb.Text(row, "registryid"),
                ParticipantFound = PolstDb.Value<bool>(row, "participantfound"),
                MedicUnitID = PolstDb.Value<int?>(row, "medicunitid") ?? -1,
                HospitalID = PolstDb.Value<int?>(row, "hospitalid") ?? -1,
                CallReasonID = PolstDb.Value<int?>(row, "callreasonid") ?? -1,
                CallTakenAt = PolstDb.Value<int?>(row, "calltakenat") ?? -1,
                MRHConsult = PolstDb.Value<int?>(row, "mrhconsult"),
                RequestingName = PolstDb.Text(row, "requestingname"),
                EDFax = PolstDb.Text(row, "edfax"),
                AdditionalNotes = PolstDb.Text(row, "additionalnotes"),
                SearchStartedAt = PolstDb.Value<DateTime>(row, "searchstartedat"),
                SearchEndedAt = PolstDb.Value<DateTime?>(row, "searchendedat")
            };

            // The users are looked up after the row is mapped. A NULL callrecordedby or
            // calltakenby leaves that user null without calling GetUser.
            UserProvider users = new UserProvider();
            Guid? recordedBy = PolstDb.Value<Guid?>(row, "callrecordedby");
            Guid? takenBy = PolstDb.Value<Guid?>(row, "calltakenby");
            callForm.CallRecordedBy = recordedBy == null ? null : users.GetUser(recordedBy.Value);
            callForm.CallTakenBy = takenBy == null ? null : users.GetUser(takenBy.Value);
            return callForm;
        }

        /// <summary>
        /// The call form's lists, one table each: medicunit (MedicUnitID, AlsUnit, Active),
        /// hospital (HospitalID, Hospital, Fax, Active), callreason (CallReasonID, CallReason,
        /// Active), user (UserID, FullName, UserName, Active), callstation (CallStationID,
        /// CallStation, Active).
        /// </summary>
        public DataSet GetCallFormLists()
        {
            // Each FillTable call adds one table under the name given, so callers find each list
            // by that table name.
            DataSet lists = new DataSet("callformlists");
            PolstDb.FillTable(lists, "medicunit", "SELECT medicunitid, alsunit, active FROM medicunit ORDER BY alsunit");
            PolstDb.FillTable(lists, "hospital", "SELECT hospitalid, hospital, fax, active FROM hospital ORDER BY hospital");
            PolstDb.FillTable(lists, "callreason", "SELECT callreasonid, callreason, active FROM callreason ORDER BY callreason");
            // concat_ws joins first and last names with a space and skips NULL parts, and trim
            // then strips the edges, so a user with only a first name gets just that name.
            // isactive is renamed so every table has an active column.
            PolstDb.FillTable(lists, "user",
                "SELECT userid, trim(concat_ws(' ', firstname, lastname)) AS fullname, username, isactive AS active " +
                "FROM users ORDER BY lastname, firstname, username");
            // Call stations keep id order, while the other lists are ordered by name.
            PolstDb.FillTable(lists, "callstation", "SELECT callstationid, callstation, active FROM callstation ORDER BY callstationid");
            return lists;
        }

        /// <summary>
        /// Saves every field of an existing call form.
        /// </summary>
        public void UpdateCallForm(ref CallForm callForm)
        {
            // Every column is written, so the CallForm must be fully loaded (for example by
            // GetCallForm) before it is saved, or unset fields overwrite stored values. An unset
            // SearchStartedAt (the DateTime default) is saved as the current local time, and a
            // null user is saved as NULL.
            int count = PolstDb.Execute(
                "UPDATE callform SET polstformid = @polstformid, registryid = @registryid, participantfound = @participantfound, " +
                "medicunitid = @medicunitid, hospitalid = @hospitalid, callreasonid = @callreasonid, calltakenat = @calltakenat, " +
                "mrhconsult = @mrhconsult, requestingname = @requestingname, edfax = @edfax, additionalnotes = @additionalnotes, " +
                "searchstartedat = @searchstartedat, searchendedat = @searchendedat, callrecordedby = @callrecordedby, " +
                "calltakenby = @calltakenby WHERE callformid = @id",
                PolstDb.Param("polstformid", IdOrNull(callForm.PolstFormID)),
                PolstDb.Param("registryid", callForm.RegistryID),
                PolstDb.Param("participantfound", callForm.ParticipantFound),
                PolstDb.Param("medicunitid", IdOrNull(callForm.MedicUnitID)),
                PolstDb.Param("hospitalid", IdOrNull(callForm.HospitalID)),
                PolstDb.Param("callreasonid", IdOrNull(callForm.CallReasonID)),
                PolstDb.Param("calltakenat", IdOrNull(callForm.CallTakenAt)),
                PolstDb.Param("mrhconsult", callForm.MRHConsult),
                PolstDb.Param("requestingname", callForm.RequestingName),
                PolstDb.Param("edfax", callForm.EDFax),
                PolstDb.Param("additionalnotes", callForm.AdditionalNotes),
                PolstDb.Param("searchstartedat", callForm.SearchStartedAt == default(DateTime) ? DateTime.Now : callForm.SearchStartedAt),
                PolstDb.Param("searchendedat", callForm.SearchEndedAt),
                PolstDb.Param("callrecordedby", callForm.CallRecordedBy == null ? (object)null : callForm.CallRecordedBy.UserID),
                PolstDb.Param("calltakenby", callForm.CallTakenBy == null ? (object)null : callForm.CallTakenBy.UserID),
                PolstDb.Param("id", callForm.CallFormID));
            // A count of zero means no row had this id, and that is reported as an exception
            // rather than passed over.
            if (count == 0)
            {
                throw new InvalidOperationException("The call form " + callForm.CallFormID + " does not exist.");
            }
        }

        /// <summary>
        /// Deletes by id without checking that the row existed, so an unknown id changes nothing.
        /// </summary>
        public void DeleteCallForm(int callFormId)
        {
            PolstDb.Execute("DELETE FROM callform WHERE callformid = @id", PolstDb.Param("id", callFormId));
        }

        /// <summary>
        /// Logs that a user opened a scanned form from a call form.
        /// </summary>
        public void LogScannedFormView(int scannedFormId, int callFormId, int polstFormId, DateTime viewDate, Guid userId)
        {
            // Adds one row per view, so opening the same scanned form twice logs two rows.
            // viewDate is stored as passed, not read from the clock.
            PolstDb.Execute(
                "INSERT INTO scannedformviewlog (scannedformid, callformid, polstformid, viewdate, userid) " +
                "VALUES (@scannedformid, @callformid, @polstformid, @viewdate, @userid)",
                PolstDb.Param("scannedformid", scannedFormId),
                PolstDb.Param("callformid", callFormId),
                PolstDb.Param("polstformid", polstFormId),
                PolstDb.Param("viewdate", viewDate),
                PolstDb.Param("userid", userId));
        }

        /// <summary>
        /// Logs that a user viewed a participant's form during a call (polstFormId -1: no valid
        /// form was shown).
        /// </summary>
        public void LogPolstFormView(int participantId, int polstFormId, int callFormId, DateTime viewDate, Guid userId)
        {
            // The ids are written as given, so a polstFormId of -1 is stored as -1 and is not
            // turned into NULL by IdOrNull.
            PolstDb.Execute(
                "INSERT INTO polstformviewlog (participantid, polstformid, callformid, viewdate, userid) " +
                "VALUES (@participantid, @polstformid, @callformid, @viewdate, @userid)",
                PolstDb.Param("participantid", participantId),
                PolstDb.Param("polstformid", polstFormId),
                PolstDb.Param("callformid", callFormId),
                PolstDb.Param("viewdate", viewDate),
                PolstDb.Param("userid", userId));
        }

        /// <summary>
        /// Only positive ids are written. For example, 7 is stored as 7, while 0 and -1 are both
        /// stored as NULL.
        /// </summary>
        private static object IdOrNull(int id)
        {
            return id > 0 ? (object)id : null;
        }
    }
}
