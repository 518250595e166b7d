using System;

namespace Polst.Model
{
    /// <summary>
    /// The sign-in identity of a user (a row of the users table).
    /// </summary>
    public class AspnetUser
    {
        public Guid UserID { get; set; }
        public string Username { get; set; }
    }

    /// <summary>
    /// A user of the registry with name and role (a row of the users table).
    /// </summary>
    public class User : AspnetUser
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Role { get; set; }
    }
}
