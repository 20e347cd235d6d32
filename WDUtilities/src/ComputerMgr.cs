/*
 * Exposes facts about the machine: its name, whether a battery is present, and a localized Windows
 * name built from Environment.OSVersion plus native version and processor information. OSVersion
 * chooses a resource key by platform, then by major and minor version, using suite mask, product
 * type, processor architecture and a system metric to separate releases that share a version
 * number, and then appends the service pack text. Every name comes from
 * LormeVia.LocaleMgr.Instance, so that instance must be ready before OSVersion is read. Each read
 * recomputes the value; nothing is cached.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace WDUtilities
{
    public static class ComputerMgr
    {
        public static string ComputerName
        {
            get
            {
                // Returns the NetBIOS name of the local computer.
                return Environment.MachineName;
            }
        }

        /// <summary>
        /// Treats any machine with a battery as a laptop, whatever its charge; a desktop reports
        /// NoSystemBattery or Unknown (every bit set).
        /// </summary>
        public static bool IsLaptop()
        {
            BatteryChargeStatus status = SystemInformation.PowerStatus.BatteryChargeStatus;
            // Examples: High (1) gives true, Charging|High (9) gives true, NoSystemBattery (128)
            // gives false, and Unknown (255) fails the first test.
            return (BatteryChargeStatus.Unknown != status && 0 == (status & BatteryChargeStatus.NoSystemBattery));
        }

        public static string OSVersion
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                // Both native structures are fetched on every read, before the switch, even on
                // paths that never use them.
                OSVERSIONINFOEX osVersionInfo = WinApi.GetVersionInfo();
                SystemInfo sysInfo = WinApi.GetWindowsSystemInfo();
                string version = string.Empty;

                // A platform outside these four cases, such as Unix, leaves the name empty, so the
                // result is empty unless a service pack string exists.
                switch(os.Platform)
                {
                    case PlatformID.Win32NT:
                        // Major versions other than 3 through 6 fall to the unknown NT name.
                        switch(os.Version.Major)
                        {
                            case 3:
                                version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWSNT351");
                                break;
                            case 4:
                                version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWSNT40");
                                break;
                            case 5:
                                // Minor values other than 0, 1 and 2 match no case here and leave
                                // the name empty.
                                switch(os.Version.Minor)
                                {
                                    case 0:
                                        version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWS2000");
                                        break;
                                    case 1:
                                        version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWSXP");
                                        break;
                                    // Several releases report 5.2; the tests run in order: the
                                    // Home Server suite bit first, then an AMD64 workstation, then
                                    // the R2 system metric, and otherwise Server 2003.
                                    case 2:
                                        // See if it's Windows Home Server
                                        if(0 < (osVersionInfo.wSuiteMask & WinApi.VER_SUITE.WH_SERVER_ONLY))
                                        {
                                            version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWSHOMESERVER");
                                        }
                                        // Must be Windows XP Pro x64 Edition
                                        else if(WinApi.ProcessorArchitectureType.AMD64 == sysInfo.wProcessorArchitecture && WinApi.VER_NT_WORKSTATION == osVersionInfo.wProductType)
                                        {
                                            version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWSXPPROFESSIONAL");
                                        }
                                        else if(0 == WinApi.GetSystemMetrics(WinApi.SystemMetric.SM_SERVERR2))
                                        {
                                            version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWS2003");
                                        }
                                        else
                                        {
                                            version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWSSERVER2003R2");
                                        }
                                        break;
                                }
                                break;
                            // Minor versions above 1 are not named, and read as an unknown NT
                            // version.
                            case 6:
                                // 6.0 and 6.1 are each split into a client or server name by
                                // whether the product type is workstation; other minors get the
                                // unknown NT name.
                                if(os.Version.Minor == 0)
                                {
                                    if(WinApi.VER_NT_WORKSTATION == osVersionInfo.wProductType)
                                    {
                                        version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWSVISTA");
                                    }
                                    else
                                    {
                                        version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWSSERVER2008");
                                    }
                                }
                                else if(os.Version.Minor == 1)
                                {
                                    if(WinApi.VER_NT_WORKSTATION == osVersionInfo.wProductType)
                                    {
                                        version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWS7");
                                    }
                                    else
                                    {
                                        version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWSSERVER2008R2");
                                    }
                                }
                                else
                                {
                                    version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_UNKNOWNWIN32NTWINDOWS");
                                }
                                break;
                            default:
                                version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_UNKNOWNWIN32NTWINDOWS");
                                break;
                        }
                        break;
                    case PlatformID.Win32S:
                        version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWS32LAYER");
                        break;
                    case PlatformID.Win32Windows:
                        // The 9x family is told apart by minor version alone: 0, 10 and 90; any
                        // other minor gives the unknown name.
                        switch(os.Version.Minor)
                        {
                            case 0:
                                version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWS95");
                                break;
                            case 10:
                                if("2222A" == os.Version.Revision.ToString())
                                {
                                    version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWS98SECONDEDITION");
                                }
                                else
                                {
                                    version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWS98");
                                }
                                break;
                            case 90:
                                version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWSME");
                                break;
                            default:
                                version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_UNKNOWNWIN32WINDOWS");
                                break;
                        }
                        break;
                    case PlatformID.WinCE:
                        version = LormeVia.LocaleMgr.Instance.LookupString("GENERIC_OS_WINDOWSCOMPACTEDITION");
                        break;
                }
                // The service pack is appended only when there is one.
                if(!string.IsNullOrEmpty(os.ServicePack))
                {
                    // Example: with ServicePack "Service Pack 1" the result is the localized name,
                    // one space, then that text.
                    version = version + " " + os.ServicePack;
                }
                return version;
            }
        }
    }
}
