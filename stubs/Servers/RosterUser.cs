// Part of the stand-in for the program's servers: a user of the servers' file, a teacher as it is, a student with more.
namespace Servers
{
    public class RosterUser
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// The single sign-on token that logs the user in, if any.
        /// </summary>
        public string Token { get; set; }
    }
}
