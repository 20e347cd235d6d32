/*
 * Keeps a case-insensitive name/value table, built once from the command line and then extended
 * from a setup parameters XML file, for lookup anywhere in the process. CreateInstance must be
 * called once, before SetKeyValue or either Lookup; these reach the table through Instance, which
 * trips a Trace assertion otherwise. Values read from the file go into TASK, FORM, DRIVE and, for
 * screens other than HOME, X and Y. The file is then deleted. Because SetKeyValue replaces
 * existing keys, file values overwrite same-named command-line arguments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace WD_SmartWare_Upgrader.Utilities
{
    /// <summary>
    /// Singleton responsible for holding the arguments passed into the updater
    /// </summary>
    class CommandLineArgumentsMgr
    {
        #region Instance Internal State

        private static CommandLineArgumentsMgr _instance;
        private Dictionary<string, string> _arguments;
        #endregion Instance Internal State

        #region Properties and Methods

        private static CommandLineArgumentsMgr Instance
        {
            get
            {
                Trace.Assert(null != _instance, "Singleton not created.");
                return (_instance);
            }
        }

        private CommandLineArgumentsMgr()
        {
            // OrdinalIgnoreCase makes "RUNAS" and "runas" the same key, both when adding and in
            // Lookup.
            _arguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public static void CreateInstance(string[] args)
        {
            Trace.Assert(null == _instance, "Singleton already created.");
            _instance = new CommandLineArgumentsMgr();

            string[] parts;
            string name;
            string value;

            // Acceptable separators are '=' or spaces
            foreach (string arg in args)
            {
                // Splits on space, CR, LF and '=' and drops empty pieces. For example,
                // "runas=true" gives name "runas" and value "true", and "a=b=c" keeps only "b". An
                // argument made only of separators leaves no parts and is skipped.
                parts = arg.Split(new char[] { (char)0x20, (char)0x0d, (char)0x0a, (char)0x3d }, StringSplitOptions.RemoveEmptyEntries);
                if (0 == parts.Length)
                    continue;
                name = parts[0];
                value = parts.Length > 1 ? parts[1] : String.Empty;

                // The first occurrence of a name wins, and later duplicates on the command line
                // are ignored.
                if (!_instance._arguments.ContainsKey(name))
                {
                    _instance._arguments.Add(name, value);
                }
            }

            // Find common application data path for setup parameters
            string commonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // Make sure it ends with / or \
            if (!commonAppDataPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                commonAppDataPath = string.Format("{0}{1}", commonAppDataPath, System.IO.Path.DirectorySeparatorChar);

            // Add parameters here
            string parametersSetupFilePath = System.IO.Path.Combine(commonAppDataPath, @"ObsaVio\DALMEVIA SmartWare\SetupParameters.xml");
            if (System.IO.File.Exists(parametersSetupFilePath))
            {
                // Any failure while reading, converting or deleting the file is swallowed. Keys
                // set before the failure stay set, and a file that could not be deleted is read
                // again on the next run.
                try
                {
                    SetupParameters setupParameters = SetupParameters.Deserialize(parametersSetupFilePath);
                    // TASK gets the screen name as read. FORM becomes TABBED when the screen
                    // equals HOME in any letter case, and WIZARD otherwise. A file with Screen
                    // "backup" therefore gives FORM=WIZARD and also sets X and Y.
                    CommandLineArgumentsMgr.SetKeyValue("TASK", setupParameters.Screen);

                    // Backup set form type
                    CommandLineArgumentsMgr.SetKeyValue("FORM", string.Compare(setupParameters.Screen, "HOME", true) == 0 ? "TABBED" : "WIZARD");

                    // Speed test drive letter
                    CommandLineArgumentsMgr.SetKeyValue("DRIVE", setupParameters.DriveLetter);

                    // Manage window position
                    if (string.Compare(setupParameters.Screen, "HOME", true) != 0)
                    {
                        // Positions are stored as decimal text. For HOME they are not set, so
                        // Lookup("X") returns null unless X came from the command line.
                        CommandLineArgumentsMgr.SetKeyValue("X", setupParameters.WindowPosX.ToString());
                        CommandLineArgumentsMgr.SetKeyValue("Y", setupParameters.WindowPosY.ToString());
                    }

                    // Delete setup parameters after use
                    System.IO.File.Delete(parametersSetupFilePath);
                }
                catch
                { }
            }
        }
        #endregion Properties and Methods
        #region Methods
        
        public static void SetKeyValue(string key, string value)
        {
            if (Instance._arguments.ContainsKey(key))
                Instance._arguments[key] = value;
            else
                Instance._arguments.Add(key, value);
        }
        /// <summary>
        /// Returns null for an absent key. An argument given with no value yields an empty string,
        /// not null.
        /// </summary>
        public static string Lookup(string key)
        {
            string value = null;
            Instance._arguments.TryGetValue(key, out value);

            return (value);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static string Lookup(string key, string defaultValue)
        {
            // The fallback is used only when the key is absent. A key that is present with an
            // empty value returns the empty string.
            string value;
            if (!CommandLineArgumentsMgr.Instance._arguments.TryGetValue(key, out value))
            {
                value = defaultValue;
            }

            return (value);
        }
        #endregion Methods
    }

    public class SetupParameters
    {
        // For updater window location restore, default HOME
        public string Screen { get; set; }

        // Window position, default 0
        public int WindowPosX { get; set; }
        public int WindowPosY { get; set; }

        // Drive, default string.Empty
        public string DriveSerialNo { get; set; }
        public string DriveLetter { get; set; }

        /// <summary>
        /// These defaults remain for any element missing from the XML, because XmlSerializer runs
        /// this constructor before it fills in the properties it finds.
        /// </summary>
        public SetupParameters()
        {
            Screen = "HOME";
            WindowPosX = 0;
            WindowPosY = 0;
            DriveSerialNo = string.Empty;
            DriveLetter = string.Empty;
        }

        public static SetupParameters Deserialize(string path)
        {
            using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(new System.IO.StreamReader(path)))
            {
                // With no resolver, external resources referenced by the document are not fetched.
                reader.XmlResolver = null;
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(SetupParameters));
                // XmlSerializer throws InvalidOperationException on malformed or mismatched XML.
                // CreateInstance catches it.
                return ser.Deserialize(reader) as SetupParameters;
            }
        }
    }
}
