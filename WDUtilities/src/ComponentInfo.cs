/*
 * Reports product and component versions. GetInstalledVersion asks Windows Installer for the first
 * product related to an upgrade code and reads its VersionString; GetProductVersion formats that
 * as Major.Minor.Build, falling back to the file version of an assembly when no installed product
 * is found. GetComponentInfo gathers FileVersionInfo for selected files in the assembly's folder
 * and, on a 64-bit OS, also in the matching folder under the other Program Files root. Errors
 * while scanning are swallowed, so callers receive whatever was collected before the failure.
 */
using System;
using System.IO;
using System.Windows;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using System.Reflection;

namespace WDUtilities
{
    public class ComponentInfo
    {
        /// <summary>
        /// Imported with SetLastError and Unicode strings; a return of 0 means a related product
        /// code was written into the buffer.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint MsiEnumRelatedProducts(string strUpgradeCode,
                int reserved,  
                int iIndex,
                [Out] StringBuilder sbProductCode);

        [DllImport("msi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int MsiGetProductInfo(string product, string property,
        [Out] StringBuilder valueBuf, ref int len);
        public const int ERROR_SUCCESS = 0;

        public static Version GetInstalledVersion(string upgradeCode)
        {
            Version productVersion = null;
            StringBuilder productCode = new StringBuilder(255);
            StringBuilder value = new StringBuilder(255);
            // In/out length in characters: it passes the value buffer's capacity and
            // MsiGetProductInfo updates it.
            int charBufSize = 255;

            // Only index 0, the first related product, is examined; a nonzero result from either
            // call leaves the result null.
            if(0 == MsiEnumRelatedProducts(upgradeCode, 0, 0, productCode))
            {
                if(0 == MsiGetProductInfo(productCode.ToString(), "VersionString", value, ref charBufSize))
                {
                    // new Version throws FormatException or ArgumentException when the string is
                    // not in version form, and that exception reaches the caller.
                    productVersion = new Version(value.ToString());
                }
            }
            return productVersion;
        }

        public static string GetProductVersion(string upgradeCode, Assembly assembly)
        {
            string version = string.Empty;
            Version productVersion = GetInstalledVersion(upgradeCode);
            if(null == productVersion)
            {                
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(assembly.Location);
                productVersion = new Version(info.FileVersion.ToString());
                if(null != productVersion)
                {
                    version = string.Format("{0}.{1}.{2}", productVersion.Major, productVersion.Minor, productVersion.Build);
                }
            }
            else
            {
                version = string.Format("{0}.{1}.{2}", productVersion.Major, productVersion.Minor, productVersion.Build);
            }
            return version;
        }

        public static string GetProductVersion(string upgradeCode)
        {
            // GetExecutingAssembly returns the assembly holding this code, so the fallback version
            // and the scanned folder are this library's, not the caller's.
            Assembly assembly = Assembly.GetExecutingAssembly();
            return GetProductVersion(upgradeCode, assembly);
        }

        public static List<FileVersionInfo> GetComponentInfo()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            return GetComponentInfo(assembly);
        }

        public static List<FileVersionInfo> GetComponentInfo(Assembly assembly)
        {
            List<FileVersionInfo> infoList = new List<FileVersionInfo>();

            try
            {
                DirectoryInfo currentWDSWFolder = new DirectoryInfo(System.IO.Path.GetDirectoryName(assembly.Location));
                infoList = GetComponentInfo(currentWDSWFolder.FullName);
                // On a 32-bit OS only the assembly's own folder is scanned.
                if(Environment.Is64BitOperatingSystem)
                {
                    try
                    {
                        // Both roots get a trailing separator so Replace matches whole folder
                        // names. Example: current "C:\Program Files (x86)\App" does not contain
                        // "C:\Program Files\", so altPath1 equals it and altPath2, "C:\Program
                        // Files\App", is scanned.
                        string path1 = Environment.ExpandEnvironmentVariables("%ProgramW6432%");
                        if(false == path1.EndsWith("" + Path.DirectorySeparatorChar))
                        {
                            path1 += Path.DirectorySeparatorChar;
                        }
                        string path2 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                        if(false == path2.EndsWith("" + Path.DirectorySeparatorChar))
                        {
                            path2 += Path.DirectorySeparatorChar;
                        }
                        string altPath1 = currentWDSWFolder.FullName.Replace(path1, path2);
                        string altPath2 = currentWDSWFolder.FullName.Replace(path2, path1);
                        // The comparison is exact and case-sensitive, as is Replace.
                        if(currentWDSWFolder.FullName == altPath1)
                        {
                            // altPath1 was not part of current folder, so current folder likely in 64bit space
                            infoList.AddRange(GetComponentInfo(altPath2));
                        }
                        else
                        {
                            // altPath2 was not part of current folder, so current folder likely NOT in 64bit space
                            infoList.AddRange(GetComponentInfo(altPath1));
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            // A failure in the alternate scan keeps the first folder's entries; a failure in the
            // first scan returns an empty list.
            return infoList;
        }

        public static List<FileVersionInfo> GetComponentInfo(string path)
        {
            List<FileVersionInfo> infoList = new List<FileVersionInfo>();
            DirectoryInfo folder = new DirectoryInfo(path);
            // A missing folder yields an empty list instead of an exception.
            if(!folder.Exists)
            {
                return infoList;
            }

            FileInfo[] fileinfos = folder.GetFiles();
            foreach(FileInfo info in fileinfos)
            {
                try
                {
                    // Kept are files with the fixed name prefix ending in "exe" or ".dll", minus
                    // names containing "vshost".
                    if(info.Name.StartsWith("DALMEVIA"))
                    {
                        if(info.Name.EndsWith("exe") || info.Name.EndsWith(".dll"))
                        {
                            if(!info.Name.Contains("vshost"))
                            {
                                FileVersionInfo version = FileVersionInfo.GetVersionInfo(info.FullName);
                                infoList.Add(version);
                            }
                        }
                    }
                    // This library is listed by exact file name, independent of the prefix filter
                    // above.
                    if("System.Data.SQLite.dll" == info.Name)
                    {
                        FileVersionInfo version = FileVersionInfo.GetVersionInfo(info.FullName);
                        infoList.Add(version);
                    }
                }
                catch
                {
                    // Files whose version info can't be read are skipped
                }
            }

            return infoList;
        }
    }
}
