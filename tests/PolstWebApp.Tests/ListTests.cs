/*
 * Tests of the admin list pages, each built on a RadGrid. A row is added through the grid's
 * command-row Add button and insert form, then found again by scraping its naming container from
 * its Edit link. It is then edited, saved and checked in the database. AddThenEdit drives the
 * three pages that have one name column and an Active checkbox, while Facility has its own named
 * fields. The last test checks that an inactive hospice is offered on the registrant page only to
 * a participant already holding it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace PolstWebApp.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Grid controls post under this prefix; the insert form's controls sit under InsertItem
        /// below it.
        /// </summary>
        private const string Grid = "ctl00$ContentPlaceHolder1$RadGrid1$";
        private const string Insert = Grid + "InsertItem$";

        private static string Unique(string prefix)
        {
            // For example, Unique("Cert") gives "Cert 1a2b3c4d".
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>The naming container (e.g. ctl05) of the grid row showing this text in its first data cell.</summary>
        private static string RowOf(WebSession s, string text)
        {
            // Matches the Edit link's postback call directly followed by a first data cell holding
            // exactly this text. The '<' after the escaped text stops "Cert 1a2b3c4d" from
            // matching the "Cert 1a2b3c4d renamed" row. The result, e.g.
            // "ctl00$ContentPlaceHolder1$RadGrid1$ctl05$", prefixes that row's field names.
            var m = Regex.Match(s.Html, "RadGrid1\\$(ctl\\d+)\\$btnEdit&#39;,&#39;&#39;\\)\">Edit</a></td><td>" + Regex.Escape(text) + "<");
            Assert.True(m.Success, "no row for " + text);
            return Grid + m.Groups[1].Value + "$";
        }

        /// <summary>Adds an entry on a Cert/HCPTitle/Hospice page (name column, then Active), then renames it and sets Active.</summary>
        private static void AddThenEdit(WebSession s, string page, string name, string newName, bool active)
        {
            s.Get(page);
            // ctl01 is the grid's command row holding Add. In the insert form, field ctl00 is the
            // name column and ctl01 the Active checkbox, posted "on" to check it and "" to clear
            // it.
            s.Post(new Dictionary<string, string>(), Grid + "ctl01$btnAdd");
            s.Post(new Dictionary<string, string> { { Insert + "ctl00", name }, { Insert + "ctl01", "on" } }, Insert + "btnInsert");
            // No insert field name left in the page means the insert form closed after a
            // successful insert.
            Assert.DoesNotContain(Insert, s.Html);
            string row = RowOf(s, name);
            s.Post(new Dictionary<string, string>(), row + "btnEdit");
            Assert.Contains("value=\"" + name + "\"", s.Html);
            s.Post(new Dictionary<string, string> { { row + "ctl00", newName }, { row + "ctl01", active ? "on" : "" } }, row + "btnSave");
            // No Save button means the row left edit mode; RowOf then fails the test unless the
            // renamed row is shown.
            Assert.DoesNotContain("btnSave", s.Html);
            RowOf(s, newName);
        }

        private static void AssertListEntry(string sql, string name, bool active)
        {
            // Scalar returns the boxed boolean active column, which is compared with the expected
            // flag; a missing row gives null and fails.
            Assert.Equal(active, TestDb.Scalar(sql, name));
        }

        [Fact]
        public void CertIsAddedThenEdited()
        {
            string name = Unique("Cert"), newName = name + " renamed";
            using (var s = WebSession.SignIn("admin", "Admin#2026"))
                AddThenEdit(s, "/Apps/Lists/Cert.aspx", name, newName, false);
            AssertListEntry("SELECT active FROM cert WHERE cert = @p0", newName, false);
        }

        [Fact]
        public void HCPTitleIsAddedThenEdited()
        {
            string name = Unique("Title"), newName = name + " renamed";
            using (var s = WebSession.SignIn("admin", "Admin#2026"))
                AddThenEdit(s, "/Apps/Lists/HCPTitle.aspx", name, newName, true);
            AssertListEntry("SELECT active FROM hcptitle WHERE hcptitle = @p0", newName, true);
        }

        [Fact]
        public void HospiceIsAddedThenEdited()
        {
            string name = Unique("Hospice"), newName = name + " renamed";
            using (var s = WebSession.SignIn("admin", "Admin#2026"))
                AddThenEdit(s, "/Apps/Lists/Hospice.aspx", name, newName, true);
            AssertListEntry("SELECT active FROM hospice WHERE hospice = @p0", newName, true);
        }

        /// <summary>
        /// Facility uses named controls. The insert stores state, county id 5, zip and Active. An
        /// edit that clears county, zip and Active reads back empty and false, while address, city
        /// and state read back as entered.
        /// </summary>
        [Fact]
        public void FacilityIsAddedThenEdited()
        {
            string name = Unique("Facility");
            using (var s = WebSession.SignIn("admin", "Admin#2026"))
            {
                s.Get("/Apps/Lists/Facility.aspx");
                s.Post(new Dictionary<string, string>(), Grid + "ctl01$btnAdd");
                s.Post(new Dictionary<string, string>
                {
                    { Insert + "txtName", name }, { Insert + "txtAddress", "1 Oak St" }, { Insert + "txtAptNumber", "4B" },
                    { Insert + "txtCity", "Salem" }, { Insert + "ddlState", "OR" }, { Insert + "ddlCounty", "5" },
                    { Insert + "txtZip", "97301" }, { Insert + "chkActive", "on" }
                }, Insert + "btnInsert");
                Assert.Equal("OR|5|97301|True", TestDb.Scalar(
                    "SELECT stateid || '|' || countyid || '|' || zip || '|' || CASE WHEN active THEN 'True' ELSE 'False' END FROM facility WHERE name = @p0", name));

                string row = RowOf(s, name);
                s.Post(new Dictionary<string, string>(), row + "btnEdit");
                // The edit form must preselect county 5, as saved by the insert.
                Assert.Contains("<option selected=\"selected\" value=\"5\">", s.Html);
                s.Post(new Dictionary<string, string>
                {
                    { row + "txtName", name + " renamed" }, { row + "ddlCounty", "" }, { row + "txtZip", "" }, { row + "chkActive", "" }
                }, row + "btnSave");
                RowOf(s, name + " renamed");
            }
            // County and zip are joined with no separator, each through coalesce because || with a
            // null yields null in PostgreSQL. With both empty the middle reads "OR||False".
            Assert.Equal("1 Oak St|Salem|OR||False", TestDb.Scalar(
                "SELECT address || '|' || city || '|' || stateid || '|' || coalesce(countyid::text, '') || coalesce(zip, '') || '|' "
                + "|| CASE WHEN active THEN 'True' ELSE 'False' END FROM facility WHERE name = @p0", name + " renamed"));
        }

        /// <summary>
        /// Two hospices are added, one left active and one made inactive. The registrant page for a
        /// participant without a hospice lists only the active one, while the page for the
        /// participant holding the inactive one lists that one too.
        /// </summary>
        [Fact]
        public void InactiveHospiceIsOfferedOnlyToTheRegistrantHoldingIt()
        {
            string kept = Unique("Hospice"), dropped = Unique("Hospice");
            using (var s = WebSession.SignIn("admin", "Admin#2026"))
            {
                // Passing the same name as newName makes the edit step only set Active.
                AddThenEdit(s, "/Apps/Lists/Hospice.aspx", kept, kept, true);
                AddThenEdit(s, "/Apps/Lists/Hospice.aspx", dropped, dropped, false);
                object droppedId = TestDb.Scalar("SELECT hospiceid FROM hospice WHERE hospice = @p0", dropped);
                object other = TestDb.Scalar("INSERT INTO participant (lastname, firstname, birthmonth, birthday, birthyear, genderid) "
                    + "VALUES ('Lister', 'Ann', 1, 2, 1950, 'F') RETURNING participantid");
                object holder = TestDb.Scalar("INSERT INTO participant (lastname, firstname, birthmonth, birthday, birthyear, genderid, hospiceid) "
                    + "VALUES ('Lister', 'Bob', 1, 2, 1950, 'M', @p0) RETURNING participantid", droppedId);

                s.Get("/Apps/Forms/Registrant.aspx?pid=" + other);
                Assert.Contains(">" + kept + "</option>", s.Html);
                Assert.DoesNotContain(dropped, s.Html);
                s.Get("/Apps/Forms/Registrant.aspx?pid=" + holder);
                Assert.Contains(">" + dropped + "</option>", s.Html);
            }
        }
    }
}
