// Stands in for the ASP.NET SQL role provider (SqlRoleProvider over the aspnet_Roles tables) that the original site
// used: a RoleProvider over users.role in PostgreSQL, one role per user. Roles compare without regard to case, as
// the code asks for both "User" and "user", "Admin" and "admin": RolePrincipal (User.IsInRole) compares
// GetRolesForUser's list without case. Only the members that User.IsInRole and the role manager call work; the
// others throw NotSupportedException.
using System;
using System.Collections.Specialized;
using System.Web.Security;
using Npgsql;

namespace PolstWebApp.Stubs
{
    public class PolstRoleProvider : RoleProvider
    {
        private string _connectionString;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);
            _connectionString = PolstMembershipProvider.ReadConnectionString(config);
        }

        public override string ApplicationName { get; set; }

        public override bool IsUserInRole(string username, string roleName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The user's one role as stored. RolePrincipal (User.IsInRole) keeps these in a case-insensitive dictionary,
        /// both in .NET and in Mono, so "user" finds "User"; returning case variants as well would make Mono's
        /// RolePrincipal throw on the duplicate key.
        /// </summary>
        public override string[] GetRolesForUser(string username)
        {
            if (string.IsNullOrEmpty(username))
                return new string[0];
            using (NpgsqlConnection conn = new NpgsqlConnection(_connectionString))
            using (NpgsqlCommand cmd = new NpgsqlCommand(
                "SELECT role FROM users WHERE lower(username) = lower(@username) AND isactive", conn))
            {
                cmd.Parameters.AddWithValue("username", username);
                conn.Open();
                object value = cmd.ExecuteScalar();
                if (value == null || value == DBNull.Value || ((string)value).Trim().Length == 0)
                    return new string[0];
                return new[] { ((string)value).Trim() };
            }
        }

        public override bool RoleExists(string roleName)
        {
            throw new NotSupportedException();
        }

        public override string[] GetAllRoles()
        {
            throw new NotSupportedException();
        }

        public override void CreateRole(string roleName)
        {
            throw new NotSupportedException();
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            throw new NotSupportedException();
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            throw new NotSupportedException();
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            throw new NotSupportedException();
        }

        public override string[] GetUsersInRole(string roleName)
        {
            throw new NotSupportedException();
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            throw new NotSupportedException();
        }
    }
}
