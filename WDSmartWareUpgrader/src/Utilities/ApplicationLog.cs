/*
 * Writes timestamped text entries to a log file in the machine-wide common application data
 * folder, through one lazily created instance. The constructor fixes the file path once.
 * GetUpdaterDataDirectory creates the folder if it is missing, so the first use of Instance may
 * create directories. Each LogEvent call opens, appends to and closes the file. The exception
 * overload formats the exception into one string and hands it to the string overload.
 */
using System;
using System.IO;


namespace WD_SmartWare_Upgrader.Utilities
{
    /// <summary>
    /// Provide logging for the updater
    /// </summary>
    /// <remarks>A singleton class</remarks>
    public sealed class ApplicationLog
    {
        #region Implementation Details

        #region Constants

        const string upgraderLogFile = @"SmartWareSoftwareUpdater.txt";
        const string SmartWareDataPath = @"ObsaVio\" +
                                         @"DALMEVIA SmartWare\";
        #endregion Constants

        #region Instance Internal State

        /// <summary>
        /// Marked volatile so the unlocked first check in Instance sees a fully constructed object
        /// published by another thread.
        /// </summary>
        private static volatile ApplicationLog _instance;
        private static readonly object syncRoot = new Object();
        private readonly string _filePath;
        #endregion Instance Internal State
        #endregion Implementation Details

        #region Constructors
        private ApplicationLog()
        {
            _filePath = GetUpdaterLogFile();
        }
        #endregion Constructors

        #region Properties and Methods
        /// <summary>
        /// Double-checked locking. The outer test skips the lock once the instance exists. The
        /// inner test under syncRoot stops two racing threads from each building an instance.
        /// </summary>
        public static ApplicationLog Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (syncRoot)
                        if (_instance == null)
                            _instance = new ApplicationLog();
                }
                return (_instance);
            }
        }

        public string LogFile
        {
            get { return (_filePath); }
        }

        public static string GetUpdaterDataDirectory()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The relative constant ends with a backslash, so the combined result is a directory
            // path with a trailing separator.
            path = Path.Combine(path, SmartWareDataPath);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return (path);
        }

        public static string GetUpdaterLogFile()
        {
            string path = GetUpdaterDataDirectory();
            path = Path.Combine(path, upgraderLogFile);

            return (path);
        }

        /// <summary>
        /// Returns only the directory, with no file name, and creates it if missing.
        /// </summary>
        public static string GetUpdaterLogFilePath()
        {
            string path = GetUpdaterDataDirectory();

            return (path);
        }

        /// <summary>
        /// Empties the log by recreating it at zero length. A missing file stays missing rather
        /// than being created.
        /// </summary>
        public void Truncate()
        {
            if (File.Exists(_filePath))
            {
                FileStream stream = File.Create(_filePath);
                stream.Close();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="eventToLog"></param>
        public void LogEvent(string eventToLog)
        {
            // The file is opened and closed per entry, also when a write fails. Any I/O failure is
            // swallowed, so logging never stops the upgrade.
            try
            {
                DateTime now = DateTime.Now;

                using (StreamWriter stream = File.AppendText(_filePath))
                {
                    // HH is the 24-hour clock. Each entry is followed by a blank line.
                    string message = String.Format("{0}>> {1}", now.ToString("MM-dd-yyyy HH:mm:ss"), eventToLog);
                    stream.WriteLine(message);
                    stream.WriteLine(String.Empty);
                }
            }
            catch
            {
                // No need to report this at all
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="excToLog"></param>
        public void LogEvent(Exception excToLog)
        {
            System.Text.StringBuilder logString = new System.Text.StringBuilder();

            // 80 dashes frame each exception entry.
            String lineDelim = new string('-', 80);

            logString.AppendLine(lineDelim);
            logString.AppendLine("Application exception:");
            logString.AppendLine(excToLog.Message);

            logString.AppendLine("Stack trace:");
            logString.AppendLine(excToLog.StackTrace);

            if (null != excToLog.InnerException)
            {
                logString.AppendLine("Inner exception:");
                // The inner exception is logged recursively as its own complete entry before this
                // outer entry is written. In the file, inner exceptions therefore appear above the
                // exception that wraps them, and the "Inner exception:" header here is followed
                // directly by the closing line.
                LogEvent(excToLog.InnerException);
            }
            logString.AppendLine(lineDelim);
            logString.AppendLine(String.Empty);

            LogEvent(logString.ToString());
        }
        #endregion Properties and Methods
    }
}
