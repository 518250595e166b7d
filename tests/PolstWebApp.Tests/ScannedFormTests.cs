/*
 * Exercises the scanned-form upload page, the document viewer, the scanned-forms list with its
 * status filter and delete button, and access rules, signed in as dataentry or reader. Uploads go
 * through WebSession's multipart path: Upload builds file: fields whose value is a file name and a
 * body joined by a bar. The checks then read the scannedform table through TestDb. File names are
 * fresh GUID-based strings, so counts by filename see only the current test's rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace PolstWebApp.Tests
{
    public class ScannedFormTests
    {
        /// <summary>
        /// Postback name of the grid, the target its pager raises Page$n events on.
        /// </summary>
        private const string Grid = "ctl00$ContentPlaceHolder1$RadGrid1";

        private static string NewName()
        {
            return "sf" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>
        /// btnSubmit is posted by its value, which is how WebForms sees the Upload button as
        /// clicked.
        /// </summary>
        private static Dictionary<string, string> Upload(params string[] names)
        {
            var values = new Dictionary<string, string> { { "btnSubmit", "Upload" } };
            for (int i = 0; i < names.Length; i++)
                values["file:RadUpload1$file" + i] = names[i] + ".pdf|%PDF-1.4 " + names[i];
            return values;
        }

        private static long Stored(string name)
        {
            // count(*) comes back from PostgreSQL as bigint, hence the cast to long.
            return (long)TestDb.Scalar("SELECT count(*) FROM scannedform WHERE filename = @p0", name);
        }

        /// <summary>Follows the grid's pager links to its last page.</summary>
        private static void LastPage(WebSession s)
        {
            for (int page = 1; ; )
            {
                // Highest page number among the Page$n pager targets in the current HTML, or 0
                // when the grid has no pager.
                int last = Regex.Matches(s.Html, @"Page\$(\d+)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).DefaultIfEmpty(0).Max();
                // Stops once no higher page is linked; since page starts at 1, a grid with a
                // single page or none posts nothing.
                if (last <= page) return;
                // Jumps to the highest page linked; if the pager shows only a window of pages, the
                // loop repeats until no higher number appears.
                s.Post(new Dictionary<string, string>(), Grid, "Page$" + last);
                page = last;
            }
        }

        [Fact]
        public void UploadStoresEachFileAsNewAndListsItsName()
        {
            string a = NewName(), b = NewName();
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                // With rid=2 both files go up in one post.
                s.Get("/Apps/Forms/NewScannedForm.aspx?rid=2");
                s.Post(Upload(a, b));
                Assert.Contains(a + ".pdf", s.Html);
                Assert.Contains(b + ".pdf", s.Html);
            }
            // Each file must be stored exactly once with its own bytes and length, plus PDF type,
            // status 1, uploader dataentry and a recent upload time; a 12-character name gives 9 +
            // 12 = 21 bytes.
            foreach (var name in new[] { a, b })
                Assert.Equal(1L, TestDb.Scalar("SELECT count(*) FROM scannedform sf JOIN users u ON u.userid = sf.uploadedby " +
                    "WHERE filename = @p0 AND content = @p1 AND contentlength = @p2 AND contenttype = 'application/pdf' " +
                    "AND scannedformstatusid = 1 AND u.username = 'dataentry' AND uploadeddate > localtimestamp - interval '10 minutes'",
                    name, Encoding.UTF8.GetBytes("%PDF-1.4 " + name), 9 + name.Length));
        }

        [Fact]
        public void NameAlreadyAmongNewFormsIsRefusedAndNothingStored()
        {
            string a = NewName(), c = NewName();
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/Forms/NewScannedForm.aspx?rid=2");
                s.Post(Upload(a));
                // This batch repeats a name already stored, so the whole batch is refused and c,
                // though new, is not stored either.
                s.Post(Upload(c, a));
                Assert.Contains("Could not upload any files because the following file name(s) already exist", s.Html);
            }
            Assert.Equal(1L, Stored(a));
            Assert.Equal(0L, Stored(c));
        }

        [Fact]
        public void ViewDocumentReturnsTheUploadedBytesAsPdf()
        {
            string name = NewName();
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/Forms/NewScannedForm.aspx?rid=1");
                // With rid=1 the page offers exactly one file input.
                Assert.Single(Regex.Matches(s.Html, "type=\"file\""));
                s.Post(Upload(name));
                // The new row's ID is read from the CloseAndRefreshPage call that the upload
                // response holds.
                string id = Regex.Match(s.Html, @"CloseAndRefreshPage\('(\d+)'\)").Groups[1].Value;
                var response = s.GetResponse("/Apps/ViewDocument.aspx?item=" + id);
                Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
                // The viewer sends the stored file name in Content-Disposition without an inline
                // or attachment type.
                Assert.Equal("filename=" + name + ".pdf", response.Content.Headers.GetValues("Content-Disposition").Single());
                Assert.Equal(Encoding.UTF8.GetBytes("%PDF-1.4 " + name), response.Content.ReadAsByteArrayAsync().Result);
            }
        }

        [Fact]
        public void ListShowsFormsOfTheChosenStatusAndDeletesANewOne()
        {
            string fresh = NewName(), onForm = NewName();
            // One row with status 1 and one with status 2 are inserted directly; the finally block
            // deletes both by name.
            TestDb.Scalar("INSERT INTO scannedform (filename, contenttype, contentlength, content, scannedformstatusid) VALUES (@p0, 'application/pdf', 1, @p1, 1)", fresh, new byte[] { 1 });
            TestDb.Scalar("INSERT INTO scannedform (filename, contenttype, contentlength, content, scannedformstatusid) VALUES (@p0, 'application/pdf', 1, @p1, 2)", onForm, new byte[] { 1 });
            try
            {
                using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
                {
                    s.Get("/Apps/Forms/ScannedForms.aspx");
                    LastPage(s);
                    Assert.DoesNotContain(onForm, s.Html);
                    // HTML up to the fresh row's name, so the last delete target in it is taken as
                    // that row's button; if the name is missing, IndexOf gives -1 and Substring
                    // throws.
                    string before = s.Html.Substring(0, s.Html.IndexOf(fresh));
                    // Accepts the postback target in either HTML-encoded or plain single quotes.
                    string delete = Regex.Matches(before, @"__doPostBack\((?:&#39;|')([^&']+btnDelete)").Cast<Match>().Last().Groups[1].Value;
                    s.Post(new Dictionary<string, string>(), delete);
                    Assert.Equal(0L, Stored(fresh));
                    Assert.DoesNotContain(fresh, s.Html);

                    // Status 2 is chosen by posting value 2 with the list's second item ($1) as
                    // the event target.
                    s.Post(new Dictionary<string, string> { { "ctl00$ContentPlaceHolder1$rblStatusOptions", "2" } }, "ctl00$ContentPlaceHolder1$rblStatusOptions$1");
                    LastPage(s);
                    Assert.Contains(onForm, s.Html);
                    // The status-2 list shows no delete button at all.
                    Assert.DoesNotContain("btnDelete", s.Html);
                }
            }
            finally
            {
                TestDb.Scalar("DELETE FROM scannedform WHERE filename IN (@p0, @p1)", fresh, onForm);
            }
        }

        [Fact]
        public void ReaderIsSentAwayFromUploadAndList()
        {
            using (var s = WebSession.SignIn("reader", "Reader#2026"))
            {
                s.Get("/Apps/Forms/NewScannedForm.aspx?rid=2");
                // Reader is sent to noaccess from the upload page but to SearchRegistrants from
                // the list.
                Assert.EndsWith("/noaccess.aspx", s.Url.AbsolutePath);
                Assert.Contains("You do not have access to that page.", s.Html);
                s.Get("/Apps/Forms/ScannedForms.aspx");
                Assert.EndsWith("/SearchRegistrants.aspx", s.Url.AbsolutePath);
            }
        }
    }
}
