using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace LorbeZo
{
    public static class SpecialFolderPath
    {
        /// <summary>
        /// The application's name, under which its settings and public data are kept (as the
        /// credentials key names it: Software\ObsaVio\QuateLix).
        /// </summary>
        public static string AppName()
        {
            return "QuateLix";
        }

        /// <summary>
        /// The public (all users) folder; where the platform has none, the folder of data shared
        /// by all users.
        /// </summary>
        public static string PublicFolder()
        {
            string folder = Environment.GetEnvironmentVariable("PUBLIC");
            if (String.IsNullOrEmpty(folder))
                folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            if (String.IsNullOrEmpty(folder))
                folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return folder;
        }
    }

    /// <summary>
    /// Secrets kept in the machine's registry as binary values, encrypted for the machine.
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// The decrypted value, or an empty string when there is none.
        /// </summary>
        public static string GetDecryptedValue(RegistryKey key, string name)
        {
            byte[] cipher = key.GetValue(name) as byte[];
            if (null == cipher)
                return String.Empty;
            return Encoding.Unicode.GetString(ProtectedData.Unprotect(cipher, null, DataProtectionScope.LocalMachine));
        }

        public static void EncryptAndStore(RegistryKey key, string name, string value)
        {
            byte[] cipher = ProtectedData.Protect(Encoding.Unicode.GetBytes(value ?? String.Empty), null, DataProtectionScope.LocalMachine);
            key.SetValue(name, cipher, RegistryValueKind.Binary);
        }
    }
}
