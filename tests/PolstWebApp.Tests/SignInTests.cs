/*
 * Signs in as different users and checks the menu each one gets, a refused login, page paths in
 * any letter case and a password change. ChangePassword.aspx is fetched in several tests only as a
 * page that renders the menu. The password test changes the dataentry password and sets it back in
 * a finally block, because the other test classes sign in with the original.
 */
using System.Collections.Generic;
using Xunit;

namespace PolstWebApp.Tests
{
    public class SignInTests
    {
        [Fact]
        public void AdminMenuHoldsTheAdministrationTabs()
        {
            using (var s = WebSession.SignIn("admin", "Admin#2026"))
            {
                // Fetched only to read the menu it renders.
                s.Get("/Apps/ChangePassword.aspx");
                Assert.Contains("Manage Lists", s.Html);
                Assert.Contains("Mass Archive", s.Html);
                Assert.Contains(">Users<", s.Html);
                Assert.Contains("Scanned Forms", s.Html);
                Assert.Contains("(Dev)", s.Html);
            }
        }

        [Fact]
        public void ReaderMenuHasSearchAndCallLogOnly()
        {
            using (var s = WebSession.SignIn("reader", "Reader#2026"))
            {
                s.Get("/Apps/ChangePassword.aspx");
                Assert.Contains("Search Registrants", s.Html);
                Assert.Contains("Call Log", s.Html);
                Assert.DoesNotContain("Scanned Forms", s.Html);
                Assert.DoesNotContain("Manage Lists", s.Html);
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            using (var s = WebSession.SignIn("admin", "not-the-password"))
            {
                // A failed login stays on Login.aspx with the failure text instead of moving on
                // into the app.
                Assert.Contains("Login.aspx", s.Url.AbsolutePath);
                Assert.Contains("was not successful", s.Html);
            }
        }

        [Fact]
        public void PagesAreReachedWhateverTheLetterCase()
        {
            using (var s = WebSession.SignIn("admin", "Admin#2026"))
            {
                // All-lowercase path; finding the ChangePassword1 control in the HTML shows that
                // the right page was served.
                s.Get("/apps/changepassword.aspx");
                Assert.Contains("ChangePassword1", s.Html);
            }
        }

        [Fact]
        public void ChangedPasswordReplacesTheOldOne()
        {
            using (var s = WebSession.SignIn("dataentry", "Dataentry#2026"))
            {
                s.Get("/Apps/ChangePassword.aspx");
                // Names follow the ChangePassword control's template container; the push button's
                // value marks it as the clicked control.
                s.Post(new Dictionary<string, string>
                {
                    { "ctl00$ContentPlaceHolder1$ChangePassword1$ChangePasswordContainerID$CurrentPassword", "Dataentry#2026" },
                    { "ctl00$ContentPlaceHolder1$ChangePassword1$ChangePasswordContainerID$NewPassword", "Changed#2026" },
                    { "ctl00$ContentPlaceHolder1$ChangePassword1$ChangePasswordContainerID$ConfirmNewPassword", "Changed#2026" },
                    { "ctl00$ContentPlaceHolder1$ChangePassword1$ChangePasswordContainerID$ChangePasswordPushButton", "Change Password" }
                });
            }
            try
            {
                // Staying on Login.aspx shows the old password no longer works.
                using (var old = WebSession.SignIn("dataentry", "Dataentry#2026"))
                    Assert.Contains("Login.aspx", old.Url.AbsolutePath);
                using (var changed = WebSession.SignIn("dataentry", "Changed#2026"))
                    Assert.DoesNotContain("Login.aspx", changed.Url.AbsolutePath);
            }
            finally
            {
                // Restores the original password so later sign-ins as dataentry, here and in other
                // classes, still succeed.
                using (var s = WebSession.SignIn("dataentry", "Changed#2026"))
                {
                    s.Get("/Apps/ChangePassword.aspx");
                    s.Post(new Dictionary<string, string>
                    {
                        { "ctl00$ContentPlaceHolder1$ChangePassword1$ChangePasswordContainerID$CurrentPassword", "Changed#2026" },
                        { "ctl00$ContentPlaceHolder1$ChangePassword1$ChangePasswordContainerID$NewPassword", "Dataentry#2026" },
                        { "ctl00$ContentPlaceHolder1$ChangePassword1$ChangePasswordContainerID$ConfirmNewPassword", "Dataentry#2026" },
                        { "ctl00$ContentPlaceHolder1$ChangePassword1$ChangePasswordContainerID$ChangePasswordPushButton", "Change Password" }
                    });
                }
            }
        }
    }
}
