using System;
using System.Data;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// Reads the registry's users (users table).
    /// </summary>
    public class UserProvider
    {
        private const string SelectUser = "SELECT userid, username, firstname, lastname, role FROM users ";

        /// <summary>
        /// The user with this user name (case is ignored); null when there is none.
        /// </summary>
        public User GetUser(string username)
        {
            if (string.IsNullOrEmpty(username))
            {
                return null;
            }
            DataTable table = PolstDb.Fill(SelectUser + "WHERE lower(username) = lower(@username)",
                PolstDb.Param("username", username));
            return table.Rows.Count == 0 ? null : ToUser(table.Rows[0]);
        }

        /// <summary>
        /// The user with this id; null when there is none.
        /// </summary>
        public User GetUser(Guid userId)
        {
            DataTable table = PolstDb.Fill(SelectUser + "WHERE userid = @userid", PolstDb.Param("userid", userId));
            return table.Rows.Count == 0 ? null : ToUser(table.Rows[0]);
        }

        private static User ToUser(DataRow row)
        {
            return new User
            {
                UserID = PolstDb.Value<Guid>(row, "userid"),
                Username = PolstDb.Value<string>(row, "username"),
                FirstName = PolstDb.Text(row, "firstname"),
                LastName = PolstDb.Text(row, "lastname"),
                Role = PolstDb.Value<string>(row, "role")
            };
        }
    }
}
