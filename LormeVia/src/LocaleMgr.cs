/*
 * A process-wide localisation service, used through one lazily created instance. On first use it
 * finds a Locale folder beside the executable, loads the TMX file named by the "Locale" app
 * setting into an XmlDataProvider, and applies the current UI culture. SetLocaleInfo, which
 * SetCulture reruns later, sets the thread cultures and derives the mapped culture name, its
 * .lproj folder, LocaleDir and a three-letter code. LookupString queries the document by tuid and
 * upper-case language, can retry in EN-US, and converts escape and placeholder tokens; if nothing
 * is found it returns the tuid itself. Further helpers list the file's languages, read system
 * error messages through FormatMessage, and choose a font for East Asian cultures.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Globalization;
using System.Configuration;
using System.Windows.Data;
using System.Xml;
using System.IO;
using System.Windows.Media;
using System.Windows;
using System.Threading;
using System.Collections.Generic;
using System.Xml.XPath;

namespace LormeVia
{
    public class LocaleMgr
    {

        /// <summary>
        /// These are flags for FormatMessage. The system allocates the output buffer, which is
        /// later released with LocalFree; the message comes from the system table; and %1-style
        /// inserts are left unexpanded.
        /// </summary>
        private const uint FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
        private const uint FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
        private const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;

        [DllImport("Kernel32.dll", EntryPoint = "FormatMessageW", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        static extern uint FormatMessage(uint dwFlags, IntPtr lpSource,
           uint dwMessageId, uint dwLanguageId, out IntPtr lpBuffer,
           uint nSize, IntPtr pArguments);

        [DllImport("kernel32.dll")]
        static extern IntPtr LocalFree(IntPtr hMem);

        /// <summary>
        /// The single shared instance. It is created by the first read of Instance and never
        /// replaced afterwards.
        /// </summary>
        static LocaleMgr _instance = null;

        string _appPath = string.Empty;
        string _localeFolder = string.Empty;
        string _cultureName = string.Empty;
        /// <summary>
        /// The Windows three-letter language code of the UI culture after
        /// ConvertThreeLetterWindowsLanguageName, e.g. "DEU". SetLocaleInfo sets it.
        /// </summary>
        public string ThreeLetterCode = string.Empty;

        public LocaleMgr()
        {
        }

        public static LocaleMgr Instance
        {
            get 
            {
                if (_instance == null)
                {
                    CreateInstance();
                }
                return _instance;
            }
        }

        public string CultureName
        {
            get { return _cultureName; }
        }

        public string CultureFolder
        {
            get 
            {
                // Reads the shared instance's culture, not this object's. For example, "zh-TW"
                // becomes "zh_TW.lproj".
                return string.Format("{0}.lproj", Instance._cultureName.Replace('-', '_'));
            } 
        }

        public string LocaleDir { get; set; }
        /// <summary>
        /// When true, LookupString retries in EN-US for a key that is missing or empty in the
        /// current language. CreateInstance turns it on.
        /// </summary>
        public bool UseEnglishIfKeyNotFound { get; set; }

        /// <summary>
        /// Holds the translation document that LookupString and GetCultures query. CreateInstance
        /// always gives it a document, which is empty if no file was loaded.
        /// </summary>
        public XmlDataProvider Provider { get; private set; }

        private static void CreateInstance()
        {
            if (_instance != null)
            {
                return;
            }

            // Assigned before initialisation because GetPaths works on the _instance fields rather
            // than on this.
            _instance = new LocaleMgr();

            _instance.GetPaths();

            _instance.Provider = new XmlDataProvider();

            string localeFile = ConfigurationManager.AppSettings["Locale"];

            // With no Locale setting, the path is the Locale folder itself. File.Exists rejects a
            // directory, so the document stays empty and every lookup returns its tuid.
            string tmxPath = Path.Combine(_instance._localeFolder,
                string.IsNullOrWhiteSpace(localeFile) ? string.Empty : localeFile);

            _instance.Provider.Document = new XmlDocument();
            if (File.Exists(tmxPath))
            {
                _instance.Provider.Document.Load(tmxPath);
            }

            // This must run after GetPaths, because SetLocaleInfo builds LocaleDir from
            // _localeFolder. The name is the UI culture at start-up.
            _instance.SetLocaleInfo(System.Globalization.CultureInfo.CurrentUICulture.Name);

            _instance.UseEnglishIfKeyNotFound = true;
        }

        private void GetPaths()
        {
            // nothing else allowed to change these paths
            if (!string.IsNullOrEmpty(_instance._appPath))
            {
                // Once a path is set, later calls keep the first paths.
                return;
            }

            _instance._appPath = GetExecutableDirectory();

            // CodeBase is a URI, so after GetDirectoryName the result can begin with "file:\".
            // Those six characters are removed to leave a plain folder path.
            if (_instance._appPath.StartsWith("file:\\"))
            {
                _instance._appPath = _instance._appPath.Substring(6);
            }

            _instance._localeFolder = Path.Combine(_instance._appPath, "Locale");
        }

        public static string GetExecutablePathName()
        {
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            return thisExe.CodeBase;
        }

        public static string GetExecutableDirectory()
        {
            return Path.GetDirectoryName(GetExecutablePathName());
        }

        private void SetLocaleInfo(string name)
        {
            // Compares the requested name with the mapped name. So "de-DE" while already in German
            // is a no-op, but "de-AT" is reapplied every time, because its stored name is "de-DE".
            if (name == _cultureName)
            {
                return;
            }

            // Both thread cultures get the requested name, not the mapped one. An unknown name
            // throws here, before any field changes. CreateSpecificCulture turns a neutral name
            // such as "de" into a specific culture.
            Thread.CurrentThread.CurrentCulture =
                CultureInfo.CreateSpecificCulture(name);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);

            // For "de-AT", _cultureName becomes "de-DE" and LocaleDir becomes
            // <app>\Locale\de_DE.lproj. The UI culture's code "DEA" becomes "DEU".
            _cultureName = GetCultureName(name);
            LocaleDir = Path.Combine(_localeFolder, CultureFolder);
            ThreeLetterCode = ConvertThreeLetterWindowsLanguageName(CultureInfo.CurrentUICulture.ThreeLetterWindowsLanguageName);
        }

        public void SetCulture(string name)
        {
            if (name == _cultureName)
            {
                return;
            }
            SetLocaleInfo(name);
        }

        /// <summary>
        /// Maps any culture to one that has a translation, e.g. "de-AT" to "de-DE" and "nn-NO" to
        /// "nb-NO"; unknown languages become "en-US". A neutral name such as "de" counts as its
        /// language, and the invariant culture ("") as an unknown one.
        /// </summary>
        public static string GetCultureName(string name)
        {
            string newName = name;  // assume it is ok

            // Appending "-" and padding to three characters yields the two-letter prefix plus a
            // hyphen. So "de-AT" and "de" both give "de-". A three-letter language such as
            // "haw-US" gives "haw" and falls to en-US.
            switch ((name + "-").PadRight(3).Substring(0, 3).ToLower())
            {
                case "de-":
                    newName = "de-DE";
                    break;
                case "es-":
                    newName = "es-ES";
                    break;
                case "fr-":
                    newName = "fr-FR";
                    break;
                case "it-":
                    newName = "it-IT";
                    break;
                case "nb-":
                case "nn-":
                    newName = "nb-NO";
                    break;
                case "nl-":
                    newName = "nl-NL";
                    break;
                case "pt-":
                    newName = "pt-BR";
                    break;
                case "sv-":
                    newName = "sv-SE";
                    break;
                case "zh-":
                    // Checks the full name for the traditional-script regions. "zh-SG" or a
                    // neutral "zh" becomes "zh-CN".
                    if (newName.StartsWith("zh-TW", StringComparison.CurrentCultureIgnoreCase) ||
                        newName.StartsWith("zh-HK", StringComparison.CurrentCultureIgnoreCase) ||
                        newName.StartsWith("zh-MO", StringComparison.CurrentCultureIgnoreCase))
                    {
                        newName = "zh-TW";
                    }
                    else
                    {
                        newName = "zh-CN";
                    }
                    break;
                // These languages keep the name exactly as given, region included. So "ja" stays
                // "ja" with folder "ja.lproj", while "ja-JP" gives "ja_JP.lproj".
                case "cs-":
                case "hu-":
                case "ja-":
                case "ko-":
                case "pl-":
                case "ru-":
                case "tr-":
                    // these are all ok
                    break;
                default:
                    newName = "en-US";
                    break;
            }
            return newName;
        }

        /// <summary>
        /// Normalises a Windows three-letter language code. Listed codes pass through, except CSY,
        /// which becomes CZE. Others map by their first two letters, e.g. "DEA" to "DEU" or "ESM"
        /// to "ESN". Any other language, English variants such as "ENU" included, becomes "ENG".
        /// </summary>
        public static string ConvertThreeLetterWindowsLanguageName(string name)
        {
            switch (name)
            {
                case "CSY":
                    return "CZE";
                case "CES":
                case "CZE":
                case "CHS":
                case "CHT":
                case "DEU":
                case "DUT":
                case "NLD":
                case "ELL":
                case "GRE":
                case "ENG":
                case "ESN":
                case "FRA":
                case "HUN":
                case "ITA":
                case "JPN":
                case "KOR":
                case "NOR":
                case "PLK":
                case "POL":
                case "POR":
                case "PBR":
                case "RUS":
                case "SWE":
                case "TUR":
                case "TRK":
                    return name;
                default:
                    string newName = "ENG";
                    string lang = name.Substring(0, 2).ToLower();
                    switch (lang)
                    {
                        case "de":
                            newName = "DEU";
                            break;
                        case "es":
                            newName = "ESN";
                            break;
                        case "fr":
                            newName = "FRA";
                            break;
                        case "it":
                            newName = "ITA";
                            break;
                        case "nl":
                            newName = "NLD";
                            break;
                        case "no":
                            newName = "NOR";
                            break;
                        case "pt":
                            newName = "PTB";
                            break;
                        case "sv":
                            newName = "SVE";
                            break;
                        case "zh":
                            // Hong Kong and Macao use traditional script, as GetCultureName maps
                            // them; every other Chinese region simplified.
                            newName = ("ZHH" == name || "ZHM" == name) ? "CHT" : "CHS";
                            break;
                    }
                    return newName;
            }
        }

        /// <summary>
        /// Converts a stored segment into .NET form. Literal "\n" and "/n" sequences become line
        /// breaks, "%1$@" to "%5$@" become "{0}" to "{4}" for string.Format, higher numbers stay
        /// unchanged, and trailing whitespace is cut. E.g. "Hi %1$@\n" becomes "Hi {0}", with its
        /// new line trimmed away.
        /// </summary>
        private static string AdjustString(string stringToAdjust)
        {
            string adjustedString = stringToAdjust;
            if (stringToAdjust.Contains(@"\n"))
            {
                adjustedString = stringToAdjust.Replace(@"\n", Environment.NewLine);
            }
            if (stringToAdjust.Contains(@"/n"))
            {
                adjustedString = adjustedString.Replace(@"/n", Environment.NewLine);
            }

            adjustedString = adjustedString.Replace("%1$@", "{0}");
            adjustedString = adjustedString.Replace("%2$@", "{1}");
            adjustedString = adjustedString.Replace("%3$@", "{2}");
            adjustedString = adjustedString.Replace("%4$@", "{3}");
            adjustedString = adjustedString.Replace("%5$@", "{4}");

            return adjustedString.TrimEnd();
        }

        /// <summary>
        /// Quotes a value as an XPath 1.0 string literal, which has no escape character. It uses
        /// single quotes unless the value holds one, then double quotes; if the value holds both,
        /// it builds concat of pieces, e.g. a'b"c gives concat('a',"'",'b"c'). Null gives an empty
        /// literal.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
            {
                return "''";
            }
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        public string LookupString(string tuid)
        {
            // Uses the mapped culture name, so lookups go to "de-DE" even when the UI culture is
            // "de-AT".
            return LookupString(tuid, _cultureName);
        }

        public string LookupString(string tuid, string locale)
        {
            string returnValue = string.Empty;

            XPathNavigator nav = Provider.Document.CreateNavigator();
            // The language is compared in upper case, e.g. "de-DE" as 'DE-DE'. XPath string
            // comparison is case-sensitive, so only an xml:lang with exactly that text matches.
            string q = string.Format("/tmx/body/tu[@tuid={0}]/tuv[@xml:lang={1}]/seg", XPathLiteral(tuid), XPathLiteral(locale.ToUpper()));
            XPathExpression query = nav.Compile(q);
            // The namespace context binds the xml prefix so that @xml:lang in the compiled query
            // resolves.
            XmlNamespaceManager ns = new XmlNamespaceManager(nav.NameTable);
            ns.AddNamespace("xml", "http://www.w3.org/XML/1998/namespace");
            query.SetContext(ns);
            XPathNavigator iterator = nav.SelectSingleNode(query);
            if (iterator != null)
            {
                returnValue = iterator.Value;
            }

            // An empty segment counts as missing, so it also triggers the English retry.
            if (UseEnglishIfKeyNotFound && string.IsNullOrEmpty(returnValue))
            {
                // Fall back to English
                q = string.Format("/tmx/body/tu[@tuid={0}]/tuv[@xml:lang='EN-US']/seg", XPathLiteral(tuid));
                query = nav.Compile(q);
                query.SetContext(ns);
                iterator = nav.SelectSingleNode(query);
                if (iterator != null)
                {
                    returnValue = iterator.Value;
                }
            }

            // When no text is found the tuid itself comes back, so a missing key shows its id. A
            // null tuid gives null.
            return !string.IsNullOrEmpty(returnValue) ? AdjustString(returnValue) : tuid;
        }

        public CultureInfo[] GetCultures()
        {
            List<CultureInfo> cultures = new List<CultureInfo>();

            // Only the first translation unit is read. The languages of its tuv children are taken
            // as the languages the file offers.
            XmlNode node = Provider.Document.SelectSingleNode("/tmx/body/tu");
            if (node != null)
            {
                List<string> languages = new List<string>();
                XmlNodeList siblings = node.SelectNodes("tuv");
                foreach (XmlNode sn in siblings)
                {
                    // Underscores become hyphens, so a value like "de_DE" forms a valid culture
                    // name.
                    languages.Add(sn.Attributes["xml:lang"].Value.Replace('_', '-')); 
                }

                languages.Sort(StringComparer.OrdinalIgnoreCase);
                foreach(string l in languages)
                {
                    // Names are sorted case-insensitively first. A name the system does not
                    // recognise throws in the CultureInfo constructor and is skipped.
                    try
                    {
                        CultureInfo ci = new CultureInfo(l);
                        cultures.Add(ci);
                    }
                    catch { }
                }
            }

            // An empty document, or one with no tu element, gives an empty array.
            return cultures.ToArray();
        }

        public static string GetErrorMessage(int errorCode)
        {
            try
            {
                // GetExceptionForHR returns null for a success code such as 0. Reading Message
                // then throws, and the catch yields an empty string.
                return Marshal.GetExceptionForHR(errorCode).Message;
            }
            catch
            {
            }
            return string.Empty;
        }

        public static string GetErrorMessage(int errorCode, string locale)
        {
            IntPtr lpMsgBuf = IntPtr.Zero;

            // An unknown locale name throws here. Its LCID selects the language that FormatMessage
            // looks up.
            CultureInfo ci = new CultureInfo(locale);

            uint dwChars = FormatMessage(
                FORMAT_MESSAGE_ALLOCATE_BUFFER |
                FORMAT_MESSAGE_FROM_SYSTEM |
                FORMAT_MESSAGE_IGNORE_INSERTS,
                IntPtr.Zero,
                (uint)errorCode,
                (uint)ci.LCID,
                out lpMsgBuf,
                0,
                IntPtr.Zero);

            // Unable to find error string
            if (dwChars == 0)
            {
                // Zero means the system has no message for the code in that language. The overload
                // without a language is used instead and may give an empty string.
                return GetErrorMessage(errorCode);
            }

            // Convert the Unicode string to a .NET Framework string.
            String sRet = Marshal.PtrToStringUni(lpMsgBuf);

            // Free the buffer.
            LocalFree(lpMsgBuf);

            // System messages usually end with a line break, which TrimEnd removes.
            return sRet.TrimEnd();
        }

        public FontFamily Font
        {
            get
            {
                // Chooses a font by culture folder: four East Asian folders get a font for their
                // script, and everything else gets Arial. A neutral "ja" or "ko" gives "ja.lproj"
                // or "ko.lproj", matches no case and also gets Arial.
                switch (Instance.CultureFolder)
                {
                    case "zh_CN.lproj":
                        return new FontFamily("SimSun");
                    case "zh_TW.lproj":
                        return new FontFamily("MingLiU");
                    case "ja_JP.lproj":
                        return new FontFamily("MS UI Gothic");
                    case "ko_KR.lproj":
                        return new FontFamily("Gulim");
                    default:    // everything else
                        return new FontFamily("Arial");
                }
            }
        }
    }
}
