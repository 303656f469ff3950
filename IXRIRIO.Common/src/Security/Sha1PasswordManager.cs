using System.Security.Cryptography;
using System.Text;

namespace IXRIRIO.Common.Security
{
    public static class Sha1PasswordManager
    {
        /// <summary>
        ///     Hashes a password including a salt-value with SHA1 and returns the
        ///     first 8 bytes of the hash encoded as HEX-value string.
        /// </summary>
        /// <param name="a_password">
        ///     The password that shall be hashed.
        /// </param>
        /// <param name="a_salt">
        ///     The salt value.
        /// </param>
        public static string EncryptPassword(string a_password, string a_salt)
        {
            if (a_password == null)
            {
                // A null password hashes the same as an empty one. A null salt concatenates as
                // empty as well.
                a_password = "";
            }

            // ASCIIEncoding.UTF8 is the same instance as Encoding.UTF8, so non-ASCII characters
            // are kept. The salt always comes before the password.
            byte[] saltedPassword = System.Security.Cryptography.SHA1.Create().ComputeHash(ASCIIEncoding.UTF8.GetBytes(a_salt + a_password));

            string nSaltedPasswordHex = "";

            // Keeps only the first 8 of the 20 SHA-1 bytes, giving 16 upper-case hex characters.
            for (int nPos = 0; nPos < 8; nPos++)
            {
                nSaltedPasswordHex += saltedPassword[nPos].ToString("X2");
            }

            return nSaltedPasswordHex;
        }
    }
}
