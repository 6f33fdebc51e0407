/*
 * Immutable username and password pair, built by login and read back to form Basic authentication
 * headers.
 */
namespace TortaTor.BusinessLogic.Code
{
    public class Credential
    {
        public Credential(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Password { get; }
        public string Username { get; }
    }
}
