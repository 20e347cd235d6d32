/*
 * Parses the process arguments into one static, case-insensitive key/value table and then overlays
 * values read from a setup-parameter XML file under the common application data folder, deleting
 * that file once its values are applied. CreateInstance must run once before SetKeyValue or either
 * Lookup overload, since all of them go through the asserting Instance getter. SetupParameters is
 * the XML-serialized shape of that file, and its constructor supplies defaults for elements the
 * file leaves out. Lookup yields null, or a caller-supplied default, for keys never set.
 */
using System;
using System.Security;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace WDUtilities
{
    class CommandLineArgumentsMgr
    {
        private static CommandLineArgumentsMgr _instance;
        /// <summary>
        /// Built with StringComparer.OrdinalIgnoreCase, so "drive" and "DRIVE" address one entry.
        /// </summary>
        private Dictionary<string, string> _arguments;

        private static CommandLineArgumentsMgr Instance
        {
            get
            {
                // When the assertion fails and execution continues, null is returned and the
                // caller's member access throws NullReferenceException.
                Trace.Assert(null != _instance, "Singleton not created.");

                return (_instance);
            }
        }

        private CommandLineArgumentsMgr()
        {
            _arguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public static void CreateInstance(string[] args)
        {
            // A second call asserts, and if execution continues the new instance replaces the old
            // one, dropping every value set before.
            Trace.Assert(null == _instance, "Singleton already created.");

            _instance = new CommandLineArgumentsMgr();
            foreach(string arg in args)
            {
                // Each argument is split at spaces, CR, LF and '='; for example "drive=E" gives
                // key "drive" and value "E", "/quiet" gives key "/quiet" with an empty value, and
                // in "a=b=c" the "c" is ignored.
                string[] command = arg.Split(new char[] { ' ', '\r', '\n', '=' }, StringSplitOptions.RemoveEmptyEntries);
                // An argument made only of separators splits to an empty array and is skipped.
                if(0 == command.Length)
                {
                    continue;
                }
                string key = command[0];
                string value = command.Length > 1 ? command[1] : string.Empty;
                // On the command line the first occurrence of a key wins, whereas SetKeyValue,
                // used for the file below, overwrites.
                if(false == _instance._arguments.ContainsKey(key))
                {
                    _instance._arguments.Add(key, value);
                }
            }

            // Setup parameters may have been dumped to a file.  If so, they are read in place of
            // the traditional command line.  Note, we delete the setup parameter file immediately
            // so that a subsequent start of another App doesn't inherit these params.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Adds a trailing separator when the folder path lacks one.
            if(false == path.EndsWith("" + System.IO.Path.DirectorySeparatorChar))
            {
                path = String.Format("{0}{1}", path, System.IO.Path.DirectorySeparatorChar);
            }
            // The relative part is joined with backslashes, so this path is laid out for Windows.
            string serializedParamPath = System.IO.Path.Combine(path, @"ObsaVio\DALMEVIA SmartWare\SetupParameters.xml");
            if(File.Exists(serializedParamPath))
            {
                try
                {
                    SetupParameters setupParams = SetupParameters.Deserialize(serializedParamPath);
                    // Values from the file overwrite any command-line values with the same keys.
                    SetKeyValue("TASK", setupParams.Screen);
                    // FORM is "TABBED" when Screen equals "HOME" ignoring case, otherwise
                    // "WIZARD"; X and Y are only set for screens other than HOME.
                    SetKeyValue("FORM", (0 == string.Compare(setupParams.Screen, "HOME", true))? "TABBED" : "WIZARD");
                    SetKeyValue("DRIVE", setupParams.DriveLetter);
                    if(0 != string.Compare(setupParams.Screen, "HOME", true))
                    {
                        SetKeyValue("X", setupParams.WindowPosX.ToString());
                        SetKeyValue("Y", setupParams.WindowPosY.ToString());
                    }
                    SetKeyValue("ISFILEFOLDER", setupParams.IsFileFolder.ToString());
                    // Deletion comes last, so if deserializing or any step above throws, the empty
                    // catch leaves the file in place to be read again on a later start, and any
                    // keys already set keep their new values.
                    File.Delete(serializedParamPath);
                }
                catch
                {
                }
            }
        }

        public static void SetKeyValue(string key, string value)
        {
            // Overwrites an existing key or adds a new one, so it never throws on duplicates,
            // unlike Dictionary.Add.
            if(true == Instance._arguments.ContainsKey(key))
            {
                Instance._arguments[key] = value;
            }
            else
            {
                Instance._arguments.Add(key, value);
            }
        }

        public static string Lookup(string key)
        {
            string value = null;
            // TryGetValue sets value to null when the key is absent, which is what this overload
            // returns.
            Instance._arguments.TryGetValue(key, out value);
            return value;
        }

        public static string Lookup(string key, string defaultValue)
        {
            string value;
            // The default is used only for absent keys; a key present with an empty value returns
            // the empty string.
            if(false == Instance._arguments.TryGetValue(key, out value))
            {
                value = defaultValue;
            }
            return value;
        }
    }

    /// <summary>
    /// Setup parameters passed through to the app.
    /// </summary>
    public class SetupParameters
    {
        /// <summary>
        /// XmlSerializer creates the object through the parameterless constructor, so elements
        /// missing from the file keep these defaults.
        /// </summary>
        private const string _defaultScreen = "HOME";
        private const int _defaultXPos = 0;
        private const int _defaultYPos = 0;
        private const string _defaultDriveSerialNo = "";
        private const string _defaultDriveLetter = "";
        private const bool _defaultIsFileFolder = false;

        /// <summary>
        /// Start screen on app launch
        /// </summary>
        public string Screen
        {
            get;
            set;
        }

        public int WindowPosX
        {
            get;
            set;
        }

        public int WindowPosY
        {
            get;
            set;
        }

        public string DriveSerialNo
        {
            get;
            set;
        }

        public string DriveLetter
        {
            get;
            set;
        }

        public bool IsFileFolder
        {
            get;
            set;
        }

        public SetupParameters()
        {
            Screen = _defaultScreen;
            WindowPosX = _defaultXPos;
            WindowPosY = _defaultYPos;
            DriveSerialNo = _defaultDriveSerialNo;
            DriveLetter = _defaultDriveLetter;
            IsFileFolder = _defaultIsFileFolder;
        }

        public static SetupParameters Deserialize(string path)
        {
            using(XmlTextReader reader = new XmlTextReader(new StreamReader(path)))
            {
                // With no resolver, external resources referenced by the document, such as a DTD,
                // are not fetched.
                reader.XmlResolver = null;
                XmlSerializer serializer = new XmlSerializer(typeof(SetupParameters));
                return serializer.Deserialize(reader) as SetupParameters;
            }
        }
    }
}
