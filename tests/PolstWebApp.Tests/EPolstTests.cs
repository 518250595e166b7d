/*
 * Integration tests for the ePOLST submission workflow. Each test inserts its rows straight into
 * the database through TestDb and signs in a WebSession. It then drives the review, matching and
 * fail pages, or the error API, with GETs and form posts. Finally it checks both the returned HTML
 * and the rows the pages left behind. Submission and Registrant seed the two sides of a match, and
 * Name gives each test a random last name so that assertions on shared list pages pick out only
 * that test's rows.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace PolstWebApp.Tests
{
    public class EPolstTests
    {
        /// <summary>
        /// Naming-container prefix that ASP.NET puts on controls inside the master page's content
        /// placeholder; posted field names and event targets are this prefix plus the control id.
        /// </summary>
        private const string Cp = "ctl00$ContentPlaceHolder1$";

        /// <summary>Inserts a submission (with a form and its PDF when withForm) and returns its id.</summary>
        private static int Submission(string last, int status, bool withForm, params string[] errors)
        {
            // Every submission gets the same first name, birth date, gender and address, with
            // substatus 1 and the given status. Only the last name varies, so a Registrant with
            // the same last name looks like the same person.
            int id = (int)TestDb.Scalar("INSERT INTO ep_participant (lastname, firstname, birthmonth, birthday, birthyear, genderid, "
                + "address, city, stateid, zip, submissionsubstatusid, submissionstatusid) VALUES (@p0,'Jane',3,14,1941,'F','12 Elm St',"
                + "'Salem','OR','97301',1,@p1) RETURNING eparticipantid", last, status);
            if (withForm)
            {
                // The stored PDF bytes are "%PDF-1.4 " followed by the file name, e.g. "%PDF-1.4
                // Ep1a2b3c4d.pdf", so a copy made elsewhere can be traced back to this submission
                // by its content.
                object sf = TestDb.Scalar("INSERT INTO ep_scannedform (filename, content) VALUES (@p0, convert_to('%PDF-1.4 ' || @p0,'UTF8')) "
                    + "RETURNING escannedformid", last + ".pdf");
                TestDb.Scalar("INSERT INTO ep_registryform (eparticipantid, escannedformid, cprid, medinterventionid, aanid, formissigned, "
                    + "signerrelationid, signingphysname, signingphysdate, datereceived) VALUES (@p0,@p1,1,2,1,true,1,'Jane Smith','2025-11-01','2025-11-03')", id, sf);
            }
            // Errors are inserted in argument order, which later assertions rely on when they read
            // them back ordered by id.
            foreach (string e in errors)
                TestDb.Scalar("INSERT INTO ep_participanterror (eparticipantid, error) VALUES (@p0, @p1)", id, e);
            return id;
        }

        private static int Registrant(string last)
        {
            // Uses the same first name, birth date and gender as Submission, so only the last name
            // decides whether the two look alike.
            return (int)TestDb.Scalar("INSERT INTO participant (lastname, firstname, birthmonth, birthday, birthyear, genderid) "
                + "VALUES (@p0,'Jane',3,14,1941,'F') RETURNING participantid", last);
        }

        private static string Name()
        {
            // "Ep" plus the first 8 hex digits of a new GUID, e.g. "Ep3f9a0c1d".
            return "Ep" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Status 1 submissions appear on the default list and status 4 ones do not. An empty day
        /// count is rejected, and switching the status option to 4 shows the failed submission with
        /// its error text instead.
        /// </summary>
        [Fact]
        public void ReviewListShowsSubmissionsByStatus()
        {
            string received = Name(), failed = Name();
            Submission(received, 1, false);
            Submission(failed, 4, false, "Unreadable form");
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/EPolst/EParticipants.aspx");
                Assert.Contains(received, s.Html);
                Assert.DoesNotContain(failed, s.Html);
                s.Post(new Dictionary<string, string> { { Cp + "txtDaysToGet", "" }, { Cp + "btnRefresh", "Refresh" } });
                // The message label's text must begin with "Error: " after refreshing with a blank
                // day count.
                Assert.Matches("lblMessage\"[^>]*>Error: ", s.Html);
                // The event target names the third item of the status radio list (items are
                // numbered from 0), whose posted value here is 4, with a 30-day window.
                s.Post(new Dictionary<string, string> { { Cp + "rblStatusOptions", "4" }, { Cp + "txtDaysToGet", "30" } }, Cp + "rblStatusOptions$2");
                Assert.Contains(failed, s.Html);
                Assert.Contains("Unreadable form", s.Html);
                Assert.DoesNotContain(received, s.Html);
            }
        }

        /// <summary>
        /// Matching a submission to an existing registrant sets the submission to status 2, linked
        /// to that registrant. It also gives the registrant a new status 3 form carrying the
        /// submission's PDF.
        /// </summary>
        [Fact]
        public void MatchToRegistrantMakesPendingForm()
        {
            string last = Name();
            int pid = Registrant(last);
            int epid = Submission(last, 1, true);
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/EPolst/MatchingEParticipants.aspx?epid=" + epid);
                Assert.Contains("Possible matches found", s.Html);
                // the fail window closed without failing: the page reloads its data
                s.Post(new Dictionary<string, string>(), "failform", "refresh");
                // The trailing quote makes the link's id match exactly, so an expected id of 12
                // would not pass on a link to id 123.
                Assert.Contains("ViewDocument.aspx?epitem=" + TestDb.Scalar("SELECT escannedformid FROM ep_registryform WHERE eparticipantid = @p0", epid) + "\"", s.Html);
                // The button's row container id is not known beforehand, so its postback target is
                // read from the rendered __doPostBack call, where quotes arrive HTML-encoded as
                // &#39;.
                string target = Regex.Match(s.Html, "__doPostBack\\(&#39;([^&]*btnlNew2011)&#39;").Groups[1].Value;
                s.Post(new Dictionary<string, string>(), target);
                Assert.Contains("Match Submitted", s.Html);
            }
            Assert.Equal(2, TestDb.Scalar("SELECT submissionstatusid FROM ep_participant WHERE eparticipantid = @p0 AND actualparticipantid = @p1", epid, pid));
            // Content equal to "%PDF-1.4 " plus this test's file name shows that the registrant's
            // status 3 form holds this submission's scanned bytes.
            Assert.Equal("%PDF-1.4 " + last + ".pdf", TestDb.Scalar("SELECT convert_from(s.content,'UTF8') FROM polstform f "
                + "JOIN scannedform s ON s.scannedformid = f.scannedformid WHERE f.participantid = @p0 AND f.rformstatusid = 3", pid));
        }

        /// <summary>
        /// Continuing past a rejected match leads to the form view page without error. The
        /// submission ends in status 2, linked to a newly created registrant that has a status 3
        /// form.
        /// </summary>
        [Fact]
        public void ContinueMakesNewRegistrantWithPendingForm()
        {
            string last = Name();
            int existing = Registrant(last); // a possible match the user rejects (no match leaves the buttons disabled)
            int epid = Submission(last, 1, true);
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/EPolst/MatchingEParticipants.aspx?epid=" + epid);
                s.Post(new Dictionary<string, string> { { Cp + "btnContinue", "x" } });
                Assert.Contains("PolstFormView2011.aspx", s.Url.AbsolutePath);
                Assert.DoesNotContain("Error:", s.Html);
            }
            // Reading the link only where status is 2 also asserts the status, since no row gives
            // null and unboxing it to int throws.
            int pid = (int)TestDb.Scalar("SELECT actualparticipantid FROM ep_participant WHERE eparticipantid = @p0 AND submissionstatusid = 2", epid);
            // An id different from the seeded look-alike proves that a new registrant was made
            // rather than the match reused.
            Assert.NotEqual(existing, pid);
            Assert.NotNull(TestDb.Scalar("SELECT registryid FROM participant WHERE participantid = @p0 AND lastname = @p1", pid, last));
            Assert.Equal(3, TestDb.Scalar("SELECT rformstatusid FROM polstform WHERE participantid = @p0", pid));
        }

        /// <summary>
        /// Failing a submission needs a non-empty note. A blank note leaves status 1; a real note
        /// sets status 4, keeps substatus 3 and adds the note after the existing error.
        /// </summary>
        [Fact]
        public void FailWithNoteKeepsErrors()
        {
            int epid = Submission(Name(), 1, false, "Possible duplicate registrant");
            // Substatus 3 is set first so the final check can show that failing leaves it
            // unchanged.
            TestDb.Scalar("UPDATE ep_participant SET submissionsubstatusid = 3 WHERE eparticipantid = @p0", epid);
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/EPolst/FailRecord.aspx?epid=" + epid);
                // This page's fields are posted without the Cp prefix.
                s.Post(new Dictionary<string, string> { { "txtNote", "" }, { "btnSubmit", "x" } });
                Assert.Equal(1, TestDb.Scalar("SELECT submissionstatusid FROM ep_participant WHERE eparticipantid = @p0", epid));
                s.Post(new Dictionary<string, string> { { "txtNote", "Form is illegible" }, { "btnSubmit", "x" } });
                // A successful fail is recognised by the close-window script call in the response.
                Assert.Contains("CloseAndRedirect(null);", s.Html);
            }
            Assert.Equal("4|3", TestDb.Scalar("SELECT concat_ws('|', submissionstatusid, submissionsubstatusid) FROM ep_participant WHERE eparticipantid = @p0", epid));
            Assert.Equal("Possible duplicate registrant|Form is illegible", TestDb.Scalar(
                "SELECT string_agg(error, '|' ORDER BY eparticipanterrorid) FROM ep_participanterror WHERE eparticipantid = @p0", epid));
        }

        /// <summary>
        /// A submission already at status 2 cannot be failed: the message label is absent on load,
        /// appears after the post, the close script is missing and the status stays 2.
        /// </summary>
        [Fact]
        public void FailRecordRefusesSubmissionNotUploaded()
        {
            int epid = Submission(Name(), 2, false);
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/EPolst/FailRecord.aspx?epid=" + epid);
                Assert.DoesNotContain("id=\"lblMessage\"", s.Html);
                s.Post(new Dictionary<string, string> { { "txtNote", "Too late" }, { "btnSubmit", "x" } });
                Assert.Contains("id=\"lblMessage\"", s.Html);
                Assert.DoesNotContain("CloseAndRedirect(null);", s.Html);
            }
            Assert.Equal(2, TestDb.Scalar("SELECT submissionstatusid FROM ep_participant WHERE eparticipantid = @p0", epid));
        }

        /// <summary>
        /// The error API, read through a reader account, returns both errors in insertion order
        /// inside a successful JSON response.
        /// </summary>
        [Fact]
        public void ApiListsSubmissionErrors()
        {
            int epid = Submission(Name(), 4, false, "Missing signature", "Unreadable date");
            using (var s = WebSession.SignIn("reader", "Reader#2026"))
            {
                string json = s.Get("/api/EParticipantError/" + epid);
                Assert.Contains("\"Success\":true", json);
                int first = json.IndexOf("\"error\":\"Missing signature\"");
                // The check first > 0 also requires the first error to be present, since IndexOf
                // gives -1 when it is missing; the whole JSON is the failure message.
                Assert.True(first > 0 && json.IndexOf("\"error\":\"Unreadable date\"") > first, json);
            }
        }
    }
}
