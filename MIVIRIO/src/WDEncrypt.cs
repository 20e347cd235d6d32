using System.Security.Cryptography;

namespace WDEncrypt
{
    /// <summary>
    /// Reversible encryption of secrets for the current user (the platform's data protection).
    /// </summary>
    public static class Encryption
    {
        public static byte[] Encrypt(byte[] plainText)
        {
            return ProtectedData.Protect(plainText, null, DataProtectionScope.CurrentUser);
        }

        public static byte[] Decrypt(byte[] cipher)
        {
            return ProtectedData.Unprotect(cipher, null, DataProtectionScope.CurrentUser);
        }
    }
}
