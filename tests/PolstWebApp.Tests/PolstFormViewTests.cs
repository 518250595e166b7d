/*
 * Drives the form view page, its form list, activation, the new-form link, the archive dialog and
 * the status-filtered forms list through a signed-in admin WebSession. Each test then checks the
 * returned HTML and the rows TestDb reads back. Each test seeds its own registrant under a random
 * last name through Registrant, so tests do not see each other's forms. Every Post submits the
 * page last fetched, so each one follows a Get of the page whose form it sends.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace PolstWebApp.Tests
{
    public class PolstFormViewTests
    {
        /// <summary>
        /// Naming-container prefix of the page's controls; posted field names and event targets are
        /// this plus the control ID.
        /// </summary>
        private const string P = "ctl00$ContentPlaceHolder1$";
        /// <summary>
        /// Empty value set for posts that only raise an event; it is shared, and Post only reads
        /// it.
        /// </summary>
        private static readonly Dictionary<string, string> None = new Dictionary<string, string>();

        /// <summary>A registrant with an Active form (DNR, comfort measures, patient told) and, if asked, a newer Pending one.</summary>
        private static (int Pid, int Active, int Pending, string Name) Registrant(bool withPending = true)
        {
            // Ten hex digits of a fresh GUID make the last name unique, so checks on the name or
            // on a list row match only this registrant.
            string name = "Fv" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // Scalar hands back the RETURNING column, the new participant's ID.
            int pid = (int)TestDb.Scalar("INSERT INTO participant (lastname, firstname, birthmonth, birthday, birthyear, genderid) " +
                "VALUES (@p0, 'Ann', 3, 14, 1941, 'F') RETURNING participantid", name);
            // The physician text carries the unique name, so the view check can tell this form's
            // text from any other form's.
            int active = Form(pid, 1, "Dr Active " + name, new DateTime(2024, 5, 1));
            // The single ROI row with id 1 is what ViewShowsTheFormSections expects to see as the
            // patient box checked and the HCR box empty.
            TestDb.Scalar("INSERT INTO polstform_roi (polstformid, roiid) VALUES (@p0, 1)", active);
            // The Pending form gets status 3 and a later signing date; with withPending false the
            // Pending field is 0, not a form ID.
            return (pid, active, withPending ? Form(pid, 3, "Dr Pending", new DateTime(2025, 10, 1)) : 0, name);
        }

        /// <summary>
        /// Inserts a signed form with fixed version, CPR, intervention, signer and sender choices,
        /// created by the user named admin; only the participant, status, physician and signing
        /// date vary.
        /// </summary>
        private static int Form(int pid, int status, string physician, DateTime signed)
        {
            return (int)TestDb.Scalar("INSERT INTO polstform (participantid, rformstatusid, rformversionid, cprid, medinterventionid, aanid, " +
                "formissigned, signerrelationid, signingphysname, signingphysdate, sendername, createdby) VALUES (@p0, @p1, 2, 2, 1, 1, true, 1, " +
                "@p2, @p3, 'Salem Clinic', (SELECT userid FROM users WHERE username = 'admin')) RETURNING polstformid", pid, status, physician, signed);
        }

        private static string View(int rfid, int pid)
        {
            // The form ID goes in as rfid and the participant ID as pid.
            return "/Apps/Forms/PolstFormView2011.aspx?rfid=" + rfid + "&pid=" + pid;
        }

        private static WebSession Admin()
        {
            // Each call signs in anew with its own cookie jar, so sessions share no state.
            return WebSession.SignIn("admin", "Admin#2026");
        }

        [Fact]
        public void ViewShowsTheFormSections()
        {
            var r = Registrant();
            // Markup stored in the additional information must come back HTML-encoded, which
            // proves the page escapes it rather than rendering bold text.
            TestDb.Scalar("UPDATE polstform SET additionalinformation = '<b>Lives alone</b>' WHERE polstformid = @p0", r.Active);
            using (var s = Admin())
            {
                s.Get(View(r.Active, r.Pid));
                Assert.DoesNotContain("Error:", s.Html);
                Assert.Contains("&lt;b&gt;Lives alone&lt;/b&gt;", s.Html);
                Assert.Contains("Dr Active " + r.Name, s.Html);
                Assert.Contains("Salem Clinic", s.Html);
                // The patterns allow any attributes between a control ID and its image file, since
                // only the image chosen shows which box or button is set.
                Assert.Contains("id='tclCPR'><span class='selectedRed' >Do Not Attempt", s.Html);
                Assert.Matches("imgROSPatient\"[^>]*cbChecked\\.gif", s.Html);
                Assert.Matches("imgROSHCR\"[^>]*cbEmpty\\.gif", s.Html);
                Assert.Matches("imgFormIsSignedYes\"[^>]*rbSelected\\.gif", s.Html);
            }
        }

        [Fact]
        public void FormListSwitchesToAnotherForm()
        {
            var r = Registrant();
            using (var s = Admin())
            {
                s.Get(View(r.Active, r.Pid));
                // Selecting the Pending form's ID and raising the dropdown's postback makes the
                // page move to that form; the query check expects rfid followed by another
                // parameter.
                s.Post(new Dictionary<string, string> { { P + "ddlPostForms", r.Pending.ToString() } }, P + "ddlPostForms");
                Assert.Contains("rfid=" + r.Pending + "&", s.Url.Query);
                Assert.Contains("Dr Pending", s.Html);
                Assert.DoesNotContain("Error:", s.Html);
            }
        }

        [Fact]
        public void ActivateMakesThePendingFormActive()
        {
            var r = Registrant();
            using (var s = Admin())
            {
                s.Get(View(r.Pending, r.Pid));
                // Only the button's name and value are sent, without an event target, so WebForms
                // finds the clicked button among the posted fields.
                s.Post(new Dictionary<string, string> { { P + "btnActivate", "Activate" } });
                Assert.Equal(1, TestDb.Scalar("SELECT rformstatusid FROM polstform WHERE polstformid = @p0", r.Pending));
                // Activation must also write an audit row recording the status it changed to.
                Assert.Equal("Activated Polst Form", TestDb.Scalar("SELECT updatenotes FROM polstformupdate WHERE polstformid = @p0 AND rformstatuschangedto = 1", r.Pending));
                Assert.Matches("lblFormStatus\"[^>]*>Active<", s.Html);
            }
        }

        [Fact]
        public void NewFormLinkOpensTheNewFormPage()
        {
            // No Pending form here, so the new-form link is allowed and redirects with only the
            // pid.
            var r = Registrant(false);
            using (var s = Admin())
            {
                s.Get(View(r.Active, r.Pid));
                s.Post(None, P + "btnlNew2011");
                Assert.EndsWith("/PolstForm2011.aspx", s.Url.AbsolutePath);
                Assert.Equal("?pid=" + r.Pid, s.Url.Query);
            }
        }

        [Fact]
        public void NewFormIsRefusedWhileOneIsPending()
        {
            var r = Registrant();
            using (var s = Admin())
            {
                s.Get(View(r.Active, r.Pid));
                // With a Pending form present, the page stays on the view and shows the refusal
                // instead of redirecting.
                s.Post(None, P + "btnlNew2011");
                Assert.Contains("PolstFormView2011.aspx", s.Url.AbsolutePath);
                Assert.Contains("already has a pending form", s.Html);
            }
        }

        [Fact]
        public void ArchiveRefusesAnEmptyNoteWhenTheReasonNeedsOne()
        {
            var r = Registrant();
            using (var s = Admin())
            {
                // The archive page's fields are posted under their bare names, without the
                // placeholder prefix.
                s.Get("/Apps/Forms/ArchivePolstForm.aspx?rfid=" + r.Active + "&pid=" + r.Pid);
                // Reason 4 without a txtNote value must be refused, and the form must keep status
                // 1.
                s.Post(new Dictionary<string, string> { { "rblArchiveReason", "4" }, { "btnSubmit", "Archive" } });
                Assert.Contains("Notes are required for this reason.", s.Html);
                Assert.Equal(1, TestDb.Scalar("SELECT rformstatusid FROM polstform WHERE polstformid = @p0", r.Active));
            }
        }

        [Fact]
        public void ArchiveStoresTheReasonAndTheViewShowsIt()
        {
            var r = Registrant();
            using (var s = Admin())
            {
                s.Get(View(r.Active, r.Pid));
                s.Get("/Apps/Forms/ArchivePolstForm.aspx?rfid=" + r.Active + "&pid=" + r.Pid);
                s.Post(new Dictionary<string, string> { { "rblArchiveReason", "4" }, { "txtNote", "Wrong registrant" }, { "btnSubmit", "Archive" } });
                // The CloseAndRebind call in the response marks a successful archive.
                Assert.Contains("CloseAndRebind();", s.Html);
                // Expected row: status 2, reason 4, the note, validformwhenarchived false,
                // archived by admin, an archive date set, and 2 as the highest status change in
                // polstformupdate.
                Assert.Equal("2|4|Wrong registrant|f|admin|t|2", TestDb.Scalar("SELECT concat_ws('|', f.rformstatusid, f.archivedreasonid, " +
                    "f.archivedreasonnote, f.validformwhenarchived, u.username, f.archiveddate IS NOT NULL, " +
                    "(SELECT max(rformstatuschangedto) FROM polstformupdate WHERE polstformid = f.polstformid)) " +
                    "FROM polstform f JOIN users u ON u.userid = f.archivedby WHERE f.polstformid = @p0", r.Active));

                s.Get(View(r.Active, r.Pid));
                // An empty target with the argument refreshData reloads the form, so the archived
                // fields show.
                s.Post(None, "", "refreshData");
                // Reason 4 is shown as its label text.
                Assert.Matches("lblArchivedReason\"[^>]*>Entered in error<", s.Html);
                Assert.Contains("Wrong registrant", s.Html);
            }
        }

        [Fact]
        public void FormsListByStatusOpensAFormAndTheBackLinkKeepsTheStatus()
        {
            var r = Registrant();
            using (var s = Admin())
            {
                s.Get("/Apps/PolstForms.aspx");
                // Opened without rid, the list has status option 4 checked.
                Assert.Matches("value=\"4\" checked", s.Html);
                // Choosing status 3 posts the radio list's value, with its third item ($2,
                // counting from 0) as the event target.
                s.Post(new Dictionary<string, string> { { P + "rblStatusOptions", "3" } }, P + "rblStatusOptions$2");
                // Two sorts on polstformid; the row lookup below searches only the page now shown,
                // so this registrant's Pending form has to be on it.
                s.Post(None, P + "RadGrid1", "Sort$polstformid");
                s.Post(None, P + "RadGrid1", "Sort$polstformid");
                // Finds the whole table row whose cell text is exactly the name (between > and <);
                // the tempered (?!</tr>) groups keep the match inside one row.
                var row = Regex.Match(s.Html, "<tr[^>]*>((?:(?!</tr>).)*>" + r.Name + "<(?:(?!</tr>).)*)</tr>", RegexOptions.Singleline).Value;
                // Takes the row's View link-button target, the name between the encoded &#39;
                // quotes.
                var target = Regex.Match(row, "__doPostBack\\(&#39;([^&]+btnlView)&#39;").Groups[1].Value;
                s.Post(None, target);
                // The opened view URL carries rid=1 after the form and participant IDs.
                Assert.Contains("rfid=" + r.Pending + "&pid=" + r.Pid + "&rid=1", s.Url.Query);

                // The back link must keep rid=1, and following it must restore status 3 as the
                // checked option.
                var back = Regex.Match(s.Html, "href=\"([^\"]*PolstForms\\.aspx\\?rid=1)\"[^>]*>Back to Polst Forms<");
                Assert.True(back.Success);
                s.Get(new Uri(s.Url, back.Groups[1].Value).PathAndQuery);
                Assert.Matches("value=\"3\" checked", s.Html);
            }
        }
    }
}
