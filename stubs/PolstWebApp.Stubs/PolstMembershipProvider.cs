// Stands in for the ASP.NET SQL membership provider (SqlMembershipProvider over the aspnet_* tables) that the
// original site signed in with: a MembershipProvider over the app's own users table in PostgreSQL. Only the members
// that ASP.NET's Login and ChangePassword controls call work; every other member throws NotSupportedException.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Security.Cryptography;
using System.Text;
using System.Web.Security;
using Npgsql;

namespace PolstWebApp.Stubs
{
    public class PolstMembershipProvider : MembershipProvider
    {
        private string _connectionString;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);
            _connectionString = ReadConnectionString(config);
        }

        public override string ApplicationName { get; set; }

        public override bool EnablePasswordReset { get { return false; } }
        public override bool EnablePasswordRetrieval { get { return false; } }
        public override bool RequiresQuestionAndAnswer { get { return false; } }
        public override bool RequiresUniqueEmail { get { return false; } }
        public override MembershipPasswordFormat PasswordFormat { get { return MembershipPasswordFormat.Hashed; } }
        /// <summary>
        /// SqlMembershipProvider uses this count with PasswordAttemptWindow to lock a user out
        /// after repeated failed sign-ins. In this stub both are fixed values, and ValidateUser
        /// records no failures, so no user is ever locked out.
        /// </summary>
        public override int MaxInvalidPasswordAttempts { get { return 5; } }
        public override int PasswordAttemptWindow { get { return 10; } }
        public override int MinRequiredPasswordLength { get { return 6; } }
        public override int MinRequiredNonAlphanumericCharacters { get { return 0; } }
        public override string PasswordStrengthRegularExpression { get { return ""; } }

        /// <summary>
        /// The connection string named by the provider's connectionStringName attribute.
        /// </summary>
        internal static string ReadConnectionString(NameValueCollection config)
        {
            string connectionStringName = config["connectionStringName"];
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (settings == null || string.IsNullOrEmpty(settings.ConnectionString))
                throw new ProviderException("Connection string '" + connectionStringName + "' was not found.");
            return settings.ConnectionString;
        }

        public override bool ValidateUser(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || password == null)
                return false;
            using (NpgsqlConnection conn = new NpgsqlConnection(_connectionString))
            using (NpgsqlCommand cmd = new NpgsqlCommand(
                "SELECT passwordhash, passwordsalt FROM users WHERE lower(username) = lower(@username) AND isactive", conn))
            {
                cmd.Parameters.AddWithValue("username", username);
                conn.Open();
                using (NpgsqlDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                        return false;
                    string hash = reader.GetString(0);
                    string salt = reader.GetString(1);
                    return string.Equals(HashPassword(password, salt), hash, StringComparison.Ordinal);
                }
            }
        }

        /// <summary>
        /// userIsOnline is ignored in this stub, whereas SqlMembershipProvider updates the user's
        /// last activity date when it is true.
        /// </summary>
        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            if (string.IsNullOrEmpty(username))
                return null;
            using (NpgsqlConnection conn = new NpgsqlConnection(_connectionString))
            using (NpgsqlCommand cmd = new NpgsqlCommand(
                "SELECT userid, username, email, isactive FROM users WHERE lower(username) = lower(@username)", conn))
            {
                cmd.Parameters.AddWithValue("username", username);
                conn.Open();
                using (NpgsqlDataReader reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                        return null;
                    Guid userId = reader.GetGuid(0);
                    string name = reader.GetString(1);
                    string email = reader.IsDBNull(2) ? null : reader.GetString(2);
                    bool isActive = reader.GetBoolean(3);
                    // The users table keeps no dates; MinValue stands for "not recorded".
                    return new MembershipUser(Name, name, userId, email, null, null, isActive, false,
                        DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
                }
            }
        }

        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            // When the new password is shorter than MinRequiredPasswordLength, this stub returns
            // false, whereas SqlMembershipProvider throws ArgumentException. It also raises no
            // ValidatingPassword event, unlike the SQL provider.
            if (newPassword == null || newPassword.Length < MinRequiredPasswordLength)
                return false;
            if (!ValidateUser(username, oldPassword))
                return false;

            string salt = NewSalt();
            using (NpgsqlConnection conn = new NpgsqlConnection(_connectionString))
            using (NpgsqlCommand cmd = new NpgsqlCommand(
                "UPDATE users SET passwordhash = @hash, passwordsalt = @salt WHERE lower(username) = lower(@username) AND isactive", conn))
            {
                cmd.Parameters.AddWithValue("hash", HashPassword(newPassword, salt));
                cmd.Parameters.AddWithValue("salt", salt);
                cmd.Parameters.AddWithValue("username", username);
                conn.Open();
                return cmd.ExecuteNonQuery() == 1;
            }
        }

        /// <summary>Base64 of 16 random bytes.</summary>
        public static string NewSalt()
        {
            byte[] salt = new byte[16];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(salt);
            }
            return Convert.ToBase64String(salt);
        }

        /// <summary>Base64(SHA256(saltBytes ++ UTF8(password))), salt given as Base64.</summary>
        public static string HashPassword(string password, string salt)
        {
            byte[] saltBytes = Convert.FromBase64String(salt);
            byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
            byte[] input = new byte[saltBytes.Length + passwordBytes.Length];
            Buffer.BlockCopy(saltBytes, 0, input, 0, saltBytes.Length);
            Buffer.BlockCopy(passwordBytes, 0, input, saltBytes.Length, passwordBytes.Length);
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(input));
            }
        }

        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion,
            string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            throw new NotSupportedException();
        }

        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion,
            string newPasswordAnswer)
        {
            throw new NotSupportedException();
        }

        public override string GetPassword(string username, string answer)
        {
            throw new NotSupportedException();
        }

        public override string ResetPassword(string username, string answer)
        {
            throw new NotSupportedException();
        }

        public override void UpdateUser(MembershipUser user)
        {
            throw new NotSupportedException();
        }

        public override bool UnlockUser(string userName)
        {
            throw new NotSupportedException();
        }

        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
        {
            throw new NotSupportedException();
        }

        public override string GetUserNameByEmail(string email)
        {
            throw new NotSupportedException();
        }

        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            throw new NotSupportedException();
        }

        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override int GetNumberOfUsersOnline()
        {
            throw new NotSupportedException();
        }

        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize,
            out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize,
            out int totalRecords)
        {
            throw new NotSupportedException();
        }
    }
}
