using System;
using Microsoft.SqlServer.Server;
using System.Security.Cryptography;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Hosting;
using System.Security;
using System.Data.SqlTypes;
using System.Net.Sockets;
using System.Resources;
namespace WDRulesEngine
{
    class DebugTraceSwitches
    {
        /// <summary>
        /// These names must match the switch entries in the config file, and a switch with no entry
        /// reads as disabled.
        /// </summary>
        public static System.Diagnostics.BooleanSwitch appSwitchLogRuleParameters = new System.Diagnostics.BooleanSwitch("LogRuleParametersSwitch", "Switch in config file");
        public static System.Diagnostics.BooleanSwitch appSwitchBackupLogRuleParameters = new System.Diagnostics.BooleanSwitch("LogBackupRuleParametersSwitch", "Switch in config file");
    }

    /// <summary>
    /// A singleton for logging debug traces.
    /// </summary>
    partial class EventLogger : IDisposable
    {
        protected string _file;
        protected object _lock;
        protected unsafe void* _logFile;
        protected int _maxSize;

        private void cleanup()
        {
            closeFile();
        }

        public static EventLogger Singleton
        {
            get
            {
                // The instance is created on first access, and every later access returns that
                // same object.
                if (null == _instance)
                {
                    _instance = new EventLogger();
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
    }

    class FAttributes
    {    
    }

    class VolumeInfo
    {
    }

} // end of namespace
