/*
 * Tests of the registrant page and the POLST form entry page. Each test seeds a participant,
 * scanned forms and stored forms through TestDb, drives the pages as the data-entry user, and
 * checks the page text and the resulting rows. StartNewForm brings a new form to the point where a
 * scanned form and signer are picked, and Answers supplies the remaining required fields. Each
 * test removes or changes one part and checks whether the save goes through or is refused with a
 * given message. Refusal tests also confirm through FormCount that no extra form was stored.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace PolstWebApp.Tests
{
    public class PolstFormEntryTests
    {
        /// <summary>
        /// Prefix for controls in the master page's content placeholder.
        /// </summary>
        private const string P = "ctl00$ContentPlaceHolder1$";

        private static int NewParticipant(string lastName)
        {
            // The last name gets 8 random hex digits appended, e.g. "Reg1a2b3c4d". Convert.ToInt32
            // accepts whatever integer type the returned id has.
            return Convert.ToInt32(TestDb.Scalar(
                "INSERT INTO participant (lastname, firstname, birthmonth, birthday, birthyear, genderid, address, city, stateid, zip) " +
                "VALUES (@p0, 'Test', 3, 14, 1941, 'F', '1 Elm St', 'Salem', 'OR', '97301') RETURNING participantid", lastName + Guid.NewGuid().ToString("N").Substring(0, 8)));
        }

        private static int NewScannedForm(int status)
        {
            // The status argument becomes scannedformstatusid; file names are "pf", 10 hex digits
            // and ".pdf".
            return Convert.ToInt32(TestDb.Scalar("INSERT INTO scannedform (filename, content, scannedformstatusid) VALUES (@p0, convert_to('%PDF-1.4', 'UTF8'), @p1) RETURNING scannedformid",
                "pf" + Guid.NewGuid().ToString("N").Substring(0, 10) + ".pdf", status));
        }

        /// <summary>A stored form (CPR attempt, limited interventions, patient discussed, signed 1/2/2025, sender 'Some Sender').</summary>
        private static int NewForm(int participantId, int statusId, int scannedFormId)
        {
            // The form's modifieddate is now(), which the edit page's change check compares
            // against. Every form made here has the signed date 2025-01-02, which the same-day
            // test relies on.
            int id = Convert.ToInt32(TestDb.Scalar(
                "INSERT INTO polstform (participantid, rformstatusid, scannedformid, cprid, medinterventionid, aanid, formissigned, signerrelationid, " +
                "filledoutbyhcp, pcpissignerid, signingphysname, signingphyscertid, signingphysdate, signingphysverified, signingphyslicenseexpiredate, " +
                "datereceived, sendername, senderstateid, modifieddate) VALUES (@p0, @p1, @p2, 1, 2, 1, true, 1, false, 2, 'Dr Test', 1, '2025-01-02', true, " +
                "'2027-01-01', '2025-01-05', 'Some Sender', 'OR', now()) RETURNING polstformid", participantId, statusId, scannedFormId));
            // This ROI row is what the change-notes test later sees as 'Patient' under Discussed
            // With.
            TestDb.Scalar("INSERT INTO polstform_roi (polstformid, roiid) VALUES (@p0, 1)", id);
            return id;
        }

        private static string OptionValue(string html, string text)
        {
            // Returns the digits of the first option whose text starts, after any whitespace, with
            // the given text. With no match it returns an empty string, since a failed group's
            // Value is empty.
            return Regex.Match(html, "<option value=\"(\\d+)\">\\s*" + Regex.Escape(text)).Groups[1].Value;
        }

        /// <summary>Opens the new-form page, picks the scanned form as on return from the upload window, and finds the signer by name start.</summary>
        private static WebSession StartNewForm(int participantId, int scannedFormId)
        {
            // The caller owns the returned session and disposes it in a using block.
            var s = WebSession.SignIn("dataentry", "Dataentry#2026");
            s.Get("/Apps/Forms/PolstForm2011.aspx?pid=" + participantId);
            // Event target "scannedForm" with the id as its argument picks the scanned form, and
            // the page must then show it selected.
            s.Post(new Dictionary<string, string>(), "scannedForm", scannedFormId.ToString());
            Assert.Matches("<option selected=\"selected\" value=\"" + scannedFormId + "\">", s.Html);
            // Typing "Jan" into the signer combo narrows its list before the option for "Jane
            // Smith" is chosen by its value.
            s.Post(new Dictionary<string, string> { { P + "rcbSigningPhys", "Jan" } });
            s.Post(new Dictionary<string, string> { { P + "rcbSigningPhys$list", OptionValue(s.Html, "Jane Smith") } });
            return s;
        }

        private static Dictionary<string, string> Answers(bool withSender)
        {
            // Dates are posted as month/day/year, and btnSubmit names Save as the submitting
            // button.
            var values = new Dictionary<string, string>
            {
                { P + "rblCPR", "2" }, { P + "rblMedIntervention", "1" }, { P + "rblAANutrition", "1" }, { P + "cbROSPatient", "on" },
                { P + "rblFormSigned", "1" }, { P + "ddlSignedRelationship", "1" }, { P + "txtDateSigned", "03/01/2025" },
                { P + "txtDateReceived", "03/10/2025" }, { P + "rblHCPFiller", "0" }, { P + "rblPCPIsSigner", "1" }, { P + "btnSubmit", "Save" }
            };
            // Without a sender, the no-sender box must be checked.
            if (!withSender)
                values[P + "chkNoSender"] = "on";
            return values;
        }

        private static long FormCount(int participantId)
        {
            // count(*) is a bigint, so it arrives as long and the tests compare it with 0L or 1L.
            return (long)TestDb.Scalar("SELECT count(*) FROM polstform WHERE participantid = @p0", participantId);
        }

        /// <summary>
        /// Changing the zip to 97035 posts back with txtZip as target, which fills the county list
        /// with each county's share of the zip and selects Clackamas (value 3). The mailing
        /// checkbox posts back before its fields are filled and submitted, and the save goes on to
        /// the new form page for this participant.
        /// </summary>
        [Fact]
        public void RegistrantEditIsSaved()
        {
            int pid = NewParticipant("Reg");
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/Forms/Registrant.aspx?pid=" + pid);
                s.Post(new Dictionary<string, string> { { P + "txtZip", "97035" }, { P + "txtAddress", "9 Oak Ave" } }, P + "txtZip");
                Assert.Contains("<option selected=\"selected\" value=\"3\">Clackamas (85% of zip)", s.Html);
                Assert.Contains("Multnomah (10% of zip)", s.Html);
                s.Post(new Dictionary<string, string> { { P + "chkMailingAddress", "on" } }, P + "chkMailingAddress");
                s.Post(new Dictionary<string, string>
                {
                    { P + "chkMailingAddress", "on" }, { P + "txtMailingAddress", "PO Box 7" }, { P + "txtMailingCity", "Lake Oswego" },
                    { P + "ddlMailingState", "OR" }, { P + "txtMailingZip", "97035" }, { P + "btnSubmit2011", "x" }
                });
                Assert.Contains("polstform2011.aspx?pid=" + pid, s.Url.PathAndQuery.ToLower());
            }
            // concat_ws skips nulls, so "True" appears only when hasmailingaddress is true.
            Assert.Equal("9 Oak Ave|97035|3|True|Lake Oswego", TestDb.Scalar(
                "SELECT concat_ws('|', address, zip, countyid, CASE WHEN hasmailingaddress THEN 'True' END, mailingcity) FROM participant WHERE participantid = @p0", pid));
        }

        /// <summary>
        /// A participant with no state still loads without error and shows the stored address.
        /// </summary>
        [Fact]
        public void RegistrantWithNoStateIsShown()
        {
            int pid = NewParticipant("NoState");
            TestDb.Scalar("UPDATE participant SET stateid = NULL WHERE participantid = @p0", pid);
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/Forms/Registrant.aspx?pid=" + pid);
                Assert.DoesNotContain("Error:", s.Html);
                Assert.Contains("value=\"1 Elm St\"", s.Html);
            }
        }

        [Fact]
        public void NewFormIsEnteredWithSenderSignerAndScannedForm()
        {
            int pid = NewParticipant("New");
            int sf = NewScannedForm(1);
            using (var s = StartNewForm(pid, sf))
            {
                s.Post(new Dictionary<string, string> { { P + "rcbProposedSender", "Portl" } });
                Assert.Contains("out of", s.Html);
                s.Post(new Dictionary<string, string> { { P + "rcbProposedSender$list", OptionValue(s.Html, "Portland Family Clinic") } });
                // Selecting the clinic fills its address into the page.
                Assert.Contains("2100 NE Broadway", s.Html);
                s.Post(Answers(true));
                Assert.Contains("PolstFormView2011.aspx?rfid=", s.Url.ToString());
            }
            // The signer's cert, verification and licence expiry come from the chosen "Jane Smith"
            // record, and the sender's address, phones and state from the chosen clinic. The date
            // signed "03/01/2025" is stored as 2025-03-01, the scanned form moves from status 1 to
            // 2, the ROI list is "1" from the patient box, and createdby is the signed-in user.
            Assert.Equal("1|3|2|1|Jane Smith|1|t|2027-12-31|2025-03-01|Portland Family Clinic|2100 NE Broadway|Portland|OR|97232|(503) 555-0100|(503) 555-0101|2|1|dataentry",
                TestDb.Scalar("SELECT concat_ws('|', f.rformstatusid, f.rformversionid, f.cprid, f.medinterventionid, f.signingphysname, f.signingphyscertid, " +
                "f.signingphysverified, f.signingphyslicenseexpiredate::date, f.signingphysdate::date, f.sendername, f.senderaddress1, f.sendercity, f.senderstateid, " +
                "f.senderzip, f.senderphone, f.senderfax, " +
                "sf.scannedformstatusid, (SELECT string_agg(roiid::text, ',') FROM polstform_roi r WHERE r.polstformid = f.polstformid), u.username) " +
                "FROM polstform f JOIN scannedform sf ON sf.scannedformid = f.scannedformid JOIN users u ON u.userid = f.createdby " +
                "WHERE f.participantid = @p0 AND f.scannedformid = @p1", pid, sf));
        }

        /// <summary>
        /// The validator message is present in the page's client script. A post without a CPR
        /// choice returns it from the server and stores no form.
        /// </summary>
        [Fact]
        public void NoCprChoiceIsRefused()
        {
            int pid = NewParticipant("NoCpr");
            using (var s = StartNewForm(pid, NewScannedForm(1)))
            {
                Assert.Contains("RequiredFieldValidator1.errormessage = \"Section A: choose a CPR option\"", s.Html);
                var values = Answers(false);
                values.Remove(P + "rblCPR");
                s.Post(values);
                Assert.Contains("Section A: choose a CPR option", s.Html);
            }
            Assert.Equal(0L, FormCount(pid));
        }

        /// <summary>
        /// A scanned form already used by another participant's form is refused for this one.
        /// </summary>
        [Fact]
        public void ScannedFormOnAnotherFormIsRefused()
        {
            int pid = NewParticipant("Taken");
            int sf = NewScannedForm(1);
            NewForm(NewParticipant("Holder"), 3, sf);
            using (var s = StartNewForm(pid, sf))
            {
                s.Post(Answers(false));
                Assert.Contains("The Scanned Form is already assigned to another Record", s.Html);
            }
            Assert.Equal(0L, FormCount(pid));
        }

        /// <summary>
        /// A participant whose existing form has status 1 cannot get a second form; that existing
        /// form keeps the count at 1.
        /// </summary>
        [Fact]
        public void SecondActiveFormIsRefused()
        {
            int pid = NewParticipant("Active");
            NewForm(pid, 1, NewScannedForm(2));
            using (var s = StartNewForm(pid, NewScannedForm(1)))
            {
                s.Post(Answers(false));
                Assert.Contains("already has 1 pending form", s.Html);
            }
            Assert.Equal(1L, FormCount(pid));
        }

        /// <summary>
        /// A status 3 form opens showing "Pending". Saving a CPR change sets it to status 1, leaves
        /// the scanned form and sender untouched, and adds an update row recording status 1.
        /// </summary>
        [Fact]
        public void PendingFormEditIsSaved()
        {
            int pid = NewParticipant("Pending");
            int sf = NewScannedForm(2);
            int rfid = NewForm(pid, 3, sf);
            TestDb.Scalar("UPDATE polstform SET filledoutbyhcp = NULL WHERE polstformid = @p0", rfid); // no HCP answer, as from an ePOLST match
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/Forms/PolstForm2011.aspx?edit=true&rfid=" + rfid + "&pid=" + pid);
                Assert.Contains("Pending", s.Html);
                Assert.DoesNotContain("Error:", s.Html);
                s.Post(new Dictionary<string, string> { { P + "rblCPR", "2" }, { P + "btnSubmit", "Save" } });
                Assert.Contains("PolstFormView2011.aspx?rfid=" + rfid, s.Url.ToString());
            }
            // The subquery must find exactly one update row: two would make the query fail, and
            // none would drop the last field from concat_ws.
            Assert.Equal("1|2|" + sf + "|Some Sender|1", TestDb.Scalar(
                "SELECT concat_ws('|', rformstatusid, cprid, scannedformid, sendername, " +
                "(SELECT rformstatuschangedto FROM polstformupdate u WHERE u.polstformid = f.polstformid)) FROM polstform f WHERE polstformid = @p0", rfid));
        }

        /// <summary>
        /// The archived form (status 2, flagged valid when archived) and the pending form share
        /// NewForm's signed date of 2025-01-02. Saving the pending form unchanged is therefore
        /// refused, and it stays at status 3.
        /// </summary>
        [Fact]
        public void DateSignedEqualToAValidFormsIsRefused()
        {
            int pid = NewParticipant("SameDay");
            int archived = NewForm(pid, 2, NewScannedForm(2));
            TestDb.Scalar("UPDATE polstform SET validformwhenarchived = true WHERE polstformid = @p0", archived);
            int rfid = NewForm(pid, 3, NewScannedForm(2));
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/Forms/PolstForm2011.aspx?edit=true&rfid=" + rfid + "&pid=" + pid);
                s.Post(new Dictionary<string, string> { { P + "btnSubmit", "Save" } });
                Assert.Contains("Error: The Date Signed is less than or equal to an existing Form's Date Signed.", s.Html);
            }
            Assert.Equal(3, TestDb.Scalar("SELECT rformstatusid FROM polstform WHERE polstformid = @p0", rfid));
        }

        [Fact]
        public void EditRecordsItsChangeNotes()
        {
            int pid = NewParticipant("Notes");
            int rfid = NewForm(pid, 1, NewScannedForm(2));
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/Forms/PolstForm2011.aspx?edit=true&rfid=" + rfid + "&pid=" + pid);
                s.Post(new Dictionary<string, string>
                {
                    { P + "rblMedIntervention", "3" }, { P + "cbROHCR", "on" }, { P + "txtAdditionalInformation", "Seen twice" }, { P + "btnSubmit", "Save" }
                });
            }
            // Each changed field gets one phrase in the update notes, old value to new with
            // (blank) for empty, joined by "; ", and the editing user's name is stored beside
            // them.
            Assert.Equal("Medical Interventions changed from 'Limited Additional Interventions' to 'Full Treatment'; " +
                "Additional Information changed from (blank) to 'Seen twice'; Discussed With changed from 'Patient' to 'Patient, Health Care Representative'|dataentry",
                TestDb.Scalar("SELECT updatenotes || '|' || updatedbyname FROM polstformupdate WHERE polstformid = @p0", rfid));
        }

        /// <summary>
        /// The form's modifieddate is pushed one minute later after the page has loaded, so the
        /// save finds a newer row than it read. The save is refused and cprid keeps NewForm's value
        /// 1.
        /// </summary>
        [Fact]
        public void FormChangedBySomeoneElseIsRefused()
        {
            int pid = NewParticipant("Changed");
            int rfid = NewForm(pid, 1, NewScannedForm(2));
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/Forms/PolstForm2011.aspx?edit=true&rfid=" + rfid + "&pid=" + pid);
                TestDb.Scalar("UPDATE polstform SET modifieddate = modifieddate + interval '1 minute' WHERE polstformid = @p0", rfid);
                s.Post(new Dictionary<string, string> { { P + "rblCPR", "2" }, { P + "btnSubmit", "Save" } });
                Assert.Contains("has been modified by another user", s.Html);
            }
            Assert.Equal(1, TestDb.Scalar("SELECT cprid FROM polstform WHERE polstformid = @p0", rfid));
        }
    }
}
