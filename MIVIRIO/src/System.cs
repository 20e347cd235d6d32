using System;
using System.Security.Cryptography;
using System.Security;
using System.Data.SqlTypes;
using System.Net.Sockets;
using System.Resources;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
namespace MIVIRIO
{
    public class DebugTraceSwitches
    {
        /// <summary>
        /// These names must match the switch entries in the config file, and a switch with no entry
        /// reads as disabled.
        /// </summary>
        public static System.Diagnostics.BooleanSwitch appSwitchLogRuleParameters = new System.Diagnostics.BooleanSwitch("LogRuleParametersSwitch", "Switch in config file");
        public static System.Diagnostics.BooleanSwitch appSwitchBackupLogRuleParameters = new System.Diagnostics.BooleanSwitch("LogBackupRuleParametersSwitch", "Switch in config file");
        public static System.Diagnostics.BooleanSwitch appSwitchLogMiscellaneous = new System.Diagnostics.BooleanSwitch("LogMiscellaneousSwitch", "Switch in config file");
    }

    /// <summary>
    /// A singleton for logging debug traces.
    /// </summary>
    public partial class EventLogger : IDisposable
    {
        protected string _file;
        protected object _lock;
        protected unsafe void* _logFile;
        protected int _maxSize;
        protected StreamWriter _writer;

        /// <summary>
        /// The app's data folder (ServiceHelper.SetAccess makes it): CommonApplicationData,
        /// "Contoso Storage", "BrateTix". It holds the log and the manifests.
        /// </summary>
        internal static readonly string DataFolder = System.IO.Path.Combine(System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Contoso Storage"), "BrateTix");

        /// <summary>
        /// The log is "BrateTix.log" in the data folder. MaxSize is in megabytes (0: no limit);
        /// until it is set the log may grow to 10.
        /// </summary>
        protected EventLogger()
        {
            _lock = new object();
            _maxSize = 10;
            _file = System.IO.Path.Combine(DataFolder, "BrateTix.log");
        }

        /// <summary>
        /// Writes one timestamped line. A file that has reached MaxSize is started afresh, and a
        /// log that cannot be written loses the line rather than failing its caller.
        /// </summary>
        protected void Log(string tag, string source, string message)
        {
            lock (_lock)
            {
                try
                {
                    if (null == _writer)
                    {
                        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_file));
                        _writer = new StreamWriter(_file, true);
                        _writer.AutoFlush = true;
                    }
                    else if (_maxSize > 0 && _writer.BaseStream.Length >= (long)_maxSize * 1024 * 1024)
                    {
                        closeFile();
                        _writer = new StreamWriter(_file, false);
                        _writer.AutoFlush = true;
                    }
                    _writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}: {3}", DateTime.Now, tag, source, message);
                }
                catch (IOException)
                {
                    closeFile();
                }
                catch (UnauthorizedAccessException)
                {
                    closeFile();
                }
            }
        }

        protected void closeFile()
        {
            lock (_lock)
            {
                if (null != _writer)
                {
                    _writer.Dispose();
                    _writer = null;
                }
            }
        }

        private void cleanup()
        {
            closeFile();
        }

        public static EventLogger Singleton
        {
            get
            {
                // The instance is created on first access, under a lock so that two threads
                // cannot each make one, and every later access returns that same object.
                lock (_instanceLock)
                {
                    if (null == _instance)
                    {
                        _instance = new EventLogger();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Set the maximum size of the log file.
        /// </summary>
        public int MaxSize
        {
            set
            {
                // Values are clamped to the range 0 to 256, so 1000 becomes 256 and -5 becomes 0.
                _maxSize = Math.Min(Math.Max(0, value), 256);
            }
        }

        /// <summary>
        /// Log informational 
        /// </summary>
        /// <param name="source">Source of the message</param>
        /// <param name="message">Message to log</param>
        public void LogInformation(System.Diagnostics.BooleanSwitch appSwitch, string source, string message)
        {
            // When the switch is off the message is dropped, and a null switch throws before
            // anything is logged.
            if (appSwitch.Enabled == true)
            {
                LogInformation(source, message);
            }
        }

        /// <summary>
        /// Log informational 
        /// </summary>
        /// <param name="source">Source of the message</param>
        /// <param name="message">Message to log</param>
        public void LogInformation(string source, string message)
        {
            // The trailing space makes this tag five characters, the same width as "ERROR".
            Log("INFO ", source, message);
        }

        /// <summary>
        /// Log error
        /// </summary>
        /// <param name="source">Source of the message</param>
        /// <param name="message">Message to log</param>
        public void LogError(System.Diagnostics.BooleanSwitch appSwitch, string source, string message)
        {
            if (appSwitch.Enabled == true)
            {
                LogError(source, message);
            }
        }

        /// <summary>
        /// Log error
        /// </summary>
        /// <param name="source">Source of the message</param>
        /// <param name="message">Message to log</param>
        public void LogError(string source, string message)
        {
            Log("ERROR", source, message);
        }

        protected virtual void Dispose(bool managed)
        {
            if (managed)
            {
                cleanup();
            }
            else
            {
                closeFile();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The file is already closed here, so the runtime is told not to finalize this object.
            GC.SuppressFinalize(this);
        }

        protected static EventLogger _instance = null;
        private static readonly object _instanceLock = new object();
    }

    /// <summary>
    /// File attributes as the Win32 attribute bits (System.IO.FileAttributes holds the same values).
    /// </summary>
    public class FAttributes
    {    
        public const uint INVALID_FILE_ATTRIBUTES = 0xFFFFFFFF;

        public static uint GetAttributes(string path)
        {
            if (!System.IO.File.Exists(path) && !System.IO.Directory.Exists(path))
                return INVALID_FILE_ATTRIBUTES;
            return (uint)System.IO.File.GetAttributes(path);
        }

        public static uint GetAttributes(string path, ref FileAttributes attributes)
        {
            uint bits = GetAttributes(path);
            attributes.Size = (INVALID_FILE_ATTRIBUTES != bits && System.IO.File.Exists(path)) ? (ulong)new FileInfo(path).Length : 0;
            return bits;
        }
    }

    /// <summary>
    /// Volume names of local paths, through the same kernel32 calls that ConvertSCE makes.
    /// </summary>
    public class VolumeInfo
    {
        [DllImport("kernel32.dll", SetLastError = false)]
        extern static bool GetVolumePathName(string lpszFileName, [Out] StringBuilder lpszVolumePathName, uint cchBufferLength);

        [DllImport("kernel32.dll", SetLastError = false)]
        extern static uint GetDriveType([MarshalAs(UnmanagedType.LPStr)] string lpRootPathName);

        [DllImport("kernel32.dll", SetLastError = true)]
        extern static bool GetVolumeNameForVolumeMountPoint(string lpszVolumeMountPoint, [Out] StringBuilder lpszVolumeName, uint cchBufferLength);

        const uint DRIVE_REMOVABLE = 2;
        const uint DRIVE_FIXED = 3;

        /// <summary>
        /// The mount point (volume path) that holds a local path, or null.
        /// </summary>
        public static string VolumePathName(string path)
        {
            StringBuilder pName = new StringBuilder(256);
            return GetVolumePathName(path, pName, 256) ? pName.ToString() : null;
        }

        /// <summary>
        /// The volume name, ending in a separator, of the removable or fixed volume that holds a
        /// local path; empty for any other drive type or when a call fails.
        /// </summary>
        public static string RootFromPath(string path)
        {
            string root = String.Empty;
            string volumePath = VolumePathName(path);
            if (null != volumePath)
            {
                uint type = GetDriveType(volumePath);
                StringBuilder name = new StringBuilder(256);
                if ((DRIVE_REMOVABLE == type || DRIVE_FIXED == type) && GetVolumeNameForVolumeMountPoint(volumePath, name, 256))
                {
                    root = name.ToString();
                    if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        root += Path.DirectorySeparatorChar;
                }
            }
            return root;
        }

        /// <summary>
        /// Where a volume is mounted (its drive letter on Windows), or empty.
        /// </summary>
        public static string VolumeDriveLetter(string volume)
        {
            return VolumePathName(volume) ?? String.Empty;
        }

        public static string VolumeLabel(string volume)
        {
            string mount = VolumePathName(volume);
            return (null == mount) ? String.Empty : new DriveInfo(mount).VolumeLabel;
        }

        public static Int64 TotalCapacity(string volume)
        {
            string mount = VolumePathName(volume);
            return (null == mount) ? 0 : new DriveInfo(mount).TotalSize;
        }

        public static Int64 FreeCapacity(string volume)
        {
            string mount = VolumePathName(volume);
            return (null == mount) ? 0 : new DriveInfo(mount).AvailableFreeSpace;
        }

        /// <summary>
        /// Rewrites a path on a local volume to the volume-name form, keeping the whole path after
        /// the volume name as ConvertSCE does; uuid:, UNC and volume-name paths, and paths on other
        /// drive types, come back as given.
        /// </summary>
        public static string PathAsVolume(string path)
        {
            if (String.IsNullOrEmpty(path) || Path.IsSpecialRoot(path))
                return path;
            string root = RootFromPath(path);
            if (String.IsNullOrEmpty(root))
                return path;
            return root + path.TrimStart(Path.DirectorySeparatorChar);
        }
    }

} // end of namespace
