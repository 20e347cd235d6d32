/*
 * Prepares a working folder under the common application data directory and reads the log size
 * limit at startup. SetAccess builds the path common data, then Contoso Storage, then the assembly
 * name, and creates each missing level with CreateDirectoryAllAccess. OnStart sets the event
 * logger's maximum size from the MaxLogFileSize application setting.
 */
using System;
using System.ServiceProcess;
using System.Text;
using MIVIRIO;
using System.Configuration;
using System.Reflection;

namespace BrateTix
{
    public class ServiceHelper
    {
        /// <summary>
        /// Sets up the environment for access requirements
        /// </summary>        
        public static void SetAccess(string serviceName)
        {
            string commonAppData = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            StringBuilder sTempBase = new StringBuilder(commonAppData);

            // A separator is added only when the path lacks one, so it never ends up doubled.
            if (!commonAppData.EndsWith(MIVIRIO.Path.DirectorySeparatorChar.ToString()))
                sTempBase.Append(MIVIRIO.Path.DirectorySeparatorChar);

            sTempBase.Append("Contoso Storage");
            sTempBase.Append(MIVIRIO.Path.DirectorySeparatorChar);
            if (!MIVIRIO.Directory.Exists(sTempBase.ToString()))
            {
                MIVIRIO.Directory.CreateDirectoryAllAccess(sTempBase.ToString());
            }

            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            string folderName;
            // The service name is used only when the assembly name is null or empty.
            if (string.IsNullOrEmpty(assemblyName))
                folderName = serviceName;
            else
                folderName = assemblyName;

            sTempBase.Append(folderName);

            if (!MIVIRIO.Directory.Exists(sTempBase.ToString()))
            {
                MIVIRIO.Directory.CreateDirectoryAllAccess(sTempBase.ToString());
            }
        }

        public static void OnStart()
        {
            try
            {
                // A missing setting yields null, which Convert.ToInt32 turns into 0. A non-numeric
                // value throws, is logged, and leaves MaxSize unchanged.
                EventLogger.Singleton.MaxSize = Convert.ToInt32(ConfigurationSettings.AppSettings["MaxLogFileSize"]);
            }
            catch (Exception ex)
            {
                EventLogger.Singleton.LogError("ServiceHelper::OnStart", String.Format("Error getting max log file size - {0}", ex.ToString()));
            }
        }
    }
}
