using System;
using System.Security.Cryptography;

namespace SFBackEnd.App_Start
{
    /// <summary>
    /// Salted key hashing shared with the back end: PBKDF2 (HMAC-SHA1) of the password with the
    /// server's salt, as Base64. The game sends it as its AuthToken header.
    /// </summary>
    public static class SFPasswordHash
    {
        public const int Iterations = 1000;
        public const int HashByteSize = 24;

        public static string CreateHash(byte[] salt, string password)
        {
            var hash = Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty, salt ?? new byte[0], Iterations,
                HashAlgorithmName.SHA1, HashByteSize);
            return Convert.ToBase64String(hash);
        }
    }
}
