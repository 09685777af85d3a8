namespace Bravavia
{
    /// <summary>
    /// Struct to hold user credentials when trying to log in.
    /// </summary>
    public struct SignInCredentials
    {
        public string username;
        public string password;
        /// <summary>
        /// Both fields default to null, as in a default-constructed struct.
        /// </summary>
        public SignInCredentials(string username = null, string password = null)
        {
            this.username = username;
            this.password = password;
        }
    }
}
