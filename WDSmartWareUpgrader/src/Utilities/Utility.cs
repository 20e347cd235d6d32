/*
 * Sets up the application's localized fonts and strings and drives the silent Windows Installer
 * upgrade. LocaleMgr.CreateInstance picks a culture folder from the current culture, the UI
 * culture or an override file. It then loads that folder's plist-style strings file through
 * XmlContentReader, which calls back HandleElementStart and HandleElementEnd, and later serves
 * lookups that turn positional markers into .NET format items. FontMgr reads LocaleMgr.CultureName
 * once, when it is first built, to choose a typeface and creates one Font per alias.
 * LocaleMgr.CreateInstance must therefore run first: otherwise an empty LocaleMgr is made, the
 * Arial set is chosen, and a later CreateInstance finds the instance already present and loads no
 * strings. Msi chooses the x86 or x64 package by processor architecture, reads the package and
 * installed versions, installs silently and schedules the upgrader's uninstall through RunOnce.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;
using WD_SmartWare_Upgrader.XmlTools;

namespace WD_SmartWare_Upgrader.Utilities
{
    // Provides access to available system fonts for application
    public class FontMgr
    {
        //***** PUBLIC MEMBERS *****
        public const string FontTitleBar = "Text-TitleBar";  // Used for title bar display
        public const string FontNotification = "Text-Notification";  // Used for body text display
        public const string FontBody = "Text-Body";  // Used for notification text display; popups, etc.
        public const string FontEcoSystem = "Text-Ecosystem";  // Used for key ecosystem parameters
        public const string FontEcoSystemVolumeName = "Text-EcosystemVolumeName";  // Used for volume name display in System Health screens
        public const string FontWarning = "Text-Warning";
        public const string FontSmallText = "Text-Small";  // Used for small, informational text (hyperlink text, status bar, etc.)
        public const string FontVerySmallText = "Text-VerySmall";  // Used for activity bar null and percent displays

        public const string FontHeaderStandard = "Header-Standard";  // Used for header text in notification pane
        public const string FontHeaderSmall = "Header-Small";  // Used for smaller header text in notification pane

        public const string FontEntryField = "Entry-Field";  // Used for entry field text in horizontal notifications

        public const string FontButtonLarge = "Button-Large";  // Used for large buttons text
        public const string FontButtonStandard = "Button-Standard";  // Used for standard buttons text

        public const string FontCheckbox = "Text-Checkbox";  // Used for checkbox text
        public const string FontHyperlink = "Text-Hyperlink";  // Used for hyperlink text and URL hyperlink text

        public const string FontGaugeFlag = "Gauge-Flag"; // Used to indicate DAS has received a new message
        public const string FontGaugeContent = "Gauge-Text-Content";  // Used for body text in the gauge display
        public const string FontGaugeFolder = "Gauge-Text-Folder";   // Used for folder names in the gauge display
        public const string FontGaugeRolloverContent = "GaugeRollover-Text-Content";  // Used for body text when the DAS datails popup is visible
        public const string FontGaugeRolloverFolder = "GaugeRollover-Text-Folder";   // Used for folder names when the DAS datails popup is visible


        /// <summary>
        /// Created lazily by Instance or CreateInstance; both build the same fonts, so whichever
        /// runs first fixes the typeface from the culture name at that moment.
        /// </summary>
        private static FontMgr _instance;
        /// <summary>
        /// Lazy accessor used by RetrieveFont; the first call from any path builds every font.
        /// </summary>
        private static FontMgr Instance
        {
            get
            {
                if (_instance == null)
                {
                    
                    _instance = new FontMgr();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Maps an alias to its Font; filled once in the constructor with one entry per Font*
        /// constant and read only through RetrieveFont.
        /// </summary>
        private Dictionary<string, Font> _fontDict = new Dictionary<string, Font>();
        /// <summary>
        /// Maps style names, in capitalized and upper-case spellings, to FontStyle values; filled
        /// in the constructor.
        /// </summary>
        private Dictionary<string, FontStyle> _styleDict = new Dictionary<String, FontStyle>();

        private FontMgr()
        {
            _styleDict.Add("Regular", FontStyle.Regular);
            _styleDict.Add("REGULAR", FontStyle.Regular);

            _styleDict.Add("Bold", FontStyle.Bold);
            _styleDict.Add("BOLD", FontStyle.Bold);

            _styleDict.Add("Italic", FontStyle.Italic);
            _styleDict.Add("ITALIC", FontStyle.Italic);

            _styleDict.Add("UnderLine", FontStyle.Underline);
            _styleDict.Add("UNDERLINE", FontStyle.Underline);

            _styleDict.Add("Strikeout", FontStyle.Strikeout);
            _styleDict.Add("STRIKEOUT", FontStyle.Strikeout);

            // Fonts are built eagerly here, so RetrieveFont never creates one, and the culture
            // read inside stays fixed for the life of the instance.
            CreateApplicationFonts();
        }

        /// <summary>
        /// Returns the shared instance and builds it on the first call; repeated calls return the
        /// same object and do not rebuild fonts, even if the culture has changed since.
        /// </summary>
        public static FontMgr CreateInstance()
        {
            if (_instance == null)
            {
                _instance = new FontMgr();
            }
            return _instance;
        }

        /// <summary>
        /// Matches the exact folder names LocaleMgr settles on, such as zh_CN.lproj; fr_FR.lproj or
        /// an empty name falls to the Arial set. zh_HK.lproj, ja_JP.lproj and ko_KR.lproj reach
        /// their cases only when that folder's strings file existed at load time. Otherwise
        /// GetLocaleFile rewrites Hong Kong to zh_TW.lproj and the other two to en_US.lproj.
        /// </summary>
        private void CreateApplicationFonts()
        {
            switch (LocaleMgr.CultureName)
            {
                case "zh_CN.lproj":
                    {
                        CreateSimSunFonts();
                        break;
                    }
                case "zh_TW.lproj":
                case "zh_HK.lproj":
                    {
                        CreateMingLiFonts();
                        break;
                    }
                case "ja_JP.lproj":
                    {
                        CreateGothicFonts();
                        break;
                    }
                case "ko_KR.lproj":
                    {
                        CreateGulimFonts();
                        break;
                    }
                default:
                    {
                        // English is the default, and will be used for all other locales.
                        CreateArialFonts();
                        break;
                    }
            }
        }

        private void CreateArialFonts()
        {
            CreateFontsAndAlias("Arial");
        }

        private void CreateMingLiFonts()
        {
            CreateFontsAndAlias("MingLiU");
        }

        private void CreateSimSunFonts()
        {
            CreateFontsAndAlias("SimSun");
        }

        private void CreateGulimFonts()
        {
            CreateFontsAndAlias("Gulim");
        }

        private void CreateGothicFonts()
        {
            CreateFontsAndAlias("MS UI Gothic");
        }

        /// <summary>
        /// Registers all twenty aliases with one typeface. Sizes are pixel heights because
        /// CreateFont uses GraphicsUnit.Pixel. A new Font* constant needs a matching line here, or
        /// RetrieveFont throws for it.
        /// </summary>
        private void CreateFontsAndAlias(String face)
        {
            CreateFontAndAlias(face, 21.0F, FontStyle.Regular, FontTitleBar);
            CreateFontAndAlias(face, 14.0F, FontStyle.Regular, FontNotification);
            CreateFontAndAlias(face, 12.0F, FontStyle.Regular, FontBody);
            CreateFontAndAlias(face, 11.0F, FontStyle.Regular, FontEcoSystem);
            CreateFontAndAlias(face, 14.0F, FontStyle.Bold, FontEcoSystemVolumeName);
            CreateFontAndAlias(face, 10.0F, FontStyle.Regular, FontWarning);
            CreateFontAndAlias(face, 10.0F, FontStyle.Regular, FontSmallText);
            CreateFontAndAlias(face, 8.0F, FontStyle.Regular, FontVerySmallText);

            CreateFontAndAlias(face, 14.0F, FontStyle.Bold, FontHeaderStandard);
            CreateFontAndAlias(face, 11.0F, FontStyle.Bold, FontHeaderSmall);

            CreateFontAndAlias(face, 12.0F, FontStyle.Regular, FontEntryField);

            CreateFontAndAlias(face, 14.0F, FontStyle.Bold, FontButtonLarge);
            CreateFontAndAlias(face, 12.0F, FontStyle.Bold, FontButtonStandard);

            CreateFontAndAlias(face, 12.0F, FontStyle.Regular, FontCheckbox);
            CreateFontAndAlias(face, 10.0F, FontStyle.Regular, FontHyperlink);
 
            CreateFontAndAlias(face, 10.0F, FontStyle.Bold, FontGaugeFlag);
            CreateFontAndAlias(face, 11.0F, FontStyle.Bold, FontGaugeFolder);
            CreateFontAndAlias(face, 11.0F, FontStyle.Regular, FontGaugeContent);

            CreateFontAndAlias(face, 14.0F, FontStyle.Bold, FontGaugeRolloverFolder);
            CreateFontAndAlias(face, 14.0F, FontStyle.Regular, FontGaugeRolloverContent);
         }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the alias is already present, so this
        /// cannot replace a font that the constructor registered.
        /// </summary>
        public void CreateFontAndAlias(String fontName, float emSize, FontStyle style, String fontAlias)
        {
            _fontDict.Add(fontAlias, CreateFont(fontName, emSize, style));
        }

        /// <summary>
        /// FontFamily throws when the named face is not installed; the catch then falls back to
        /// Arial Unicode MS, and if that face is also missing, its exception leaves this method.
        /// The size is in pixels, so 12.0F means a 12-pixel em height.
        /// </summary>
        public Font CreateFont(String fontName, float emSize, FontStyle style)
        {
            FontFamily fontFamily = null;

            try
            {
                fontFamily = new FontFamily(fontName);
            }
            catch (Exception)
            {
                fontFamily = new FontFamily("Arial Unicode MS");
            }

            Font font = new Font(fontFamily, emSize, style, GraphicsUnit.Pixel);

            return font;
        }


        /************************************************/
        /* Public API                                   */
        /************************************************/
        public static System.Drawing.Font RetrieveFont(string fontString)
        {
            // The indexer throws KeyNotFoundException for an alias that was never registered, so
            // pass one of the Font* constants. The returned Font is the cached shared object, so
            // disposing it affects every later caller.
            return Instance._fontDict[fontString];
        }
    }

    // Provide localized string resource file
    public class LocaleMgr : IXmlContentHandler
    {
        // Defines
        private const String StringResource_FILENAME = "Localizable.Strings";


        // Singleton instance
        private static LocaleMgr _instance;

        // Get the appropriate Strings file based on the current locale.

        // NOTE:
        // All locales must be explicitly mapped to an existing locale folder such that
        // the intended .Strings file can be found.
        private static String GetLocaleFile(String localeDirectory)
        {
            // Matches only the first three characters, case-insensitively, and rewrites the
            // culture name to a folder name; for example fr_CA.lproj becomes fr_FR.lproj and
            // nn_NO.lproj becomes nb_NO.lproj. The name needs at least three characters, and any
            // prefix not listed, including ja_ and ko_, becomes en_US.lproj.
            string cultureInUpper = _instance._cultureName.Substring(0,3);

            switch (cultureInUpper.ToLower())
            {
                case "de_":
                    {
                        _instance._cultureName = "de_DE.lproj"; break;
                    }
                case "es_":
                    {
                        _instance._cultureName = "es_ES.lproj"; break;
                    }
                case "fr_":
                    {
                        _instance._cultureName = "fr_FR.lproj"; break;
                    }
                case "it_":
                    {
                        _instance._cultureName = "it_IT.lproj"; break;
                    }
                case "nb_":
                case "nn_":
                    {
                        _instance._cultureName = "nb_NO.lproj"; break;
                    }
                case "nl_":
                    {
                        _instance._cultureName = "nl_NL.lproj"; break;
                    }
                case "pt_":
                    {
                        _instance._cultureName = "pt_BR.lproj"; break;
                    }
                case "sv_":
                    {
                        _instance._cultureName = "sv_SV.lproj"; break;
                    }
                case "zh_":
                    {
                        // Taiwan, Hong Kong and Macao names go to zh_TW.lproj; any other Chinese
                        // name, such as zh_SG.lproj, goes to zh_CN.lproj.
                        if (_instance._cultureName.StartsWith("zh_TW",StringComparison.CurrentCultureIgnoreCase) ||
                            _instance._cultureName.StartsWith("zh_HK",StringComparison.CurrentCultureIgnoreCase) ||
                            _instance._cultureName.StartsWith("zh_MO",StringComparison.CurrentCultureIgnoreCase))
                        {
                         _instance._cultureName = "zh_TW.lproj";
                        }
                        else
                        {
                            _instance._cultureName = "zh_CN.lproj";
                        }
                        break;
                    }
                default:
                    {
                        _instance._cultureName = "en_US.lproj"; break;
                    }
            }

            // Overwrites LocaleDir and the instance culture name as side effects, so CultureName
            // afterwards reports the fallback folder, not the system culture. The returned path is
            // not checked for existence.
            LocaleDir = String.Format("{0}\\{1}", localeDirectory, _instance._cultureName);
            String localeFile = String.Format("{0}\\{1}\\{2}", localeDirectory, _instance._cultureName, StringResource_FILENAME);

            return localeFile;

        }

        /// <summary>
        /// Folder that holds the chosen strings file; set by CreateInstance and replaced by
        /// GetLocaleFile when a fallback folder is used.
        /// </summary>
        public static String LocaleDir {get;set;}


        /// <summary>
        /// Known codes pass through unchanged (the comparison is case-sensitive), and CSY becomes
        /// CZE. Other names are mapped by their lower-cased first two letters and default to ENG;
        /// for example SVE yields SWE through the sv prefix, while XYZ yields ENG. A name shorter
        /// than two characters makes Substring throw.
        /// </summary>
        public static String ConvertThreeLetterWindowsLanguageName(String name)
        {
            switch (name)
            {
                case "CSY":
                    {
                        return "CZE";
                    }
                case "CES":
                case "CHS":
                case "CHT":
                case "CZE":
                case "DEU":
                case "DUT":
                case "ELL":
                case "ENG":
                case "ESN":
                case "FRA":
                case "GRE":
                case "HUN":
                case "ITA":
                case "JPN":
                case "KOR":
                case "NLD":
                case "NOR":
                case "PBR":
                case "PLK":
                case "POL":
                case "POR":
                case "RUS":
                case "SWE":
                case "TUR":
                case "TRK":
                    {
                        return name;
                    }
                default:
                    {
                        String newName = "ENG";

                        switch (name.Substring(0, 2).ToLower())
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
                                newName = "POR";
                                break;
                            case "sv":
                                newName = "SWE";
                                break;
                            case "zh":
                                // Hong Kong and Macao use traditional script, as GetLocaleFile maps
                                // them; every other Chinese region simplified.
                                newName = ("ZHH" == name || "ZHM" == name) ? "CHT" : "CHS";
                                break;
                        }

                        return newName;
                    }
            }
        }

        /************************************************/
        /* Public API                                   */
        /************************************************/
        public static String CultureName
        {
            // Reports the folder name with its .lproj suffix, for example fr_FR.lproj, as finally
            // chosen by CreateInstance; read before CreateInstance, it creates an empty instance
            // and returns an empty string.
            get { return Instance._cultureName; }
        }

        /// <summary>
        /// Creates a bare instance with no strings loaded when none exists; lookups through it find
        /// no keys and fall back to key-based results.
        /// </summary>
        private static LocaleMgr Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LocaleMgr();

                }
                return _instance;
            }
        }

        /// <summary>
        /// Builds the singleton and loads its strings once; later calls do nothing, even if the
        /// culture has changed. The name starts as CurrentCulture, is replaced by CurrentUICulture
        /// when the two differ, and is replaced again by the first line of Locale\CultureName.txt
        /// beside the executable when that file exists and can be read.
        /// </summary>
        public static void CreateInstance()
        {
            if (_instance == null)
            {
                String localeDir = FileTools.GetExecutableDirectory();
                // NOTE:
                // This assertion does not belong here. It should be asserted in the constructor
                // should the singleton already be instantiated.
                // Leaving this here does not defend against the class being instantiated outside
                // the controlled approach defined above, for which there is no defense anyways
                // because the constructor is public.
                System.Diagnostics.Trace.Assert(_instance == null, "Singleton already created.");

                // Only writes each installed UI language to the console through the callback; it
                // does not influence which culture is chosen.
                EnumUILanguages(new EnumUILanguagesProc(ThisEnumUILanguagesProc), 0, IntPtr.Zero);

                // Removes a leading file:\ prefix (six characters) so the path works with
                // File.Exists and StreamReader.
                if (localeDir.StartsWith("file:\\"))
                {
                    localeDir = localeDir.Substring(6);
                }
                String localeFile = localeDir + @"\Locale";

                _instance = new LocaleMgr();

                String cultureName = CultureInfo.CurrentCulture.Name;
                if (!CultureInfo.CurrentUICulture.Name.Equals(cultureName))
                {
                    cultureName = CultureInfo.CurrentUICulture.Name;
                }

                String fileName = localeFile + "\\CultureName.txt";
                if (fileName.StartsWith("file:\\"))
                {
                    fileName = fileName.Substring(6);
                }
                // Errors while reading the override file are swallowed, and the system culture is
                // kept.
                if (File.Exists(fileName))
                {
                    try
                    {
                        using (StreamReader sReader = new StreamReader(fileName))
                        {
                            String line;
                            // Only the first line is used, as is, so it should hold a culture name
                            // such as de-DE or de_DE. An empty first line gives the name .lproj,
                            // which has no file and ends at en_US.lproj through GetLocaleFile.
                            if ((line = sReader.ReadLine()) != null)
                            {
                                cultureName = line;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                // Converts the .NET form to the folder form, so pt-BR becomes pt_BR.lproj. That
                // exact folder is tried first, and GetLocaleFile is used only when its strings
                // file is missing.
                _instance._cultureName = cultureName.Replace('-', '_');
                _instance._cultureName += ".lproj";

                LocaleDir = localeFile + "\\" + _instance._cultureName;
                String filePath = localeFile + "\\" + _instance._cultureName + "\\" + StringResource_FILENAME;
                if (!File.Exists(filePath))
                {
                    filePath = GetLocaleFile(localeFile);
                }

                ApplicationLog.Instance.LogEvent("Language file used: " + filePath);

                // The reader calls HandleElementStart and HandleElementEnd on the instance for
                // each element; no exception handling surrounds this read.
                XmlContentReader xmlReader = new XmlContentReader(filePath);
                xmlReader.Read(Instance);
            }
        }

        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool EnumUILanguages(EnumUILanguagesProc lpUILanguageEnumProc, uint dwFlags, IntPtr lParam);

        delegate bool EnumUILanguagesProc(IntPtr lpUILanguageString, IntPtr lParam);

        /// <summary>
        /// Returning true asks Windows to continue the enumeration with the next language.
        /// </summary>
        static bool ThisEnumUILanguagesProc(IntPtr lpUILanguageString, IntPtr lParam)
        {
            Console.WriteLine("Installed language: {0}", Marshal.PtrToStringAuto(lpUILanguageString));

            return true;
        }

        /// <summary>
        /// Converts the markers %1$@ through %5$@ to {0} through {4} and expands newline markers.
        /// It does not call String.Format, so the caller gets a format template; an unknown key is
        /// returned unchanged.
        /// </summary>
        public static String LookupStringResource(String key)
        {
            String resource = key;

            // TryGetValue sets resource to null on a miss, which is why the miss path returns key
            // and not resource.
            if (Instance._localeDict.TryGetValue(key, out resource))
            {
                resource = resource.Replace("%1$@", "{0}");

                // Replace concatenated %@ with '1-based' arguments
                resource = resource.Replace("%2$@", "{1}");
                resource = resource.Replace("%3$@", "{2}");
                resource = resource.Replace("%4$@", "{3}");
                resource = resource.Replace("%5$@", "{4}");

                resource = AdjustNewLine(resource);

                return resource;
            }

            return key;
        }

        /// <summary>
        /// Fills only marker 1 and erases %2$@ to %4$@, so Copied %1$@ of %2$@ with arg0 = 5 gives
        /// "Copied 5 of "; a %5$@ stays as literal text. Any exception, such as a FormatException
        /// from a literal brace, yields Args: plus the key, and a missing key yields the key, a
        /// space and arg0.
        /// </summary>
        public static String LookupStringResource(String key, Object arg0)
        {
            String resource = key;

            if (Instance._localeDict.TryGetValue(key, out resource))
            {
                try
                {
                    resource = resource.Replace("%1$@", "{0}");
                    resource = resource.Replace("%2$@", "");
                    resource = resource.Replace("%3$@", "");
                    resource = resource.Replace("%4$@", "");

                    resource = AdjustNewLine(resource);

                    return String.Format(resource, arg0);
                }
                catch
                {
                    return "Args: " + key;
                }
            }
            else
            {
                return ( key +" " + arg0.ToString());
            }
        }

        /// <summary>
        /// Two-argument form: %1$@ and %2$@ become {0} and {1}, and %3$@ and %4$@ are erased; a
        /// missing key K with arguments 1 and 2 gives K 1 2.
        /// </summary>
        public static String LookupStringResource(String key, Object arg0, Object arg1)
        {
            String resource = key;

            if (Instance._localeDict.TryGetValue(key, out resource))
            {
                try
                {
                    resource = resource.Replace("%1$@", "{0}");
                    resource = resource.Replace("%2$@", "{1}");
                    resource = resource.Replace("%3$@", "");
                    resource = resource.Replace("%4$@", "");

                    resource = AdjustNewLine(resource);

                    return String.Format(resource, arg0, arg1);
                }
                catch
                {
                    return "Args: " + key;
                }
            }
            else
            {
                return (key + " " + arg0.ToString() + " " + arg1.ToString());
            }
        }

        /// <summary>
        /// Three-argument form: %1$@ to %3$@ are filled and %4$@ is erased; failures and missing
        /// keys follow the same fallbacks as the shorter overloads.
        /// </summary>
        public static String LookupStringResource(String key, Object arg0, Object arg1, Object arg2)
        {
            String resource = key;

            if (Instance._localeDict.TryGetValue(key, out resource))
            {
                try
                {
                    resource = resource.Replace("%1$@", "{0}");
                    resource = resource.Replace("%2$@", "{1}");
                    resource = resource.Replace("%3$@", "{2}");
                    resource = resource.Replace("%4$@", "");

                    resource = AdjustNewLine(resource);

                    return String.Format(resource, arg0, arg1, arg2);
                }
                catch
                {
                    return "Args: " + key;
                }
            }
            else
            {
                return (key + " " + arg0.ToString() + " " + arg1.ToString() + " " + arg2.ToString());
            }
        }

        /// <summary>
        /// All four markers are filled; %5$@ is not converted in this overload, so it stays as
        /// literal text.
        /// </summary>
        public static String LookupStringResource(String key, Object arg0, Object arg1, Object arg2, Object arg3)
        {
            String resource = key;

            if (Instance._localeDict.TryGetValue(key, out resource))
            {
                try
                {
                    resource = resource.Replace("%1$@", "{0}");
                    resource = resource.Replace("%2$@", "{1}");
                    resource = resource.Replace("%3$@", "{2}");
                    resource = resource.Replace("%4$@", "{3}");

                    resource = AdjustNewLine(resource);

                    return String.Format(resource, arg0, arg1, arg2, arg3);
                }
                catch
                {
                    return "Args: " + key;
                }
            }
            else
            {
                return (key + " " + arg0.ToString() + " " + arg1.ToString() + " " + arg2.ToString() + " " + arg3.ToString());
            }
        }

        /// <summary>
        /// Turns both the two-character escape backslash-n and the text /n into
        /// Environment.NewLine, so Line one\nLine two becomes two lines. Every /n is replaced,
        /// wherever it appears in the text.
        /// </summary>
        private static String AdjustNewLine(String stringToAdjust)
        {
            String outResult = stringToAdjust;

            if (stringToAdjust.Contains("\\n"))
            {
                outResult = stringToAdjust.Replace("\\n", Environment.NewLine);

            }
            // Testing the original string gives the same result as testing outResult, because the
            // first replacement inserts no /n.
            if (stringToAdjust.Contains("/n"))
            {
                outResult = outResult.Replace("/n", Environment.NewLine);
            }
            return outResult;
        }

        // Parse the Strings file and map keys to localized strings.
        public void HandleElementStart(XmlContentReader xmlReader, String elementName, XmlAttributes xmlAttributes)
        {
            // Expects the plist layout: a plist element holding a dict element, which holds
            // alternating key and string elements. Any other element trips a Trace assertion and
            // is otherwise ignored.
            if (elementName.Equals("plist"))
            {
                return;
            }
            else if (elementName.Equals("dict"))
            {
                // Each dict start empties the table, so if a file held several dict elements, only
                // the pairs after the last one would remain.
                _localeDict.Clear();
                return;
            }
            else if (elementName.Equals("key"))
            {
                // Reset until HandleElementEnd delivers the key text.
                _currentKey = "";
                return;
            }
            else if (elementName.Equals("string"))
            {
                return;
            }
            System.Diagnostics.Trace.Assert(false, "Unexpected element");
        }

        public void HandleElementEnd(XmlContentReader reader, String elementName, String elementData)
        {
            if (elementName.Equals("key"))
            {
                // The key is kept until the next string element ends. Pairs are formed by
                // position, so a string with no key before it is stored under the previous key, or
                // under the empty key at the start.
                _currentKey = elementData;
            }
            else if (elementName.Equals("string"))
            {
                try
                {
                    // Dictionary.Add throws on a duplicate key and the catch drops the new value,
                    // so the first value for a key wins.
                    _localeDict.Add(_currentKey, elementData);
                }
                catch
                {
                     // ignore
                }

            }
        }
        /// <summary>
        /// Accepts every character as printable.
        /// </summary>
        public Boolean IsPrintableCharacter(char c)
        {
            Boolean retVal = true;
            return retVal;
        }

        /// <summary>
        /// Maps each key to its localized text as read from the strings file, before marker and
        /// newline conversion.
        /// </summary>
        private Dictionary<String, String> _localeDict = new Dictionary<String, String>();
        private String _currentKey = "";
        /// <summary>
        /// Folder name with its .lproj suffix; empty until CreateInstance sets it.
        /// </summary>
        private String _cultureName = "";
    }

    /// <summary>
    /// Wraps the Windows Installer, registry and patch-library calls used to compare versions, run
    /// the upgrade and schedule the uninstall; every member is static.
    /// </summary>
    public class Msi
    {
        private enum RegistryRights : int
        {
            /// <summary>
            /// Access mask passed to RegOpenKeyEx for reading; combined with a WOW64 view flag from
            /// the enum below.
            /// </summary>
            ReadKey = 131097,
            WriteKey = 131078
        }

        // constants used by function return codes
        public const int ERROR_SUCCESS = 0;

        // constants used to select the registry view
        private enum RegWow64Options : int
        {
            None = 0,
            /// <summary>
            /// Added to the access mask to select the 64-bit or 32-bit registry view, whatever the
            /// bitness of the process.
            /// </summary>
            KEY_WOW64_64KEY = 0x0100,
            KEY_WOW64_32KEY = 0x0200,
        }

        // constants used to SpecialFolder resolution
        public const int CSIDL_PROGRAM_FILESX86 = 0x002A;
        public const int CSIDL_PROGRAM_FILES = 38;

        // constants used to make Win32 and common file system calls
        public const int INVALID_FILE_ATTRIBUTES = -1;

        // this is the MsiSetInternalUI function, to set the user interface level (silent)
        [DllImport("msi.dll", SetLastError = true)]
        static extern int MsiSetInternalUI(int dwUILevel, ref IntPtr phWnd);

        [DllImport("SmartWarePatch.dll")]
        public static extern bool Patch();

        /// <summary>
        /// Returns the installed product version as a Unicode string; GetInstalledVersion treats
        /// null or empty as not installed.
        /// </summary>
        [DllImport("SmartWarePatch.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        static extern string SmartWareVersion();

        /**
         * The MSI Database Interface is used to get the ProductVersion from the msi package
         * 
         */


        #region MSI Database Interface


        [DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern uint MsiOpenDatabase([MarshalAs(UnmanagedType.LPWStr)] String szDatabasePath, IntPtr phPersist, out IntPtr phDatabase);

        [DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern int MsiDatabaseOpenView(IntPtr hDatabase, [MarshalAs(UnmanagedType.LPWStr)] string szQuery, out IntPtr phView);

        [DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern int MsiViewExecute(IntPtr hView, IntPtr hRecord);

        [DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern uint MsiViewFetch(IntPtr hView, out IntPtr hRecord);

        /// <summary>
        /// pcchValueBuf is a character count: the buffer size on input and the length written on
        /// output.
        /// </summary>
        [DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern int MsiRecordGetString(IntPtr hRecord, int iField, [Out] System.Text.StringBuilder szValueBuf, ref int pcchValueBuf);

        [DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern uint MsiCloseHandle(IntPtr hAny);

        #endregion


        /**
         * Following method installs the given msi package with the given command line
         * 
         */
        [DllImport("msi.dll", EntryPoint = "MsiInstallProduct", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern UInt32 MsiInstallProduct(
        [MarshalAs(UnmanagedType.LPWStr)] String packagePath,
        [MarshalAs(UnmanagedType.LPWStr)] String commandLine);

        /**
          * 
          * Following are 5 methods are used to get the DALMEVIA SmartWare Upgraders products uninstall path
          * as the uninstall needs to be ran as a runonce key after reboot after the upgrade completes
          * 
          */




        // Utility static variable to set the HKLM to UIntPtr with right 
        public static UIntPtr HKEY_LOCAL_MACHINE = unchecked(new UIntPtr((uint)0x80000002L));


        [DllImport("advapi32.dll", EntryPoint = "RegQueryInfoKey", SetLastError = true)]
        public static extern int RegQueryInfoKey(
           UIntPtr hkey,
           System.Text.StringBuilder lpClass,
           ref UInt32 lpcbClass,
           IntPtr lpReserved,
           out UInt32 lpcSubKeys,
           out UInt32 lpcbMaxSubKeyLen,
           out UInt32 lpcbMaxClassLen,
           out UInt32 lpcValues,
           out UInt32 lpcbMaxValueNameLen,
           out UInt32 lpcbMaxValueLen,
           out UInt32 lpcbSecurityDescriptor,
           IntPtr lpftLastWriteTime);

        [DllImport("advapi32.dll", EntryPoint = "RegEnumKeyEx", SetLastError = false)]
        public static extern int RegEnumKeyEx(
           UIntPtr hkey,
           UInt32 index,
           System.Text.StringBuilder lpName,
           ref UInt32 lpcbName,
           IntPtr lpReserved,
           IntPtr lpClass,
           IntPtr lpcbClass,
           out Int64 lpftLastWriteTime);

        [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto)]
        public static extern int RegOpenKeyEx(
             UIntPtr hKey,
             string subKey,
             Int32 ulOptions,
             Int32 samDesired,
             out UIntPtr hkResult);

        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueExW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int RegQueryValueEx(
          UIntPtr hKey,
          string lpValueName,
          IntPtr lpReserved,
          out UInt32 lpType,
          System.Text.StringBuilder lpData,
          ref UInt32 lpcbData
      );


        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegCloseKey(
        UIntPtr hKey);


        /**
         * Following method is used to determine on which platform we are running on
         * this is required as the same MSI package is used for both 32 and 64 bit Windows
         * 
         */

        public static bool Is64()
        {
            // Reads PROCESSOR_ARCHITECTURE from the machine environment key. Any value other than
            // x86, compared case-insensitively, counts as 64-bit, so AMD64 returns true. A missing
            // key or value leads to a NullReferenceException.
            RegistryKey key = Registry.LocalMachine;

            key = key.OpenSubKey(@"System\CurrentControlSet\Control\Session Manager\Environment", false);
            string temp = key.GetValue("PROCESSOR_ARCHITECTURE").ToString();

            return !0.Equals(String.Compare(temp,"x86",true));
        }

        // Used to get the package version from the MSI file using Database Interface 
        public static Version GetPackageVersion()
        {
            // Returns null when the package path is empty or any MSI step fails; each call runs
            // only after the previous one succeeded.
            Version version = null;
            String packagePath = GetInstallPackage();
            if (!String.IsNullOrEmpty(packagePath))
            {
                // Selects the single ProductVersion row from the package's Property table; field 1
                // of the fetched record is its Value column.
                string versionQuery = "SELECT Value FROM Property WHERE Property='ProductVersion'";
                IntPtr lDatabaseHandle = IntPtr.Zero;
                IntPtr lViewHandle = IntPtr.Zero;
                IntPtr lRecordHandle = IntPtr.Zero;
                StringBuilder strValueBuf = new StringBuilder(255);
                // Buffer size in characters, matching the StringBuilder capacity; a longer version
                // string makes MsiRecordGetString fail, and version stays null.
                int sizeOfBuffer = 255;
                try
                {
                    if (MsiOpenDatabase(packagePath, (IntPtr)0, out lDatabaseHandle) == ERROR_SUCCESS)
                    {
                        if (MsiDatabaseOpenView(lDatabaseHandle, versionQuery, out lViewHandle) == ERROR_SUCCESS)
                        {
                            if (MsiViewExecute(lViewHandle, (IntPtr)0) == ERROR_SUCCESS)
                            {
                                if (MsiViewFetch(lViewHandle, out lRecordHandle) == ERROR_SUCCESS)
                                {
                                    if (MsiRecordGetString(lRecordHandle, 1, strValueBuf, ref sizeOfBuffer) == ERROR_SUCCESS)
                                    {
                                        // Version parsing throws for anything other than two to
                                        // four dotted numbers, so 1.2.3 parses but 1 does not. The
                                        // exception leaves the method after the finally block
                                        // closes the handles.
                                        version = new Version(strValueBuf.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Handles are closed in reverse order of opening, and only those actually
                    // obtained, even when parsing throws.
                    if (IntPtr.Zero != lRecordHandle)
                        MsiCloseHandle(lRecordHandle);
                    if (IntPtr.Zero != lViewHandle)
                        MsiCloseHandle(lViewHandle);
                    if (IntPtr.Zero != lDatabaseHandle)
                        MsiCloseHandle(lDatabaseHandle);
                }
            }
            return version;
        }

        // Get the currently installed version
        public static Version GetInstalledVersion()
        {
            Version version = null;
            // Check if there is any installed version
            String installedVersion = SmartWareVersion();
            if (!String.IsNullOrEmpty(installedVersion))
            {
                version = new Version(installedVersion);
            }
            return version;
        }

        /// <summary>
        /// Zero after a successful or reboot-pending install; otherwise the Windows Installer
        /// return code from the last PerformUpgrade.
        /// </summary>
        public static uint ExitCode { get; set; }

        // Gets the path of the install package based on whether the machine is x86 or x64
        public static string GetInstallPackage()
        {
            // The package is expected beside the executable; the path is built without checking
            // that the file exists.
            if (Is64())
            {
                return Path.Combine(FileTools.GetExecutableDirectory(), "DALMEVIA SmartWare Setup (x64).msi");
            }
            return Path.Combine(FileTools.GetExecutableDirectory(), "DALMEVIA SmartWare Setup (x86).msi");
        }
        // perform upgrade by runing the msi silently
        public static void PerformUpgrade()
        {
            IntPtr ptrWnd = IntPtr.Zero;
            ExitCode = 0;
            // silent; no UI
            MsiSetInternalUI(0x000 | 0x002 | 0x100, ref ptrWnd);

            // REBOOT=ReallySuppress keeps Windows Installer from restarting the machine;
            // MsiInstallProduct returns only when the install has finished.
            uint retVal =  MsiInstallProduct(GetInstallPackage(), "ACTION=INSTALL REBOOT=ReallySuppress");

            // 3010 is counted as success, so ExitCode stays 0 and a needed restart is not reported
            // through it.
            switch (retVal)
            {
                case ERROR_SUCCESS:
                case 3010: // success, reboot required
                    break;
                default:
                   ExitCode  = retVal;
                   break;
            }
        }

        //Following method is used to get the uninstall command of DALMEVIA SmartWare Upgrader from the registry
        public static String GetUpgradeUninstaller()
        {
            // Returns an empty string when the Uninstall key cannot be opened, no matching entry
            // exists, or an exception is caught.
            String retVal = String.Empty;
            try
            {
                UIntPtr hkey;
                // Opens the 32-bit registry view of the Uninstall key, so entries written only
                // under the 64-bit view are not searched.
                if (RegOpenKeyEx(HKEY_LOCAL_MACHINE,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                    0, (int)RegistryRights.ReadKey | (int)RegWow64Options.KEY_WOW64_32KEY, out hkey) == ERROR_SUCCESS)
                {

                    //Create a String builder with the right capacity
                    StringBuilder className = new StringBuilder(255);
                    UInt32 classLength = (UInt32)className.Capacity;
                    UInt32 subKeys;
                    UInt32 maxSubKeyChars;
                    UInt32 maxClassChars;
                    UInt32 values;
                    UInt32 maxValueChars;
                    UInt32 maxValueLength;
                    UInt32 securityDescriptor;
                    // Only the subkey count is taken from this query; it bounds the enumeration
                    // index below.
                    int result = RegQueryInfoKey(
                hkey,
                className, ref classLength,
                IntPtr.Zero,
                out subKeys, out maxSubKeyChars, out maxClassChars,
                out values, out maxValueChars, out maxValueLength,
                out securityDescriptor,
                IntPtr.Zero);

                    if (subKeys > 0)
                    {
                        // Subkeys are enumerated by index; a name that does not fit in 300
                        // characters makes RegEnumKeyEx fail, and that entry is skipped.
                        for (UInt32 i = 0; i < subKeys; i++)
                        {
                            // Get the sub key name
                            StringBuilder subKeyName = new StringBuilder(300);
                            // Reset on each pass because RegEnumKeyEx overwrites it with the
                            // returned name length.
                            UInt32 subKeyNameLength = (UInt32)subKeyName.Capacity;

                            Int64 l;
                            result = RegEnumKeyEx(
                            hkey,
                            i,
                            subKeyName, ref subKeyNameLength,
                            IntPtr.Zero, IntPtr.Zero, IntPtr.Zero,
                            out l);

                            //Get the details of the Subkey name
                            UIntPtr hopensubkey;
                            if ((result == ERROR_SUCCESS) &&
                               (RegOpenKeyEx(hkey,
                                subKeyName.ToString(),
                                0, (int)RegistryRights.ReadKey | (int)RegWow64Options.KEY_WOW64_32KEY, out hopensubkey) == ERROR_SUCCESS))
                            {
                                // Get the Display Name to check if it is a upgrade install pack
                                StringBuilder lpData = new StringBuilder(16383);
                                UInt32 lpRegKeyType;
                                UInt32 dataLength = (UInt32)lpData.Capacity;

                                if (RegQueryValueEx(hopensubkey, "DisplayName", IntPtr.Zero, out lpRegKeyType, lpData, ref dataLength) == ERROR_SUCCESS)
                                {
                                    // Case-insensitive exact match on the display name; the first
                                    // matching entry ends the loop whether or not its uninstall
                                    // string can be read.
                                    if (0 == String.Compare(lpData.ToString(), "DALMEVIA Software Upgrader", true))
                                    {
                                        // Get the uninstall string which is under the same registry key
                                        dataLength = (UInt32)lpData.Capacity;
                                        // dataLength was overwritten with the DisplayName size, so
                                        // it is reset to the buffer size before the second query
                                        // reads into the same StringBuilder.
                                        dataLength = (UInt32)lpData.Capacity;
                                        if (RegQueryValueEx(hopensubkey, "UninstallString", IntPtr.Zero, out lpRegKeyType, lpData, ref dataLength) == ERROR_SUCCESS)
                                        {
                                            retVal = lpData.ToString();
                                        }
                                        // Closed here because the break skips the close below.
                                        RegCloseKey(hopensubkey);
                                        break;
                                    }
                                }
                                RegCloseKey(hopensubkey);
                            }
                        }
                    }
                    RegCloseKey(hkey);
                }
            }
            catch (Exception ex)
            {
                // Errors only go to the console, and the method still returns whatever was found
                // so far, which is empty unless a match was read.
                System.Console.WriteLine(ex.Message);
            }
            return retVal;
        }
       

        /// <summary>
        /// Writes a RunOnce value under HKLM so Windows runs the uninstall command once at the next
        /// logon; nothing is written when no uninstall string is found.
        /// </summary>
        public static void RemoveUpgradeRunOnce()
        {
        
            String uninstallString = GetUpgradeUninstaller();
            // For an uninstall string U, the stored command is cmd /c U /qn, which adds a quiet,
            // no-UI switch to the registered command.
            if (!String.IsNullOrEmpty(uninstallString))
            {
                try
                {
                    // Add the command as a runonce to remove uninstaller after this reboot
                    String uninstallCMD = String.Format("cmd /c {0} /qn", uninstallString);
                    // Opening HKLM RunOnce for writing needs administrator rights, and any failure
                    // is caught and printed. SetValue overwrites an existing value with the same
                    // name.
                    using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\RunOnce", RegistryKeyPermissionCheck.ReadWriteSubTree))
                    {
                        regKey.SetValue("DALMEVIA Smartware Upgrader - Uninstall", uninstallCMD);
                    }

                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }

            }
        }
    }
}
