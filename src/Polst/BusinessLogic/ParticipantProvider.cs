/*
 * Loads, saves and looks up registry participants in PostgreSQL through PolstDb. GetParticipant
 * reads one participant row joined to its lookup names and to its creating and modifying users,
 * adds its forms from PolstFormMapper.LoadForms on the same open connection, and stores the result
 * in the ASP.NET session under CurrentParticipantKey. UpsertParticipant and UpdateParticipant
 * build every data column's parameter with DataParameters and add their own audit parameters,
 * taking the signed-in user from SessionVars when none is set. GetMatchingParticipants finds
 * participants by name and birth date, and GetZipCodeCountyList serves the zip-to-county shares
 * from the lookup cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Npgsql;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// Registry participants (participant table) with their POLST forms.
    /// </summary>
    public class ParticipantProvider
    {
        /// <summary>
        /// Session key of the participant the user works on (the one GetParticipant loaded last).
        /// </summary>
        public const string CurrentParticipantKey = "Polst.CurrentParticipant";

        /// <summary>
        /// The cu_ and mu_ aliases keep the two joins to users apart, because both read the same
        /// table and share column names; UserFromRow is handed the prefix to pick one set. Every
        /// join is LEFT, so a participant with no gender, county, facility, hospice or user still
        /// gives a row, with NULL in those columns. p.* brings every participant column, which
        /// ParticipantFromRow reads by name.
        /// </summary>
        private const string SelectParticipant =
            "SELECT p.*, g.gender AS gendername, c.county AS countyname, fa.name AS facilityname, "
            + "h.hospice AS hospicename, "
            + "cu.userid AS cu_userid, cu.username AS cu_username, cu.firstname AS cu_firstname, cu.lastname AS cu_lastname, cu.role AS cu_role, "
            + "mu.userid AS mu_userid, mu.username AS mu_username, mu.firstname AS mu_firstname, mu.lastname AS mu_lastname, mu.role AS mu_role "
            + "FROM participant p "
            + "LEFT JOIN gender g ON g.genderid = p.genderid "
            + "LEFT JOIN county c ON c.countyid = p.countyid "
            + "LEFT JOIN facility fa ON fa.facilityid = p.facilityid "
            + "LEFT JOIN hospice h ON h.hospiceid = p.hospiceid "
            + "LEFT JOIN users cu ON cu.userid = p.createdby "
            + "LEFT JOIN users mu ON mu.userid = p.modifiedby ";

        /// <summary>
        /// The participant with all its POLST forms, read from the database and kept in the
        /// session as the current participant. When there is no such participant, a participant
        /// with ParticipantID -1 is returned (and the session is left as it was).
        /// </summary>
        public Participant GetParticipant(int participantId)
        {
            // Declared outside the using block so it can still be stored in the session after the
            // connection is disposed.
            Participant participant;
            // One connection serves both the participant query and LoadForms, so the forms are
            // read before it is closed at the end of this block.
            using (NpgsqlConnection connection = PolstDb.Open())
            {
                DataTable table = new DataTable();
                using (NpgsqlCommand command = PolstDb.CreateCommand(connection,
                    SelectParticipant + "WHERE p.participantid = @participantid",
                    PolstDb.Param("participantid", participantId)))
                using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
                {
                    adapter.Fill(table);
                }
                if (table.Rows.Count == 0)
                {
                    // Returning here leaves the using block, which disposes the connection, and
                    // skips the session write below.
                    return new Participant { ParticipantID = -1 };
                }

                participant = ParticipantFromRow(table.Rows[0]);
                // The forms are filtered by the same participant id, passed as a new parameter to
                // the forms query.
                participant.POLSTForms = PolstFormMapper.LoadForms(connection,
                    "WHERE f.participantid = @participantid", PolstDb.Param("participantid", participantId));
            }

            HttpContext context = HttpContext.Current;
            // With no HttpContext, or with session state turned off, the participant is still
            // returned but is not stored.
            if (context != null && context.Session != null)
            {
                context.Session[CurrentParticipantKey] = participant;
            }
            return participant;
        }

        /// <summary>
        /// Age in whole years today of someone born on birthDate.
        /// </summary>
        public int ExactAge(DateTime birthDate)
        {
            // Example: when today falls five days before the birthday in the calendar year, the
            // year difference gives, say, 40. today.AddYears(-40) then lies five days before the
            // birth date, so age drops to 39. On the birthday itself the two dates are equal and
            // 40 stands. Only the Date part of birthDate is compared, so a time of day makes no
            // difference.
            DateTime today = DateTime.Today;
            int age = today.Year - birthDate.Year;
            if (birthDate.Date > today.AddYears(-age))
            {
                age--;
            }
            return age;
        }

        /// <summary>
        /// Name of the participantstatus row; empty when there is none.
        /// </summary>
        public string GetParticipantStatusName(int participantStatusId)
        {
            object name = PolstDb.Scalar("SELECT participantstatus FROM participantstatus WHERE participantstatusid = @id",
                PolstDb.Param("id", participantStatusId));
            return name == null ? string.Empty : (string)name;
        }

        /// <summary>
        /// Saves the participant's data and mailing address (not its forms), as modified now by
        /// ModifiedBy (the signed-in user when not set), on its own connection (every caller passes
        /// a null transaction).
        /// </summary>
        public void UpdateParticipant(Participant p, NpgsqlTransaction transaction)
        {
            // A ModifiedBy set by the caller is kept. Outside a signed-in request CurrentUser is
            // null, which leads to a NULL modifiedby below.
            if (p.ModifiedBy == null)
            {
                p.ModifiedBy = Pages.SessionVars.CurrentUser;
            }
            // The time is written back to p so the caller's object matches the stored row.
            p.ModifiedDate = DateTime.Now;

            List<NpgsqlParameter> parameters = DataParameters(p);
            // The cast to Guid? gives both branches one type; null is stored as NULL.
            parameters.Add(PolstDb.Param("modifiedby", p.ModifiedBy == null ? (Guid?)null : p.ModifiedBy.UserID));
            parameters.Add(PolstDb.Param("modifieddate", p.ModifiedDate));
            parameters.Add(PolstDb.Param("participantid", p.ParticipantID));

            // createdby, createddate and registryid are not in the SET list, so an update never
            // changes who created the participant or its registry id.
            PolstDb.Execute(
                "UPDATE participant SET lastname = @lastname, firstname = @firstname, middlename = @middlename, "
                + "aliasname = @aliasname, ssn = @ssn, email = @email, birthmonth = @birthmonth, birthday = @birthday, "
                + "birthyear = @birthyear, genderid = @genderid, incareof = @incareof, address = @address, "
                + "apartmentnumber = @apartmentnumber, city = @city, stateid = @stateid, zip = @zip, countyid = @countyid, "
                + "facilityid = @facilityid, hospiceid = @hospiceid, hasmailingaddress = @hasmailingaddress, "
                + "mailingincareof = @mailingincareof, mailingaddress = @mailingaddress, mailingaptnumber = @mailingaptnumber, "
                + "mailingcity = @mailingcity, mailingstateid = @mailingstateid, mailingzip = @mailingzip, note = @note, "
                + "printdate = @printdate, participantstatusid = @participantstatusid, "
                + "modifiedby = @modifiedby, modifieddate = @modifieddate "
                + "WHERE participantid = @participantid",
                parameters.ToArray());
        }

        /// <summary>
        /// Inserts the participant when ParticipantID &lt;= 0, setting its ParticipantID and new
        /// RegistryId (and status Active when it has none); else updates it as UpdateParticipant.
        /// </summary>
        public void UpsertParticipant(Participant p, NpgsqlTransaction transaction)
        {
            // Any positive id is taken as an existing row. Zero or a negative id, such as the -1
            // GetParticipant returns for a missing participant, leads to an insert.
            if (p.ParticipantID > 0)
            {
                UpdateParticipant(p, transaction);
                return;
            }

            // A status left at the enum's default 0 is replaced by Active before the insert.
            if ((int)p.ParticipantStatusId == 0)
            {
                p.ParticipantStatusId = Participant.ParticipantStatus.Active;
            }
            if (p.CreatedBy == null)
            {
                p.CreatedBy = Pages.SessionVars.CurrentUser;
            }
            // default(DateTime) marks an unset date; a date the caller set is kept.
            if (p.CreatedDate == default(DateTime))
            {
                p.CreatedDate = DateTime.Now;
            }

            List<NpgsqlParameter> parameters = DataParameters(p);
            parameters.Add(PolstDb.Param("createdby", p.CreatedBy == null ? (Guid?)null : p.CreatedBy.UserID));
            parameters.Add(PolstDb.Param("createddate", p.CreatedDate));

            // registryid is not in the column list, so the database fills it; RETURNING hands it
            // back together with the new participantid.
            const string insert =
                "INSERT INTO participant (lastname, firstname, middlename, aliasname, ssn, email, birthmonth, birthday, "
                + "birthyear, genderid, incareof, address, apartmentnumber, city, stateid, zip, countyid, facilityid, "
                + "hospiceid, hasmailingaddress, mailingincareof, mailingaddress, mailingaptnumber, mailingcity, "
                + "mailingstateid, mailingzip, note, printdate, participantstatusid, createdby, createddate) "
                + "VALUES (@lastname, @firstname, @middlename, @aliasname, @ssn, @email, @birthmonth, @birthday, "
                + "@birthyear, @genderid, @incareof, @address, @apartmentnumber, @city, @stateid, @zip, @countyid, @facilityid, "
                + "@hospiceid, @hasmailingaddress, @mailingincareof, @mailingaddress, @mailingaptnumber, @mailingcity, "
                + "@mailingstateid, @mailingzip, @note, @printdate, @participantstatusid, @createdby, @createddate) "
                + "RETURNING participantid, registryid";

            // A data reader is used because two columns come back. This statement runs on its own
            // connection, like the update.
            using (NpgsqlConnection connection = PolstDb.Open())
            using (NpgsqlCommand command = PolstDb.CreateCommand(connection, insert, parameters.ToArray()))
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                // An INSERT of one row with RETURNING yields exactly one result row, which is read
                // once here.
                reader.Read();
                p.ParticipantID = reader.GetInt32(0);
                p.RegistryId = reader.GetString(1);
            }
        }

        /// <summary>
        /// Share of each zip code in each county: columns zip, countyid, percent, smallest share first
        /// (the registrant page selects each in turn, so the largest ends selected; cached with the
        /// lookup lists; the table is the caller's own copy).
        /// </summary>
        public DataTable GetZipCodeCountyList()
        {
            // LoadZipCodeCounties is the loader handed to the cache for this table.
            return CacheProvider.GetTable(CacheProvider.ZipCodeCountyTableKey, LoadZipCodeCounties);
        }

        /// <summary>
        /// Participants with this last and first name (case and surrounding blanks ignored) and
        /// birth date, with the id of the form in force (Active) when there is one.
        /// </summary>
        public List<MatchingParticipant> GetMatchingParticipants(string lastName, string firstName, int birthDay, int birthMonth, int birthYear)
        {
            // validpolstformid picks, among this participant's forms with status Active, the one
            // with the latest signingphysdate, with ties going to the highest polstformid; no
            // Active form gives NULL, which is read as a null int?. In PostgreSQL a DESC sort puts
            // NULLs first, so an Active form with no signingphysdate is picked ahead of dated
            // ones. polstformcount counts forms of every status. The inner JOIN on
            // participantstatus leaves out participants whose status id has no row there. A null
            // name is sent as empty, so it matches only stored names that trim to empty.
            DataTable table = PolstDb.Fill(
                "SELECT p.participantid, p.registryid, p.lastname, p.firstname, p.birthmonth, p.birthday, "
                + "p.birthyear, p.address, p.city, "
                + "ps.participantstatus AS participantstatusname, "
                + "(SELECT f.polstformid FROM polstform f WHERE f.participantid = p.participantid AND f.rformstatusid = @active "
                + "ORDER BY f.signingphysdate DESC, f.polstformid DESC LIMIT 1) AS validpolstformid, "
                + "(SELECT count(*) FROM polstform f WHERE f.participantid = p.participantid) AS polstformcount "
                + "FROM participant p "
                + "JOIN participantstatus ps ON ps.participantstatusid = p.participantstatusid "
                + "WHERE lower(trim(p.lastname)) = lower(trim(@lastname)) AND lower(trim(p.firstname)) = lower(trim(@firstname)) "
                + "AND p.birthday = @birthday AND p.birthmonth = @birthmonth AND p.birthyear = @birthyear "
                + "ORDER BY p.participantid",
                PolstDb.Param("active", (int)POLSTForm.Registry_Form_Status.Active),
                PolstDb.Param("lastname", lastName ?? string.Empty),
                PolstDb.Param("firstname", firstName ?? string.Empty),
                PolstDb.Param("birthday", birthDay),
                PolstDb.Param("birthmonth", birthMonth),
                PolstDb.Param("birthyear", birthYear));

            List<MatchingParticipant> matches = new List<MatchingParticipant>();
            foreach (DataRow row in table.Rows)
            {
                MatchingParticipant match = new MatchingParticipant
                {
                    ParticipantID = PolstDb.Value<int>(row, "participantid"),
                    RegistryId = PolstDb.Text(row, "registryid"),
                    LastName = PolstDb.Text(row, "lastname"),
                    FirstName = PolstDb.Text(row, "firstname"),
                    BirthMonth = PolstDb.Value<int>(row, "birthmonth"),
                    BirthDay = PolstDb.Value<int>(row, "birthday"),
                    BirthYear = PolstDb.Value<int>(row, "birthyear"),
                    Address = PolstDb.Text(row, "address"),
                    City = PolstDb.Text(row, "city"),
                    ParticipantStatusName = PolstDb.Text(row, "participantstatusname"),
                    ValidPolstFormId = PolstDb.Value<int?>(row, "validpolstformid"),
                    PolstFormCount = PolstDb.Value<int>(row, "polstformcount")
                };
                // Month, day and year are joined without zero padding, so month 3 and day 7 give
                // "3/7/" followed by the year.
                match.BirthDate = string.Format("{0}/{1}/{2}", match.BirthMonth, match.BirthDay, match.BirthYear);
                matches.Add(match);
            }
            return matches;
        }

        private static DataTable LoadZipCodeCounties()
        {
            // trim_scale drops trailing fractional zeros of percent, so 25.500 becomes 25.5.
            // Sorting by zip, then by percent, puts each zip's rows from smallest share to
            // largest.
            DataTable table = PolstDb.Fill("SELECT zip, countyid, trim_scale(percent) AS percent FROM zipcodecounty ORDER BY zip, percent");
            table.TableName = "zipcodecounty";
            return table;
        }

        private static Participant ParticipantFromRow(DataRow r)
        {
            Participant p = new Participant();
            p.ParticipantID = PolstDb.Value<int>(r, "participantid");
            p.RegistryId = PolstDb.Text(r, "registryid");
            // PersonFromRow fills the name, birth, gender and residence fields this row shares
            // with ePOLST rows.
            PersonFromRow(p, r);
            p.AliasName = PolstDb.Text(r, "aliasname");
            p.SSN = PolstDb.Text(r, "ssn");
            p.InCareOf = PolstDb.Text(r, "incareof");
            p.CountyId = PolstDb.Value<int?>(r, "countyid");
            p.County = PolstDb.Text(r, "countyname");
            p.FacilityId = PolstDb.Value<int?>(r, "facilityid");
            p.FacilityName = PolstDb.Text(r, "facilityname");
            p.HospiceId = PolstDb.Value<int?>(r, "hospiceid");
            p.Hospice = PolstDb.Text(r, "hospicename");

            // The mailing columns are read only when hasmailingaddress is true; otherwise
            // MailingAddress keeps the value a new Participant gives it. DataParameters writes
            // hasmailingaddress as MailingAddress != null, so the flag survives a save and a
            // reload.
            if (PolstDb.Value<bool>(r, "hasmailingaddress"))
            {
                p.MailingAddress = new MailingAddress
                {
                    InCareOf = PolstDb.Text(r, "mailingincareof"),
                    Address = PolstDb.Text(r, "mailingaddress"),
                    AptNumber = PolstDb.Text(r, "mailingaptnumber"),
                    City = PolstDb.Text(r, "mailingcity"),
                    StateId = PolstDb.Text(r, "mailingstateid"),
                    Zip = PolstDb.Text(r, "mailingzip")
                };
            }

            p.Note = PolstDb.Text(r, "note");
            p.PrintDate = PolstDb.Value<DateTime?>(r, "printdate");
            // The status id is read straight into the enum.
            p.ParticipantStatusId = PolstDb.Value<Participant.ParticipantStatus>(r, "participantstatusid");
            // Each call reads one user from its prefixed columns of the same row.
            p.CreatedBy = PolstFormMapper.UserFromRow(r, "cu_");
            p.CreatedDate = PolstDb.Value<DateTime>(r, "createddate");
            p.ModifiedBy = PolstFormMapper.UserFromRow(r, "mu_");
            p.ModifiedDate = PolstDb.Value<DateTime>(r, "modifieddate");
            return p;
        }

        /// <summary>
        /// The person's names, email, birth date, gender (its text in gendername) and residence
        /// address, from a participant row or an ePOLST submission's (ep_participant) row.
        /// </summary>
        internal static void PersonFromRow(Participant p, DataRow r)
        {
            p.LastName = PolstDb.Text(r, "lastname");
            p.FirstName = PolstDb.Text(r, "firstname");
            p.MiddleName = PolstDb.Text(r, "middlename");
            p.Email = PolstDb.Text(r, "email");
            p.BirthMonth = PolstDb.Value<int>(r, "birthmonth");
            p.BirthDay = PolstDb.Value<int>(r, "birthday");
            p.BirthYear = PolstDb.Value<int>(r, "birthyear");
            // GenderId is kept as text; on save it passes through NullIfEmpty, so an empty one is
            // stored as NULL.
            p.GenderId = PolstDb.Text(r, "genderid");
            p.Gender = PolstDb.Text(r, "gendername");
            p.Address = PolstDb.Text(r, "address");
            p.ApartmentNumber = PolstDb.Text(r, "apartmentnumber");
            p.City = PolstDb.Text(r, "city");
            p.StateId = PolstDb.Text(r, "stateid");
            p.Zip = PolstDb.Text(r, "zip");
        }

        /// <summary>
        /// Parameters for the participant's own columns (all but ids, created and modified).
        /// Empty ids are stored as NULL.
        /// </summary>
        private static List<NpgsqlParameter> DataParameters(Participant p)
        {
            MailingAddress mail = p.MailingAddress;
            // Last and first name are sent as empty strings when missing; the other text fields
            // pass null through. Without a mailing address, every mailing column is written as
            // NULL.
            return new List<NpgsqlParameter>
            {
                PolstDb.Param("lastname", p.LastName ?? string.Empty),
                PolstDb.Param("firstname", p.FirstName ?? string.Empty),
                PolstDb.Param("middlename", p.MiddleName),
                PolstDb.Param("aliasname", p.AliasName),
                PolstDb.Param("ssn", p.SSN),
                PolstDb.Param("email", p.Email),
                PolstDb.Param("birthmonth", p.BirthMonth),
                PolstDb.Param("birthday", p.BirthDay),
                PolstDb.Param("birthyear", p.BirthYear),
                PolstDb.Param("genderid", NullIfEmpty(p.GenderId)),
                PolstDb.Param("incareof", p.InCareOf),
                PolstDb.Param("address", p.Address),
                PolstDb.Param("apartmentnumber", p.ApartmentNumber),
                PolstDb.Param("city", p.City),
                PolstDb.Param("stateid", NullIfEmpty(p.StateId)),
                PolstDb.Param("zip", p.Zip),
                PolstDb.Param("countyid", p.CountyId),
                PolstDb.Param("facilityid", p.FacilityId),
                PolstDb.Param("hospiceid", p.HospiceId),
                PolstDb.Param("hasmailingaddress", mail != null),
                PolstDb.Param("mailingincareof", mail == null ? null : mail.InCareOf),
                PolstDb.Param("mailingaddress", mail == null ? null : mail.Address),
                PolstDb.Param("mailingaptnumber", mail == null ? null : mail.AptNumber),
                PolstDb.Param("mailingcity", mail == null ? null : mail.City),
                PolstDb.Param("mailingstateid", mail == null ? null : NullIfEmpty(mail.StateId)),
                PolstDb.Param("mailingzip", mail == null ? null : mail.Zip),
                PolstDb.Param("note", p.Note),
                PolstDb.Param("printdate", p.PrintDate),
                PolstDb.Param("participantstatusid", (int)p.ParticipantStatusId)
            };
        }

        /// <summary>
        /// An empty string becomes null; a string of spaces is kept as it is.
        /// </summary>
        private static string NullIfEmpty(string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
