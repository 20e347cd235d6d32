/*
 * Stores and reads the application's settings and its list of network storage devices as registry
 * values under one key in HKEY_LOCAL_MACHINE, through static properties and methods that cache
 * nothing and go to the registry on each access. Each member that opens a key itself first
 * resolves the application key path from the static RegistryPath, or else from the configured
 * RegistryPath joined with SpecialFolderPath.AppName(). It then opens the key, reads or writes one
 * or more values, and closes the key in a finally block. Global options live directly on that key
 * and fall back to app config defaults when a value is missing. Per-device data lives under
 * Devices\{id} subkeys, and the SelectedDeviceID value on the application key decides which device
 * the per-device convenience properties act on. Booleans are stored as DWORD 0 or 1 and read back
 * as true for any nonzero number, while most ids, sizes and times are stored as QWORDs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Configuration;
using Microsoft.Win32;
using LorbeZo;
#pragma warning disable 1591

namespace MIVIRIO
{
    /// <summary>
    /// All members are static, and every read goes to the registry, so two reads of the same
    /// property can differ if another thread or process writes in between. Creating or writing keys
    /// under HKEY_LOCAL_MACHINE needs write access to that hive, and CreateSubKey throws without
    /// it. No member here catches that, and getters are affected too, because they also open keys
    /// through CreateSubKey.
    /// </summary>
    public class RegistrySettings
    {
        /// <summary>
        /// Override for the application key path, relative to HKEY_LOCAL_MACHINE. When it is empty,
        /// each member builds the path from the configured RegistryPath plus
        /// SpecialFolderPath.AppName(). As a plain static field it is shared by every thread and
        /// every member of the class, so once set it redirects all reads and writes until it is set
        /// back to empty.
        /// </summary>
        protected static string RegistryPath = string.Empty;

        /// <summary>
        /// Returns the key path the other members use, without opening the registry. Example: with
        /// RegistryPath empty, a configured RegistryPath of SOFTWARE\X and an AppName() of App,
        /// Path.Combine gives SOFTWARE\X\App. A missing config entry makes Path.Combine throw
        /// ArgumentNullException. The other members repeat this choice inline instead of reading
        /// this property, so a change to how the path is chosen has to be made in each of them.
        /// </summary>
        public static string RegistryAppPath
        {
            get
            {
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    return RegistryPath;
                }
                return Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
             }
        }

        /// <summary>
        /// Root folder that file paths are appended to, kept as the RootPath string value on the
        /// application key. The getter never returns an empty string. A missing or empty stored
        /// value is replaced by the public folder joined with AppName(), and that default is
        /// written back through the setter so that later reads find a stored value.
        /// </summary>
        public static string RootPath
        {
            get
            {
                string sRootPath = string.Empty;

                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                // CreateSubKey opens the key writable and creates it if absent, so reading this
                // property can create the application key as a side effect.
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    // Convert.ToString turns a missing value (null) into an empty string, which
                    // sends control into the default branch below.
                    sRootPath = Convert.ToString(rk.GetValue("RootPath"));

                    if (String.IsNullOrEmpty(sRootPath))
                    {
                        String sDefaultPath = Path.Combine(SpecialFolderPath.PublicFolder(), SpecialFolderPath.AppName());
                        sRootPath = sDefaultPath;
                        // Assigning the property runs the setter, which opens its own handle and
                        // stores the default with a trailing separator. The setter does not read
                        // the getter, so there is no recursion, and rk is still open here until
                        // the finally block.
                        RootPath = sDefaultPath;
                    }

                    // format root path to drive path format
                    sRootPath = VolumeInfo.PathAsVolume(sRootPath); 

                    // file paths are just concatenated to the root path, so we need to make sure there's a valid terminal Path.Directory
                    if (!sRootPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        // Example: if PathAsVolume returns C:\Files, the result becomes C:\Files\,
                        // while C:\Files\ is left as it is, so callers can append a file name
                        // directly.
                        sRootPath += Path.DirectorySeparatorChar; 
                    }
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
                return sRootPath;
            }
            set
            {
                // file paths are just concatenated to the root path, so we need to make sure there's a valid terminal Path.Directory
                if (!value.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    value += Path.DirectorySeparatorChar;
                }

                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }

                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    // Only the PathAsVolume form of the value is persisted, not the string the
                    // caller passed in.
                    rk.SetValue("RootPath", VolumeInfo.PathAsVolume(value));
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Parses SelectedDeviceID as a comma-separated list of decimal ids. Example: a stored
        /// string 12,34,,56 gives [12, 34, 56], because RemoveEmptyEntries drops the empty entry.
        /// Duplicates are kept in their stored order. A missing value becomes an empty string and
        /// so an empty list. When the value is the QWORD written by the SelectedDeviceID setter,
        /// Convert.ToString yields its single decimal number, so 42 gives [42].
        /// </summary>
        public static List<UInt64> GetSelectedDeviceIDs()
        {
            List<UInt64> deviceIDs = new List<UInt64>();

            string sRegPath;
            if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
            {
                sRegPath = RegistryPath;
            }
            else
            {
                sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
            }
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

            try
            {
                String[] selectedDevicesList = Convert.ToString(rk.GetValue("SelectedDeviceID")).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string selectedDevice in selectedDevicesList)
                {
                    // A non-numeric entry throws FormatException, and a negative or too large one
                    // throws OverflowException. The exception leaves the method, and the finally
                    // block still closes the key.
                    deviceIDs.Add(Convert.ToUInt64(selectedDevice));
                }
            }
            finally
            {
                if (null != rk)
                {
                    rk.Close();
                }
            }

            return deviceIDs;
        }

        /// <summary>
        /// Id of the device that SelectedDevice, SelectedDeviceName, SelectedShareName,
        /// LastPollTime and IsDeviceConnected act on. A value of 0 means nothing is selected. Those
        /// getters then return null, empty, 0 or false, and those setters that write per-device
        /// data skip the write.
        /// </summary>
        public static UInt64 SelectedDeviceID
        {
            get
            {
                UInt64 deviceID = 0;

                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    // default is checked since registry value in some cases can be blank but not null when part of the registry tree is ataken offline at runtime
                    deviceID = Convert.ToUInt64(rk.GetValue("SelectedDeviceID", "0"));
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
                
                return deviceID;
            }

            set
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    // Stored as a QWORD so a full 64-bit id fits. This replaces any
                    // comma-separated string that GetSelectedDeviceIDs would otherwise parse, so
                    // that method then sees a single id.
                    rk.SetValue("SelectedDeviceID", value, RegistryValueKind.QWord);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }
        
        /// <summary>
        /// Reads SelectedDeviceID first and then the FriendlyName of that device, opening the
        /// registry separately for each step. With no selection the getter returns empty and the
        /// setter does nothing.
        /// </summary>
        public static string SelectedDeviceName
        {
                get
                {
                    return GetDeviceName(RegistrySettings.SelectedDeviceID);
                }
                set
                {
                    SetDeviceName(RegistrySettings.SelectedDeviceID, value);
               }
        }

        /// <summary>
        /// Returns the selected device only when one is selected, its Devices subkey exists and
        /// that subkey has a non-empty ShareName; otherwise it returns null. A device passing these
        /// checks is then read in full by GetDeviceByID, which opens the subkey again.
        /// </summary>
        public static NASInfo SelectedDevice
         {
             get
             {
                string sApplicationRegistry;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sApplicationRegistry = RegistryPath;
                }
                else
                {
                    sApplicationRegistry = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                 // This first handle holds the application key, creating it if needed, until a
                 // selection is found. It is then closed and replaced by the device subkey, and
                 // the finally block closes whichever key rk holds at the end.
                 RegistryKey rk = Registry.LocalMachine.CreateSubKey(sApplicationRegistry);

                 try
                 {
                    // Read through the property, which opens its own separate handle to the same
                    // key.
                    UInt64 selectedDeviceID = SelectedDeviceID;

                    // also check for 0 to be consistent with default scenario. It is possible to have 
                    // something in registry but yet have a "blank" value if the registry path changes
                    // at runtime which simulates what would happen on a clean install if this key
                    // did not exist anyways.
                    // -or- don't bother if the device share name is null etc.
                    if(0 != selectedDeviceID)
                    {
                        rk.Close();
                        // OpenSubKey opens read-only and returns null for a missing subkey.
                        // Control then falls through to the final return null instead of creating
                        // an empty device entry.
                        rk = Registry.LocalMachine.OpenSubKey(String.Format(@"{0}\Devices\{1}", sApplicationRegistry, selectedDeviceID));

                        if (null != rk)
                        {
                            if (String.IsNullOrEmpty(Convert.ToString(rk.GetValue("ShareName"))))
                            {
                                return null; // don't bother unless there's a valid share configured
                            }
                            // GetDeviceByID opens the device subkey on a handle of its own; the
                            // handle held here is closed by the finally block once the return
                            // value has been computed.
                            return GetDeviceByID(selectedDeviceID);
                        }
                    }
                 }
                 finally
                 {
                     if (null != rk)
                     {
                         rk.Close();
                     }
                 }
                return null;
             }
             // Writes the device's fields through SetDeviceByID, then moves the selection to this
             // device only when IsCurrentSource is true. A false flag leaves SelectedDeviceID
             // unchanged, even if it currently names this device. The value must not be null:
             // SetDeviceByID skips null, but the IsCurrentSource check that follows dereferences
             // it.
             set
             {
                 // Set all device settings at once
                 SetDeviceByID(value);
                 // Now SET the currently selected device iD (definitive Id for SELECTED SOURCE)
                 if (value.IsCurrentSource)
                 {
                     // Cast from the signed DeviceID to the unsigned selection id; non-negative
                     // ids keep their value, for example 42 stays 42.
                     SelectedDeviceID = (UInt64)value.DeviceID;
                 }
             }
         }

         /// <summary>
         /// Builds one NASInfo per Devices subkey whose name parses as an unsigned 64-bit number,
         /// in the order GetSubKeyNames returns them. Example: subkeys 42, 7 and Backup give
         /// entries for 42 and 7 only. The Devices key is created if absent, so a fresh install
         /// yields an empty array rather than null.
         /// </summary>
         public static NASInfo[] Devices
             {
                get
                {
                    List<NASInfo> deviceList = new List<NASInfo>();

                    string sApplicationRegistry;
                    if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                    {
                        sApplicationRegistry = RegistryPath;
                    }
                    else
                    {
                        sApplicationRegistry = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                    }
                    RegistryKey rk = Registry.LocalMachine.CreateSubKey(String.Format(@"{0}\Devices", sApplicationRegistry));

                try
                {
                    string[] deviceKeyList = rk.GetSubKeyNames();
                    foreach (string deviceKey in deviceKeyList)
                    {
                        UInt64 dwDeviceKey = 0;
                        // Names that do not parse are skipped without error. This includes a name
                        // such as -5, which SetDeviceByID writes for a negative DeviceID.
                        if (UInt64.TryParse(deviceKey, out dwDeviceKey))
                        {
                            // Each call opens the device subkey, the application key, and the
                            // application key again through SelectedDeviceID. Listing n devices
                            // therefore opens 3n + 1 keys, so 4 devices open 13.
                            NASInfo info = GetDeviceByID(dwDeviceKey);
                            deviceList.Add(info);
                        }
                    }
                }
                finally
                {

                    if (null != rk)
                    {
                        rk.Close();
                    }
                }

                return deviceList.ToArray();
                }
         }

         /// <summary>
         /// Reads one device from Devices\{id}, or returns null when that subkey does not exist;
         /// nothing is created on that path. Missing string values come back as empty strings, most
         /// missing numbers as 0, and a missing DeviceID falls back to the requested id. ShareName
         /// and LastPollTime are not copied into the result; they are reached through their own
         /// getters.
         /// </summary>
         public static NASInfo GetDeviceByID(UInt64 dwDeviceID)
         {
            string sApplicationRegistry;
            if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
            {
                sApplicationRegistry = RegistryPath;
            }
            else
            {
                sApplicationRegistry = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
            }
             
             string DeviceKey = String.Format(@"{0}\Devices\{1}", sApplicationRegistry, dwDeviceID);
             RegistryKey rk = Registry.LocalMachine.OpenSubKey(DeviceKey);

             NASInfo info = null;

             try
             {
                 if (null != rk)
                 {
                     info = new NASInfo();

                     info.UUID = Convert.ToString(rk.GetValue("UUID"));
                     info.FriendlyName = Convert.ToString(rk.GetValue("FriendlyName"));
                     // A stored DeviceID takes precedence over the subkey name, and without one
                     // the requested id is used. This stored id, not the argument, is what
                     // IsCurrentSource is compared against below.
                     UInt64 storedDeviceID = Convert.ToUInt64(rk.GetValue("DeviceID", dwDeviceID));
                     info.DeviceID = (Int64)storedDeviceID;
                     info.DeviceUserID = (Int64)Convert.ToUInt64(rk.GetValue("DeviceUserID", "0"));
                     info.IPAddress = Convert.ToString(rk.GetValue("IPAddress"));
                     // SetDeviceByID writes the ports as QWORDs, which come back as boxed longs.
                     // Convert.ToUInt32 converts them and throws OverflowException for a number
                     // outside the UInt32 range.
                     info.HttpPort = Convert.ToUInt32(rk.GetValue("HttpPort", "0"));
                     info.HttpsPort = Convert.ToUInt32(rk.GetValue("HttpsPort", "0"));
                     info.DeviceType = Convert.ToString(rk.GetValue("DeviceType"));
                     info.ModelName = Convert.ToString(rk.GetValue("ModelName"));
                     info.ModelDescription = Convert.ToString(rk.GetValue("ModelDescription"));
                     info.PresentationURL = Convert.ToString(rk.GetValue("PresentationURL"));
                     info.Manufacturer = Convert.ToString(rk.GetValue("Manufacturer"));
                     info.SerialNumber = Convert.ToString(rk.GetValue("SerialNumber"));
                     // SetIsDeviceConnected stores a DWORD 0 or 1, and Convert.ToBoolean maps a
                     // boxed int to true for any nonzero value, so 1 gives true. When the value is
                     // missing, the "false" string default parses to false. SetDeviceByID never
                     // writes this value.
                     info.IsConnected = Convert.ToBoolean(rk.GetValue("IsDeviceConnected", "false"));

                     // Encrypted String (EncryptAndStore)
                     info.DeviceUserAuthCode = Encryption.GetDecryptedValue(rk, "DeviceUserAuthCode");

                     // The device key is closed before rk is reassigned so that the handle is not
                     // left open; the finally block closes whatever key rk is given next.
                     rk.Close();

                    rk = Registry.LocalMachine.CreateSubKey(sApplicationRegistry);

                    // Example: a stored DeviceID of 42 with SelectedDeviceID 42 gives true. With
                    // no selection, SelectedDeviceID is 0, so the result is false for any device
                    // whose stored id is not 0.
                    info.IsCurrentSource = SelectedDeviceID == storedDeviceID;

                }
             }
             finally
             {
                 if (null != rk)
                 {
                     rk.Close();
                 }
             }

            return info;
         }

         /// <summary>
         /// Writes the stored fields of a device to Devices\{DeviceID}, creating the subkey if
         /// needed, and does nothing for a null info. Values are written one at a time, so if one
         /// write throws, the earlier ones stay stored. IsCurrentSource, IsConnected and ShareName
         /// are not written here. Selection and connection state go through the SelectedDevice
         /// setter, SelectedDeviceID and SetIsDeviceConnected.
         /// </summary>
         public static void SetDeviceByID(NASInfo info)
         {
             if (null != info)
             {
                string sApplicationRegistry;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sApplicationRegistry = RegistryPath;
                }
                else
                {
                    sApplicationRegistry = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                 
                 // The subkey name is the signed DeviceID in decimal. A negative id gives a name
                 // such as -5, which the Devices property skips because it does not parse as
                 // UInt64.
                 string DeviceKey = String.Format(@"{0}\Devices\{1}", sApplicationRegistry, info.DeviceID); 
                 RegistryKey rk = Registry.LocalMachine.CreateSubKey(DeviceKey);

                 try
                 {
                     // RegistryKey.SetValue throws ArgumentNullException for a null value, so
                     // every string field written here must be non-null; an empty string is
                     // accepted.
                     rk.SetValue("UUID", info.UUID);
                     rk.SetValue("FriendlyName", info.FriendlyName);
                     rk.SetValue("DeviceID", info.DeviceID, RegistryValueKind.QWord);
                     rk.SetValue("DeviceUserID", info.DeviceUserID, RegistryValueKind.QWord);
                     rk.SetValue("IPAddress", info.IPAddress);
                     // Ports are written as QWORDs even though they are UInt32; GetDeviceByID
                     // narrows them back to UInt32 on read.
                     rk.SetValue("HttpPort", info.HttpPort, RegistryValueKind.QWord);
                     rk.SetValue("HttpsPort", info.HttpsPort, RegistryValueKind.QWord);
                     rk.SetValue("DeviceType", info.DeviceType);
                     rk.SetValue("ModelName", info.ModelName);
                     rk.SetValue("ModelDescription", info.ModelDescription);
                     rk.SetValue("PresentationURL", info.PresentationURL);
                     rk.SetValue("Manufacturer", info.Manufacturer);
                     rk.SetValue("SerialNumber", info.SerialNumber);
                     // A null or empty auth code skips the write, so a code stored earlier stays
                     // in place rather than being cleared.
                     if (!string.IsNullOrEmpty(info.DeviceUserAuthCode))
                     {
                         Encryption.EncryptAndStore(rk, "DeviceUserAuthCode", info.DeviceUserAuthCode);
                     }
                 }
                 finally
                 {
                   if (null != rk)
                   {
                     rk.Close();
                   }
                 }
             }
         }

         /// <summary>
         /// Share name of the selected device. SelectedDevice returns null unless this is
         /// non-empty, so setting it is what lets the selected device come back from that property.
         /// With no selection the getter returns empty and the setter does nothing.
         /// </summary>
         public static string SelectedShareName
         {
             get
             {
                 return GetSelectedShareName(RegistrySettings.SelectedDeviceID);
             }
             set
             {
                 SetSelectedShareName(RegistrySettings.SelectedDeviceID, value);
              }
         }

        /// <summary>
        /// Flag stored as a DWORD on the application key. When the value is missing, the default
        /// comes from the EnableHash app setting, parsed by Convert.ToBoolean. True or false in any
        /// letter case give 1 or 0, a missing setting gives false, and any other text throws
        /// FormatException.
        /// </summary>
        public static bool EnableHash
        {
            get
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                bool bEnableHash;

                try
                {
                    uint defaultVal = Convert.ToBoolean(ConfigurationSettings.AppSettings["EnableHash"]) ? 1u : 0u;
                    // Any nonzero stored number reads as true, for example 2 gives true, and only
                    // 0 gives false.
                    bEnableHash = (Convert.ToUInt32(rk.GetValue("EnableHash", defaultVal)) == 0) ? false : true;
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
                return bEnableHash;
            }

            set
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    // Written as exactly 0 or 1, whatever nonzero number was stored before.
                    int iEnableHash = (value == false) ? 0 : 1;

                    rk.SetValue("EnableHash", iEnableHash, RegistryValueKind.DWord);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Same storage, default handling and parsing as EnableHash, under the EnableShadowCopySize
        /// value and app setting.
        /// </summary>
        public static bool EnableShadowCopySize
        {
            get
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                bool bEnableShadowCopySize;

                try
                {
                    uint defaultVal = Convert.ToBoolean(ConfigurationSettings.AppSettings["EnableShadowCopySize"]) ? 1u : 0u;
                    bEnableShadowCopySize = (Convert.ToUInt32(rk.GetValue("EnableShadowCopySize", defaultVal)) == 0) ? false : true;
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
                return bEnableShadowCopySize;
            }

            set
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    int enableShadowCopySize = (value == false) ? 0 : 1;

                    rk.SetValue("EnableShadowCopySize", enableShadowCopySize, RegistryValueKind.DWord);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }

         /// <summary>
         /// Same storage, default handling and parsing as EnableHash, under the EnableShadowCopy
         /// value and app setting.
         /// </summary>
         public static bool EnableShadowCopy
         {
             get
             {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                 RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                 bool bEnableShadowCopy;

                 try
                 {
                    uint defaultVal = Convert.ToBoolean(ConfigurationSettings.AppSettings["EnableShadowCopy"]) ? 1u : 0u;
                    bEnableShadowCopy = (Convert.ToUInt32(rk.GetValue("EnableShadowCopy", defaultVal)) == 0) ? false : true;
                 }
                 finally
                 {
                     if (null != rk)
                     {
                         rk.Close();
                     }
                 }
                 return bEnableShadowCopy;
              }

              set
              {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                 RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                 try
                 {
                     int iEnableShadowCopy = (value == false) ? 0 : 1;

                     rk.SetValue("EnableShadowCopy", iEnableShadowCopy, RegistryValueKind.DWord);
                 }
                 finally
                 {
                     if (null != rk)
                     {
                         rk.Close();
                     }
                 }
              }
          }

        /// <summary>
        /// Signed 64-bit value stored as a QWORD. When it is absent, the default is the
        /// ShadowCopySize app setting parsed as UInt64 and cast to Int64. A missing setting gives
        /// 0, a negative or non-numeric one throws, and in an unchecked context a value above
        /// Int64.MaxValue becomes negative.
        /// </summary>
        public static Int64 ShadowCopySize
        {
             get
             {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                 RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);
                Int64 shadowCopySize;

                try
                {
                    Int64 defaultVal = (Int64)Convert.ToUInt64(ConfigurationSettings.AppSettings["ShadowCopySize"]);
                    // A stored QWORD comes back as a boxed long and converts directly; the config
                    // default is consulted only when the value is missing.
                    shadowCopySize = Convert.ToInt64(rk.GetValue("ShadowCopySize", defaultVal));
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }

                return shadowCopySize;
            }
            set
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    rk.SetValue("ShadowCopySize", value, RegistryValueKind.QWord);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
         }

        /// <summary>
        /// Stored, defaulted and parsed in the same way as ShadowCopySize, under the ShadowCopyTime
        /// value and app setting.
        /// </summary>
        public static Int64 ShadowCopyTime
        {
            get
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);
                Int64 shadowCopyTime;

                try
                {
                    Int64 defaultVal = (Int64)Convert.ToUInt64(ConfigurationSettings.AppSettings["ShadowCopyTime"]);
                    shadowCopyTime = Convert.ToInt64(rk.GetValue("ShadowCopyTime", defaultVal));
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }

                return shadowCopyTime;
            }

            set
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);
                try
                {
                    rk.SetValue("ShadowCopyTime", value, RegistryValueKind.QWord);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Time stored as a QWORD. The getter never writes its default, so until something assigns
        /// this property, each read computes a fresh default relative to the current time.
        /// </summary>
        public static Int64 LastShadowCopyTime
        {
            get
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);
                Int64 lastShadowCopyTime;

                try
                {
                    // The default is the time 20 days before now, as a UTC file time counted in
                    // 100-nanosecond intervals. Twenty days is 20 × 864,000,000,000 =
                    // 17,280,000,000,000 intervals.
                    Int64 defaultVal = DateTime.Now.Subtract(new TimeSpan(20, 0, 0, 0)).ToFileTimeUtc();
                    lastShadowCopyTime = Convert.ToInt64(rk.GetValue("LastShadowCopyTime", defaultVal));
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }

                return lastShadowCopyTime;
            }
            set
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    rk.SetValue("LastShadowCopyTime", value, RegistryValueKind.QWord);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
         }

         /// <summary>
         /// Poll time of the currently selected device, stored as a DWORD under that device's
         /// Devices subkey. With no selection the getter returns 0 and the setter does nothing.
         /// </summary>
         public static uint LastPollTime
         {
             get
             {
                 return GetLastPollTime(RegistrySettings.SelectedDeviceID);
             }

             set
             {   
                 SetLastPollTime(RegistrySettings.SelectedDeviceID, value);
             }
         }

        /// <summary>
        /// Unsigned 32-bit value stored as a DWORD. When it is absent, the PollInterval app setting
        /// is parsed with Convert.ToUInt32: a missing setting gives 0, and non-numeric text throws
        /// FormatException.
        /// </summary>
        public static uint PollInterval
        {
            get
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);
                uint pollInterval;

                try
                {
                    uint defaultVal =  Convert.ToUInt32(ConfigurationSettings.AppSettings["PollInterval"]);
                    pollInterval = Convert.ToUInt32(rk.GetValue("PollInterval", defaultVal));
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }

                return pollInterval;
            }
            set
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    rk.SetValue("PollInterval", value, RegistryValueKind.DWord);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Same storage, default handling and parsing as EnableHash, under the ShowNotifications
        /// value and app setting.
        /// </summary>
        public static bool ShowNotifications
        {
            get
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                bool bEnableShowNotifications;

                try
                {
                    uint defaultVal = Convert.ToBoolean(ConfigurationSettings.AppSettings["ShowNotifications"]) ? 1u : 0u;
                    bEnableShowNotifications = (Convert.ToUInt32(rk.GetValue("ShowNotifications", defaultVal)) == 0) ? false : true;
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
                return bEnableShowNotifications;
            }

            set
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    int bEnableShowNotifications = (value == false) ? 0 : 1;

                    rk.SetValue("ShowNotifications", bEnableShowNotifications, RegistryValueKind.DWord);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }

         /// <summary>
         /// 16-bit count stored as a DWORD, whose default comes from the MaxVersions app setting (a
         /// missing setting gives 0). A DWORD can hold larger numbers, so a stored value above
         /// 65535 or below 0 makes Convert.ToUInt16 throw OverflowException on read.
         /// </summary>
         public static UInt16 MaxVersions
         {
             get
             {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                 RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                 UInt16 maxVersions;

                 try
                 {
                    UInt16 defaultVal = Convert.ToUInt16(ConfigurationSettings.AppSettings["MaxVersions"]);
                    maxVersions = Convert.ToUInt16(rk.GetValue("MaxVersions", defaultVal));
                 }
                 finally
                 {
                     if (null != rk)
                     {
                         rk.Close();
                     }
                 }

                return maxVersions;
             }

             set
             {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                 RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                 try
                 {
                     rk.SetValue("MaxVersions", value, RegistryValueKind.DWord);
                 }
                 finally
                 {
                     if (null != rk)
                     {
                         rk.Close();
                     }
                 }
             }
         }

        /// <summary>
        /// Stored under IsRunning, but its default comes from the EnableApp app setting instead of
        /// a setting of the same name. Storage and parsing otherwise match EnableHash.
        /// </summary>
        public static bool IsRunning
        {
            get
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                bool bIsRunning;

                try
                {
                    uint defaultVal = Convert.ToBoolean(ConfigurationSettings.AppSettings["EnableApp"]) ? 1u : 0u;
                    // A stored IsRunning value wins over EnableApp whenever it exists, so after
                    // the setter has run once, the app setting no longer affects the result.
                    bIsRunning = (Convert.ToUInt32(rk.GetValue("IsRunning", defaultVal)) == 0) ? false : true;
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
                return bIsRunning;
            }

            set
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    int bIsRunning = (value == false) ? 0 : 1;

                    rk.SetValue("IsRunning", bIsRunning, RegistryValueKind.DWord);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Connection flag of the selected device, delegated per device. With no selection the
        /// getter returns false and the setter does nothing.
        /// </summary>
        public static bool IsDeviceConnected
        {
            get
            {
                return GetIsDeviceConnected(RegistrySettings.SelectedDeviceID);
            }
            set
            {
                SetIsDeviceConnected(RegistrySettings.SelectedDeviceID, value);
            }
        }

        /// <summary>
        /// Stored under AutoResolveConflicts, with its default taken from the AutoResolve app
        /// setting. Storage and parsing otherwise match EnableHash.
        /// </summary>
        public static bool AutoResolveConflicts
        {
            get
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                bool bEnableAutoResolveConflicts;

                try
                {
                    uint defaultVal = Convert.ToBoolean(ConfigurationSettings.AppSettings["AutoResolve"]) ? 1u : 0u;
                    // As with the other flags, a stored value overrides AutoResolve, and any
                    // nonzero number reads as true.
                    bEnableAutoResolveConflicts = (Convert.ToUInt32(rk.GetValue("AutoResolveConflicts", defaultVal)) == 0) ? false : true;
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
                return bEnableAutoResolveConflicts;
            }

            set
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    int bEnableAutoResolveConflicts = (value == false) ? 0 : 1;

                    rk.SetValue("AutoResolveConflicts", bEnableAutoResolveConflicts, RegistryValueKind.DWord);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the FriendlyName of Devices\{deviceID}. It returns empty for id 0, a missing
        /// subkey or a missing value. Id 0 returns before any key is opened.
        /// </summary>
        public static string GetDeviceName(UInt64 deviceID)
        {
            if (0 == deviceID)
            {
                return string.Empty;
            }

            string sRegPath;
            if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
            {
                sRegPath = RegistryPath;
            }
            else
            {
                sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
            }
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);
            // The FriendlyName IS effectively the Device Name being stored
            string cloudName = string.Empty;

            try
            {
                // The application key was opened through CreateSubKey, which creates it if absent,
                // and is closed at once. The device subkey is then opened read-only in its place,
                // so this getter never creates a device entry.
                rk.Close();
                rk = Registry.LocalMachine.OpenSubKey(String.Format(@"{0}\Devices\{1}", sRegPath, deviceID));
                if (null != rk)
                {
                    cloudName = Convert.ToString(rk.GetValue("FriendlyName"));
                }
            }
            finally
            {
                if (null != rk)
                {
                    rk.Close();
                }
            }

            return cloudName;
        }

        /// <summary>
        /// Writes FriendlyName for a non-zero id, creating Devices\{deviceID} if it does not exist.
        /// A subkey created this way holds only FriendlyName, yet Devices will list it.
        /// GetDeviceByID returns it with DeviceID taken from the subkey name and empty strings or
        /// zeros elsewhere. A null name throws ArgumentNullException from SetValue.
        /// </summary>
        public static void SetDeviceName(UInt64 deviceID, string deviceName)
        {
            if (0 != deviceID)
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    rk.Close();
                    rk = Registry.LocalMachine.CreateSubKey(String.Format(@"{0}\Devices\{1}", sRegPath, deviceID));

                    // The FriendlyName IS effectively the Device Name being stored
                    rk.SetValue("FriendlyName", deviceName);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Reads ShareName for whatever id is passed in, not only the selected one. It returns
        /// empty for id 0, a missing subkey or a missing value.
        /// </summary>
        public static string GetSelectedShareName(UInt64 deviceID)
        {
            if (0 == deviceID)
            {
                return string.Empty;
            }

            string sRegPath;
            if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
            {
                sRegPath = RegistryPath;
            }
            else
            {
                sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
            }
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);
            string shareName = string.Empty;

            try
            {
                rk.Close();
                rk = Registry.LocalMachine.OpenSubKey(String.Format(@"{0}\Devices\{1}", sRegPath, deviceID));
                if (null != rk)
                {
                    shareName = Convert.ToString(rk.GetValue("ShareName"));
                }
            }
            finally
            {
                if (null != rk)
                {
                    rk.Close();
                }
            }
            return shareName;
        }

        /// <summary>
        /// Writes ShareName under Devices\{deviceID} for a non-zero id, creating the subkey if
        /// needed. It is the only member in this class that writes ShareName, the value
        /// SelectedDevice checks before it returns a device.
        /// </summary>
        public static void SetSelectedShareName(UInt64 deviceID, string shareName)
        {
           if (0 != deviceID)
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    rk.Close();
                    rk = Registry.LocalMachine.CreateSubKey(String.Format(@"{0}\Devices\{1}", sRegPath, deviceID));

                    rk.SetValue("ShareName", shareName);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the LastPollTime DWORD of a device, or 0 for id 0, a missing subkey or a missing
        /// value.
        /// </summary>
        public static UInt32 GetLastPollTime(UInt64 deviceID)
        {
            if (0 == deviceID)
            {
                return 0;
            }

            string sRegPath;
            if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
            {
                sRegPath = RegistryPath;
            }
            else
            {
                sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
            }
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);
            UInt32 lastPoll = 0;

            try
            {
                rk.Close();
                rk = Registry.LocalMachine.OpenSubKey(String.Format(@"{0}\Devices\{1}", sRegPath, deviceID));
                if (null != rk)
                {
                    // The string default "0" converts to 0. A stored DWORD comes back as a boxed
                    // int, which Convert.ToUInt32 rejects with OverflowException when it is
                    // negative.
                    lastPoll = Convert.ToUInt32(rk.GetValue("LastPollTime", Convert.ToString(0)));
                }
            }
            finally
            {
                if (null != rk)
                {
                    rk.Close();
                }
            }
            return lastPoll;
        }

        /// <summary>
        /// Writes time as a DWORD under Devices\{deviceID}, creating the subkey if needed, so an
        /// unknown id gains an entry that Devices will list. Id 0 is ignored.
        /// </summary>
        public static void SetLastPollTime(UInt64 deviceID, UInt32 time)
        {
            if (0 != deviceID)
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    rk.Close();
                    rk = Registry.LocalMachine.CreateSubKey(String.Format(@"{0}\Devices\{1}", sRegPath, deviceID));

                    rk.SetValue("LastPollTime", time, RegistryValueKind.DWord);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for any nonzero IsDeviceConnected value, and false for id 0, a missing
        /// subkey or a missing value. GetDeviceByID reads the same value through Convert.ToBoolean,
        /// and both read a stored 1 as true and 0 as false.
        /// </summary>
        public static bool GetIsDeviceConnected(UInt64 deviceID)
        {
            if (0 == deviceID)
            {
                return false;
            }

            string sRegPath;
            if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
            {
                sRegPath = RegistryPath;
            }
            else
            {
                sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
            }
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);
            bool isConnected = false;

            try
            {
                rk.Close();

                rk = Registry.LocalMachine.OpenSubKey(String.Format(@"{0}\Devices\{1}", sRegPath, deviceID));

                if (null != rk)
                {
                    // Example: a stored 1 gives true; a missing value takes the "0" default, which
                    // converts to 0 and so gives false.
                    isConnected = (Convert.ToUInt32(rk.GetValue("IsDeviceConnected", "0")) == 0) ? false : true;
                }
            }
            finally
            {
                if (null != rk)
                {
                    rk.Close();
                }
            }

            return isConnected;
        }

        /// <summary>
        /// Stores connected as DWORD 1 or 0 under Devices\{deviceID}, creating the subkey if
        /// needed, so marking an unknown id creates an entry that Devices will then list. Id 0 is
        /// ignored without touching the registry.
        /// </summary>
        public static void SetIsDeviceConnected(UInt64 deviceID, bool connected)
        {
            if (0 != deviceID)
            {
                string sRegPath;
                if (!string.IsNullOrEmpty(RegistryPath)) // For localized worker thread run, RegistryPath is explicitly set on thread instance when thread starts
                {
                    sRegPath = RegistryPath;
                }
                else
                {
                    sRegPath = Path.Combine(ConfigurationSettings.AppSettings["RegistryPath"], SpecialFolderPath.AppName());
                }
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(sRegPath);

                try
                {
                    rk.Close();
                    rk = Registry.LocalMachine.CreateSubKey(String.Format(@"{0}\Devices\{1}", sRegPath, deviceID));

                    int isConnected = (connected == false) ? 0 : 1;

                    rk.SetValue("IsDeviceConnected", isConnected, RegistryValueKind.DWord);
                }
                finally
                {
                    if (null != rk)
                    {
                        rk.Close();
                    }
                }
            }
        }
    }
}
