/*
 * Turns "uuid:"-prefixed share paths into IP-based or friendly-name paths by finding devices by
 * UDN, and connects shares using credentials kept per share in the current user's registry.
 * ResolveDestinationPath is the main path: on the first use of a UUID it resolves the IP, connects
 * the share through NetUseAdd, and caches the mapping in _uuid2ip, which later calls reuse until
 * ClearUuID drops it. NetUseSave writes the encrypted credentials that the two-string NetUseAdd
 * reads back under the same share string. _uuid2ip is both the cache and the lock that the resolve
 * and clear methods share.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Threading;
using System.Security.AccessControl;
using TalbeDex;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace MIVIRIO
{
    public partial class NetworkUtilities
    {
        /// <summary>
        /// Groups connection strings by host: the first two tokens of each string, with directory
        /// separators stripped, become the host key and a share name. Strings with fewer than two
        /// tokens are skipped.
        /// </summary>
        private static Dictionary<string, List<string>> Connections(List<string> connections)
        {
            var conns = new Dictionary<string, List<string>>();
            string strIP;
            string strShare;
            foreach (string conn in connections)
            {
                string[] strings = Path.Tokenize(conn);

                if (strings.Length >= 2)
                {
                    strIP = strings[0].Replace(Path.DirectorySeparatorChar.ToString(), string.Empty);
                    strShare = strings[1].Replace(Path.DirectorySeparatorChar.ToString(), string.Empty);

                    if(!conns.ContainsKey(strIP))
                    {
                        conns.Add(strIP, new List<string>());
                    }

                    List<string> list = conns[strIP];

                    // BinarySearch returns the complement of the insertion point when the share is
                    // absent, e.g. list [a, c] with share b gives ~1, so b goes in at 1; an
                    // existing share gives a non-negative index and is not added twice, keeping
                    // each list sorted and free of duplicates.
                    int index = list.BinarySearch(strShare);
                    if(index < 0)
                    {
                        list.Insert(~index, strShare);
                    }
                }
            }

            return conns;
        }

        /// <summary>
        /// Returns the first device whose UDN equals udn exactly, or null. The current UPnP list is
        /// copied first; only when it is empty and bDiscovery is true are devices built from the
        /// Devices app setting instead.
        /// </summary>
        private static Device FindDeviceByUDN(string udn, bool bDiscovery)
        {
            ObservableCollection<Device> devices = new ObservableCollection<Device>(UPnP.Devices);

            if (null == devices || 0 == devices.Count)
            {
                if( bDiscovery )
                {
                    devices = GetDevices(System.Configuration.ConfigurationSettings.AppSettings["Devices"]);
                }
            }

            Device device = null;

            if (null != devices)
            {
                foreach (Device d in devices)
                {
                    if (udn == d.UDN)
                    {
                        device = d;
                        break;
                    }
                }
            }

            return device;
        }

        //Utilities
        public static void NetUseAdd(string RemoteUUIDShare, string RemoteServerShare)
        {
            // Credentials are looked up under the exact share string passed in, so it must match
            // the string given to NetUseSave; with no key the connection uses user nobody with an
            // empty domain and password.
            string strKey = string.Format("Software\\ObsaVio\\QuateLix\\Credentials\\{0}", RemoteUUIDShare);
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(strKey);
            try
            {
                string strDomain = string.Empty;
                string strUser = "nobody";
                string strPassword = string.Empty;

                if (null != registryKey)
                {
                    strDomain = Convert.ToString(registryKey.GetValue("Domain", string.Empty, RegistryValueOptions.None));
                    strUser = Convert.ToString(registryKey.GetValue("User", "nobody", RegistryValueOptions.None));
                    byte[] cipher = (byte[])registryKey.GetValue("Password", null);

                    if (null != cipher)
                    {
                        byte[] plainText = WDEncrypt.Encryption.Decrypt(cipher);
                        // Decoded as UTF-16, mirroring how NetUseSave encodes the password before
                        // encrypting it.
                        strPassword = Encoding.Unicode.GetString(plainText);
                    }
                }

                NetUseAdd(
                            RemoteServerShare,
                            strDomain,
                            strUser,
                            strPassword);
            }
            finally
            {
                // OpenSubKey returns null when the key is absent, hence the guard before closing.
                if (null != registryKey)
                {
                    registryKey.Close();
                }
            }
        }

        public static void NetUseAdd(string share, string domain, string user, string password)
        {
            uint result = NetUseAdd(share, domain, user, password, false);
            // A result of 0x4bb triggers one retry with the last argument true; any other nonzero
            // result, including the retry's, is thrown.
            if (0x4bb == result)
            {
                result = NetUseAdd(share, domain, user, password, true);
            }

            if (0 != result)
            {
                // OR-ing with 0x80070000 wraps the Win32 code as an HRESULT, e.g. 5 becomes
                // 0x80070005, which Marshal maps to an exception.
                throw Marshal.GetExceptionForHR((int)result | unchecked((int)0x80070000));
            }
        }

        public static string ResolveUuID(string uuid)
        {
            // Unlike FindDeviceByUDN, always falls back to the Devices app setting when the UPnP
            // list is empty, and returns an empty string when no UDN matches.
            ObservableCollection<Device> devices = new ObservableCollection<Device>(UPnP.Devices);

            if (null == devices || 0 == devices.Count)
            {
                devices = GetDevices(System.Configuration.ConfigurationSettings.AppSettings["Devices"]);
            }

            string ip = string.Empty;
            if (null != devices)
            {
                foreach (Device d in devices)
                {
                    if (uuid == d.UDN)
                    {
                        ip = d.IP;
                        break;
                    }
                }
            }
            return ip;
        }

        public static void ClearUuID(string destination)
        {
            if (destination.ToLower().StartsWith("uuid:"))
            {
                lock (_uuid2ip)
                {
                    // The key is the first path segment including its uuid: prefix, the same key
                    // ResolveDestinationPath caches; removing it makes the next resolve look up
                    // the IP and connect the share again.
                    string uuid = destination.Split(
                        new char[] { Path.DirectorySeparatorChar },
                        StringSplitOptions.RemoveEmptyEntries)[0];

                    _uuid2ip.Remove(uuid);
                }
            }
        }

        public static string ResolveDestinationPath(string destinationPath)
        {
            if (string.IsNullOrEmpty(destinationPath))
            {
                return destinationPath;
            }

            string resolvedPath = destinationPath;
            // The lock is held across the device lookup and the share connection, so concurrent
            // callers wait until both finish.
            lock (_uuid2ip)
            {
                if (!destinationPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    resolvedPath = destinationPath + Path.DirectorySeparatorChar;
                }

                // Paths without a uuid: prefix come back unchanged apart from the added trailing
                // separator.
                if (resolvedPath.ToLower().StartsWith("uuid:"))
                {
                    string uuid = resolvedPath.Split( 
                        new char[] { Path.DirectorySeparatorChar }, 
                        StringSplitOptions.RemoveEmptyEntries)[0];

                    if (!_uuid2ip.ContainsKey(uuid))
                    {
                        string ipAddress = ResolveUuID(uuid);
                        if (string.IsNullOrEmpty(ipAddress))
                        {
                            return string.Empty; // UUID not resolved
                        }

                        resolvedPath = resolvedPath.Replace(uuid, ipAddress);
                        // The credential key is the caller's original destinationPath, without the
                        // added separator.
                        NetUseAdd(destinationPath, string.Format("{0}{0}?{0}UNC{0}{1}", Path.DirectorySeparatorChar, resolvedPath));
                        // Cached only after NetUseAdd returns; if it throws, nothing is cached and
                        // the next call tries again.
                        _uuid2ip.Add(uuid, ipAddress);
                    }
                    else
                    {
                        string ipAddress = _uuid2ip[uuid];
                        resolvedPath = resolvedPath.Replace(uuid, ipAddress);
                    }
                }
            }
            return resolvedPath;
        }

        public static string ResolveFriendlyPath(string destinationPath)
        {
            if (string.IsNullOrEmpty(destinationPath))
            {
                return string.Empty;
            }

            string resolvedPath = null;
            // TryEnter does not wait: if another thread holds the lock, for instance during a
            // share connection, the method returns null at once.
            if (Monitor.TryEnter(_uuid2ip))
            {
                try
                {
                    resolvedPath = destinationPath;
                    if (!destinationPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        resolvedPath = destinationPath + Path.DirectorySeparatorChar;
                    }

                    if (resolvedPath.ToLower().StartsWith("uuid:"))
                    {
                        string uuid = resolvedPath.Split(
                            new char[] { Path.DirectorySeparatorChar },
                            StringSplitOptions.RemoveEmptyEntries)[0];

                        // Discovery is off, so only devices already in the UPnP list supply a
                        // friendly name; an unknown UUID yields null rather than the raw path.
                        Device device = FindDeviceByUDN(uuid, false);
                        if (null != device)
                        {
                            resolvedPath = resolvedPath.Replace(uuid, device.FriendlyName);
                        }
                        else
                        {
                            resolvedPath = null;
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(_uuid2ip);
                }
            }
            return resolvedPath;
        }

        /// <summary>
        /// Maps each uuid: key to its resolved IP, and doubles as the lock object.
        /// </summary>
        private static Dictionary<string, string> _uuid2ip = new Dictionary<string, string>();

        ///////////////////////////////////////////////////////////////////////////////
        // Credentials registry config
        // 1. HKEY_CURRENT_USER\<credentials key>\<share>
        // 2. BINARY Password = encrypted password
        //    SZ Domain = <domain>
        //    SZ User = <user>
        public static void NetUseSave(string RemoteUUIDShare, string Domain, string User, string Password)
        {
            string strKey = string.Format("Software\\ObsaVio\\QuateLix\\Credentials\\{0}", RemoteUUIDShare);
            // CreateSubKey opens or creates the key, so values stored earlier for the same share
            // are overwritten.
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(strKey);
            try
            {
                registryKey.SetValue("Domain", Domain, RegistryValueKind.String);
                registryKey.SetValue("User", User, RegistryValueKind.String);

                // The UTF-16 bytes are encrypted and stored as a binary value, the form the
                // two-string NetUseAdd decrypts.
                byte[] plainText = Encoding.Unicode.GetBytes(Password);
                byte[] cipher = WDEncrypt.Encryption.Encrypt(plainText);

                registryKey.SetValue("Password", cipher, RegistryValueKind.Binary);
            }
            finally
            {
                if (null != registryKey)
                {
                    registryKey.Close();
                }
            }
        }
    }
}
