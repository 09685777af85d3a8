namespace Bravavia
{
    /// <summary>
    /// Struct to hold user credentials when creating an account.
    /// </summary>
    public struct SignUpCredentials 
    {
        public string username;
        public string password;
        public string email;
        /// <summary>
        /// All fields default to null. As a struct, this is passed by value, so the receiver's
        /// edits don't reach the caller.
        /// </summary>
        public SignUpCredentials(string username = null, string password= null, string email = null)
        {
            this.username = username;
            this.password = password;
            this.email = email;
        }
    }
}
