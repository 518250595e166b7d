using System;
using System.Web;
using System.Web.SessionState;
using Polst.Model;

namespace Polst.BusinessLogic.Pages
{
    /// <summary>
    /// Values kept in the ASP.NET session of the signed-in user.
    /// </summary>
    public static class SessionVars
    {
        private const string CurrentUserKey = "Polst.CurrentUser";
        private const string LastAdvancedSearchKey = "Polst.LastAdvancedSearch";

        private static HttpSessionState Session
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Session; }
        }

        /// <summary>
        /// The signed-in user's row of the users table; null when nobody is signed in. It is read
        /// from the database on first use and kept in the session, and read again when the
        /// session holds another user than the one signed in.
        /// </summary>
        public static User CurrentUser
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null || context.User == null || context.User.Identity == null
                    || !context.User.Identity.IsAuthenticated || string.IsNullOrEmpty(context.User.Identity.Name))
                {
                    return null;
                }

                string userName = context.User.Identity.Name;
                HttpSessionState session = context.Session;
                User user = session == null ? null : session[CurrentUserKey] as User;
                if (user == null || !string.Equals(user.Username, userName, StringComparison.OrdinalIgnoreCase))
                {
                    user = new UserProvider().GetUser(userName);
                    if (session != null)
                    {
                        session[CurrentUserKey] = user;
                    }
                }
                return user;
            }
        }

        /// <summary>
        /// The list or search a form view was opened from (for its back link); an empty one when none.
        /// </summary>
        public static AdvancedSearchItem LastAdvancedSearch
        {
            get { return (Session == null ? null : Session[LastAdvancedSearchKey] as AdvancedSearchItem) ?? new AdvancedSearchItem(); }
            set
            {
                if (Session != null)
                {
                    Session[LastAdvancedSearchKey] = value;
                }
            }
        }
    }
}
