/*
 * Integration tests of the call log pages: they drive a running web host through WebSession and
 * check the results in the database through TestDb. xUnit builds a new instance for each test, so
 * the constructor inserts fresh rows every time: a participant with a unique last name, a scanned
 * form, a POLST form that points at both, and a call form whose search began five minutes ago.
 * Helpers either walk the UI to mark the participant found during the call, or write a saved call
 * straight into the callform row. Each test then gets or posts the pages and asserts on the
 * returned HTML and on the rows.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace PolstWebApp.Tests
{
    public class CallLogTests
    {
        /// <summary>
        /// Ids returned by the constructor's inserts (participantid, scannedformid, polstformid,
        /// callformid). OpeningTheScannedFormLogsTheView reassigns _cfid, and EditUrl and
        /// MakeSavedCall follow it.
        /// </summary>
        private int _pid, _sfid, _rfid, _cfid;
        /// <summary>
        /// The participant insert does not set registryid, so this value comes from the database
        /// itself and is read back after the insert.
        /// </summary>
        private string _rid;

        /// <summary>A registrant with an Active form (with its scanned form) and a call just started.</summary>
        public CallLogTests()
        {
            // The last name is "Call" plus the first 8 hex digits of a new Guid, for example
            // "Call3f2a9c1b", which keeps each test's participant apart in the shared database.
            _pid = Convert.ToInt32(TestDb.Scalar("INSERT INTO participant (lastname, firstname, birthmonth, birthday, birthyear, genderid) " +
                "VALUES (@p0, 'Ann', 3, 4, 1938, 'F') RETURNING participantid", "Call" + Guid.NewGuid().ToString("N").Substring(0, 8)));
            _rid = (string)TestDb.Scalar("SELECT registryid FROM participant WHERE participantid = @p0", _pid);
            // contentlength 8 matches the 8 bytes that convert_to stores for '%PDF-1.4'.
            _sfid = Convert.ToInt32(TestDb.Scalar("INSERT INTO scannedform (filename, contenttype, contentlength, content, scannedformstatusid) " +
                "VALUES ('call.pdf', 'application/pdf', 8, convert_to('%PDF-1.4', 'UTF8'), 2) RETURNING scannedformid"));
            // The view test expects the page to show "Do Not Attempt Resuscitation" and "Comfort
            // Measures Only" from cprid 2 and medinterventionid 1, and to show the signing
            // physician "Dr Grey".
            _rfid = Convert.ToInt32(TestDb.Scalar("INSERT INTO polstform (participantid, rformstatusid, rformversionid, scannedformid, cprid, " +
                "medinterventionid, signingphysname, signingphysdate) VALUES (@p0, 1, 2, @p1, 2, 1, 'Dr Grey', '2025-01-02') RETURNING polstformid", _pid, _sfid));
            // searchendedat is left null, so the call is still searching;
            // FoundEndsTheSearchAndOpensTheCallForm checks that it gets set.
            _cfid = Convert.ToInt32(TestDb.Scalar("INSERT INTO callform (searchstartedat) VALUES (now() - interval '5 minutes') RETURNING callformid"));
        }

        /// <summary>
        /// Opens the form view with both pid and cfid, then posts the "Participant Found" link; the
        /// returned session is on PF_CallForm.aspx, and the caller disposes it.
        /// </summary>
        private WebSession FoundDuringCall(string user, string password)
        {
            var s = WebSession.SignIn(user, password);
            s.Get("/Apps/Search/PolstFormView.aspx?pid=" + _pid + "&cfid=" + _cfid);
            s.Post(new Dictionary<string, string> { { "lnkPFound", "Participant Found" } });
            return s;
        }

        /// <summary>
        /// Only the medic unit, hospital and name vary between callers; the reason, the taken-at
        /// value and the note "first note" are fixed, so a test can look for that note after
        /// saving.
        /// </summary>
        private void SaveCall(WebSession s, string medicUnit, string hospital, string mdName)
        {
            s.Post(new Dictionary<string, string> { { "ddlMedicUnit", medicUnit }, { "ddlHospital", hospital }, { "txtMDName", mdName },
                { "ddlRequestReason", "1" }, { "ddlCallTakenAt", "1" }, { "txtNote", "first note" }, { "btnSubmit", "Save" } });
        }

        /// <summary>A call saved with a hospital, recorded and taken by the given user.</summary>
        private void MakeSavedCall(string user)
        {
            // This writes the row directly rather than through the UI. Both callrecordedby and
            // calltakenby come from @p3, so the owner of the saved call is the given user, and the
            // edit tests depend on that.
            TestDb.Scalar("UPDATE callform SET polstformid = @p1, registryid = @p2, participantfound = true, hospitalid = 2, callreasonid = 1, " +
                "calltakenat = 1, requestingname = 'Dr House', additionalnotes = 'old', searchendedat = now(), " +
                "callrecordedby = (SELECT userid FROM users WHERE username = @p3), calltakenby = (SELECT userid FROM users WHERE username = @p3) " +
                "WHERE callformid = @p0", _cfid, _rfid, _rid, user);
        }

        private string EditUrl { get { return "/Apps/Search/PF_CallForm.aspx?cfid=" + _cfid + "&pid=" + _pid; } }

        [Fact]
        public void ViewDuringCallShowsFormInForceAndLogsOneView()
        {
            using (var s = WebSession.SignIn("reader", "Reader#2026"))
            {
                s.Get("/Apps/Search/PolstFormView.aspx?pid=" + _pid + "&cfid=" + _cfid);
                Assert.Contains("Do Not Attempt Resuscitation", s.Html);
                Assert.Contains("Comfort Measures Only", s.Html);
                Assert.Contains("Dr Grey", s.Html);
                // count(*) is bigint in PostgreSQL, so the value comes back as a long and must be
                // compared with 1L.
                Assert.Equal(1L, TestDb.Scalar("SELECT count(*) FROM polstformviewlog WHERE callformid = @p0 AND polstformid = @p1", _cfid, _rfid));
            }
        }

        [Fact]
        public void FoundEndsTheSearchAndOpensTheCallForm()
        {
            using (var s = FoundDuringCall("reader", "Reader#2026"))
            {
                Assert.EndsWith("PF_CallForm.aspx", s.Url.AbsolutePath);
                Assert.Contains(_rid, s.Html);
                Assert.NotNull(TestDb.Scalar("SELECT searchendedat FROM callform WHERE callformid = @p0", _cfid));
            }
        }

        [Fact]
        public void SavingStoresTheCall()
        {
            using (var s = FoundDuringCall("dataentry", "Dataentry#2026"))
            {
                SaveCall(s, "-1", "2", "Dr House");
                // A successful save is recognised by the page writing the client call
                // CloseAndReset(); into its HTML.
                Assert.Contains("CloseAndReset();", s.Html);
                Assert.Equal(true, TestDb.Scalar("SELECT participantfound FROM callform WHERE callformid = @p0", _cfid));
                Assert.Equal(_rfid, TestDb.Scalar("SELECT polstformid FROM callform WHERE callformid = @p0", _cfid));
                Assert.Equal(_rid, TestDb.Scalar("SELECT registryid FROM callform WHERE callformid = @p0", _cfid));
                Assert.Equal("Dr House", TestDb.Scalar("SELECT requestingname FROM callform WHERE callformid = @p0 AND hospitalid = 2", _cfid));
                Assert.Equal("dataentry", TestDb.Scalar("SELECT u.username FROM callform c JOIN users u ON u.userid = c.callrecordedby WHERE callformid = @p0", _cfid));
            }
        }

        [Fact]
        public void CallOpenedByScanningIsSaved()
        {
            // Ending the search first and loading the page with cfid alone, with no pid, models a
            // call opened by scanning; the saved row keeps polstformid null.
            TestDb.Scalar("UPDATE callform SET searchendedat = now() WHERE callformid = @p0", _cfid);
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/Search/PF_CallForm.aspx?cfid=" + _cfid);
                Assert.DoesNotContain("Error:", s.Html);
                SaveCall(s, "-1", "2", "Dr House");
                Assert.Contains("CloseAndReset();", s.Html);
                Assert.Equal("first note", TestDb.Scalar("SELECT additionalnotes FROM callform WHERE callformid = @p0 AND polstformid IS NULL", _cfid));
            }
        }

        [Fact]
        public void MedicUnitAndHospitalTogetherAreRefused()
        {
            using (var s = FoundDuringCall("dataentry", "Dataentry#2026"))
            {
                // Medic unit "1" together with hospital "2" triggers the message. participantfound
                // stays false, which shows that marking the participant found does not set that
                // column; only a successful save does (see SavingStoresTheCall).
                SaveCall(s, "1", "2", "Dr House");
                Assert.Contains("Choose either a medic unit or a hospital.", s.Html);
                Assert.Equal(false, TestDb.Scalar("SELECT participantfound FROM callform WHERE callformid = @p0", _cfid));
            }
        }

        [Fact]
        public void SavedCallOnlyNotesChange()
        {
            MakeSavedCall("dataentry");
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get(EditUrl);
                // ASP.NET adds the aspNetDisabled class to a disabled control, so the hospital
                // list is locked on a saved call.
                Assert.Matches("<select[^>]*name=\"ddlHospital\"[^>]*aspNetDisabled", s.Html);
                // Only the note is posted; the check that hospitalid is still 2 shows that the
                // locked fields kept their stored values.
                s.Post(new Dictionary<string, string> { { "txtNote", "new note" }, { "btnSubmit", "Save" } });
                Assert.Equal("new note", TestDb.Scalar("SELECT additionalnotes FROM callform WHERE callformid = @p0", _cfid));
                Assert.Equal(2, TestDb.Scalar("SELECT hospitalid FROM callform WHERE callformid = @p0", _cfid));
            }
        }

        [Fact]
        public void OthersCannotEditOrDeleteASavedCall()
        {
            MakeSavedCall("admin");
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get(EditUrl);
                // The call was recorded by admin, so for dataentry the Save button is rendered
                // disabled and the delete link carries no __doPostBack script.
                Assert.Matches("<input[^>]*name=\"btnSubmit\"[^>]*disabled", s.Html);
                Assert.Contains("<a id=\"btnlDelete\" class=\"aspNetDisabled\"", s.Html);
                Assert.DoesNotContain("__doPostBack('btnlDelete'", s.Html);
            }
        }

        [Fact]
        public void DeleteRemovesTheCall()
        {
            MakeSavedCall("dataentry");
            using (var s = WebSession.SignIn("admin", "Admin#2026"))
            {
                s.Get(EditUrl);
                // An empty field set with "btnlDelete" as the second argument fires the delete
                // link. This time admin deletes a call recorded by dataentry.
                s.Post(new Dictionary<string, string>(), "btnlDelete");
                Assert.Contains("CloseAndRebind(null);", s.Html);
                // With the row gone the query finds nothing, and Scalar returns null.
                Assert.Null(TestDb.Scalar("SELECT callformid FROM callform WHERE callformid = @p0", _cfid));
            }
        }

        [Fact]
        public void OpeningTheScannedFormLogsTheView()
        {
            using (var s = FoundDuringCall("reader", "Reader#2026"))
            {
                s.Post(new Dictionary<string, string> { { "btnForm", "View POLST Form" } });
                // The button's answer is a client call to openPolstForm with the scanned form id,
                // together with one log row that ties the scanned form to both the call and the
                // POLST form.
                Assert.Contains("openPolstForm(" + _sfid + ");", s.Html);
                Assert.Equal(1L, TestDb.Scalar("SELECT count(*) FROM scannedformviewlog WHERE scannedformid = @p0 AND callformid = @p1 AND polstformid = @p2",
                    _sfid, _cfid, _rfid));
                // a reopened call, with an id that can't be taken for the form's
                _cfid = Convert.ToInt32(TestDb.Scalar("INSERT INTO callform (callformid, searchstartedat) VALUES (@p0, now()) RETURNING callformid", _rfid + 100000));
                // This fills the new row with polstformid and registryid so that its edit page
                // offers the form button. The next count is keyed on the new _cfid, so only a view
                // logged under that call counts.
                MakeSavedCall("reader");
                s.Get(EditUrl);
                s.Post(new Dictionary<string, string> { { "btnForm", "View POLST Form" } });
                Assert.Equal(1L, TestDb.Scalar("SELECT count(*) FROM scannedformviewlog WHERE scannedformid = @p0 AND callformid = @p1 AND polstformid = @p2",
                    _sfid, _cfid, _rfid));
            }
        }
    }
}
