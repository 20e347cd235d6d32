/*
 * Path helpers for the running executable's location and for a per-user local data folder that
 * holds a log file. GetFrontParlorLogFile builds on GetSmartWareDataDirectory, which creates the
 * folder on demand, so asking for the log path may create directories.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;


namespace WD_SmartWare_Upgrader.Utilities
{
    /// <summary>
    /// Helper class for dealing with logging and downloaded files
    /// </summary>
    public class FileTools
    {
        #region Constants
        const string SmartWareDataPath = @"ObsaVio\" +
                                         @"Logs\DALMEVIA SmartWare\";

        const string FrontParlorLogFile = @"SmartWareUpgrade.Log";

        #endregion Constants
        #region Methods
        public static string GetExecutablePathName()
        {
            Assembly bannerAssembly = Assembly.GetExecutingAssembly();
            // CodeBase is a file URI string, not a plain path. Program passes it to ShellExecuteEx
            // as the file to relaunch.
            return bannerAssembly.CodeBase;
        }

        public static string GetExecutableDirectory()
        {
            return Path.GetDirectoryName(Application.ExecutablePath);
        }

        public static string GetSmartWareDataDirectory()
        {
            // LocalApplicationData is per-user, unlike the machine-wide folder ApplicationLog
            // uses, so the two logs live in different places.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            path = Path.Combine(path, SmartWareDataPath);

            // Create the directory if it doesn't exist
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return (path);
        }

        public static string GetFrontParlorLogFile()
        {
            string path = GetSmartWareDataDirectory();
            path = Path.Combine(path, FrontParlorLogFile);

            return (path);
        }
        #endregion Methods
    }
}
