/*
 * Holds a user name, password and access token as public fields.
 */
namespace Credentials
{
    internal class UserCredentials
    {
        public string UserName;

        public string Password;

        public string AccessToken;
    }
}
