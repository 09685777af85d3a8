// Stand-in for the SmartFoxServer 2X client API: Sfs2X.Util (PasswordUtil) and the Sfs2X.Logging namespace,
// which the game imports without using anything from it.
using System.Security.Cryptography;
using System.Text;

namespace Sfs2X.Util
{
    public static class PasswordUtil
    {
        /// <summary>The MD5 digest of the UTF-8 text, as 32 lower-case hex digits.</summary>
        public static string MD5Password(string pass)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(pass ?? ""));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}

namespace Sfs2X.Logging
{
    public enum LogLevel { DEBUG = 100, INFO = 200, WARN = 300, ERROR = 400 }
}
