using System;
using System.Windows.Forms;

using Microsoft.Win32;

using System.Runtime.InteropServices;

using WD_SmartWare_Upgrader.Panels;
using WD_SmartWare_Upgrader.Utilities;

namespace WD_SmartWare_Upgrader
{
    /// <summary>
    /// An upgrade is essentially a major update, and can change the version number of 
    /// a programâ€™s product when applied. 
    /// </summary>
    static class Program
    {
        #region Instance Internal State
        /// <summary>
        /// 1602 is the Windows Installer "user cancelled" code. It is preset before the wizard
        /// runs.
        /// </summary>
        private const int ERROR_INSTALL_USEREXIT = 1602;
        private static SmartWareApplicationContext _applicationContext;
        #endregion Instance Internal State

        #region Interop

        #region Native structs, enums and constants

        //Struct for ShellExecuteEx function
        public struct SHELLEXECUTEINFO
        {
            /// <summary>
            /// Field order and types must match the native SHELLEXECUTEINFO layout. cbSize must
            /// hold the marshalled size of this struct.
            /// </summary>
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.LPWStr)] public string lpVerb;
            [MarshalAs(UnmanagedType.LPWStr)] public string lpFile;
            [MarshalAs(UnmanagedType.LPWStr)] public string lpParameters;
            [MarshalAs(UnmanagedType.LPWStr)] public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            [MarshalAs(UnmanagedType.LPWStr)] public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        /// <summary>
        /// The S_ID_IDENTIFIER_AUTHORITY structure represents the top-level authority of a security identifier (SID). 
        /// </summary>
        public struct SidIdentifierAuthority
        {
            /// <summary>
            /// The six authority bytes are big-endian, so { 0, 0, 0, 0, 0, 5 } is authority 5, the
            /// NT authority.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.I1)]
            public byte[] Value;
        }

        // The following P/Invoke declarations are used in the call to AllocateAndInitializeSid to obtain
        // a security identifier (SID) that corresponds to all the Administration group. The SECURITY_NT_AUTHORITY and 
        // SECURITY_BUILTIN_DOMAIN_RID values are documented in the Platform Software Development Kit (SDK).
        [DllImport("advapi32.dll", EntryPoint = "AllocateAndInitializeSid", SetLastError = true)]
        static extern bool AllocateAndInitializeSid
            (ref Program.SidIdentifierAuthority pIdentifierAuthority,
             byte nSubAuthorityCount,
             int dwSubAuthority0, int dwSubAuthority1, int dwSubAuthority2, int dwSubAuthority3,
             int dwSubAuthority4, int dwSubAuthority5, int dwSubAuthority6, int dwSubAuthority7,
             out IntPtr pSid);

        /// <summary>
        /// Every SID returned by AllocateAndInitializeSid must be released with FreeSid.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "FreeSid")]
        static extern IntPtr FreeSid(IntPtr pSid);

        [DllImport("advapi32.dll", EntryPoint = "CheckTokenMembership", SetLastError = true)]
        static extern bool CheckTokenMembership(IntPtr TokenHandle, IntPtr SidToCheck, out bool IsMember);

        [DllImport("shell32.dll", CharSet=CharSet.Auto)]
        public static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);
        #endregion Native structs, enums and constants
        #endregion Interop

        private static object _infoWindow = null;

        public static System.Object InfoWindow
        {
            get { return _infoWindow; }
            set { _infoWindow = value; }
        }

        /// <summary>
        /// Gets the form that was set to be the new MainForm.
        /// </summary>
        public static Form MainForm
        {
             get { return (_applicationContext.CurrentForm); }
        }

        /// <summary>
        /// Returns true only if the calling thread's token has the Administrators group enabled.
        /// Under UAC an unelevated administrator gets false, which leads to the elevated relaunch.
        /// Returns false when the SID cannot be built or the check fails.
        /// </summary>
        private static bool IsAdmin()
        {
            bool bIsMember = false;
            IntPtr adminAuthoritySid = IntPtr.Zero;

            try
            {
                Program.SidIdentifierAuthority sSIA = new Program.SidIdentifierAuthority();
                sSIA.Value = new byte[] { 0, 0, 0, 0, 0, 5 };

                // A call to AllocateAndInitializeSid is necessary to obtain a SID that corresponds to all the Administration group.
                bool bIsAllocated = AllocateAndInitializeSid(ref sSIA,
                                                  2,
                                                  0x00000020,
                                                  0x00000220,
                                                  0, 0, 0, 0, 0, 0,
                                                  out adminAuthoritySid
                                                  );

                if (bIsAllocated)
                {
                    // return true if current user is administrator
                    if (!CheckTokenMembership(IntPtr.Zero, adminAuthoritySid, out bIsMember))
                        bIsMember = false;
                }
            }
            finally
            {
                // The handle stays zero when allocation failed, so it is freed only when it was
                // set.
                if (IntPtr.Zero != adminAuthoritySid)
                {
                    FreeSid(adminAuthoritySid);
                }
            }

            return (bIsMember);
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Machines below the minimum still get the dialog. They skip the admin check, the
            // preset exit code, the run-once removal and the patching.
            if (!UpgraderDlg.HasMinimumSystemRequirements())
            {
                ApplicationLog.Instance.LogEvent("Does not meet minimum requirements");

                // These singletons must exist before UpgraderDlg is built, because panels look up
                // strings through LocaleMgr.
                CommandLineArgumentsMgr.CreateInstance(args);
                LocaleMgr.CreateInstance();
                FontMgr.CreateInstance();

                // Must be called before any window is created, or WinForms throws
                // InvalidOperationException.
                Application.SetCompatibleTextRenderingDefault(false);
                _applicationContext = new SmartWareApplicationContext(new UpgraderDlg());
                // Exceptions are logged and swallowed, and the process then exits normally.
                try
                {
                    // Initialization has completed, start the message pump
                    Application.Run(_applicationContext);

                    ApplicationLog.Instance.LogEvent("Updater has completed execution");
               }
                catch (Exception e)
                {
                    ApplicationLog.Instance.LogEvent(e);
                }
            }
            else if (IsAdmin())
            {
                Msi.ExitCode = ERROR_INSTALL_USEREXIT;
                Msi.RemoveUpgradeRunOnce();

                CommandLineArgumentsMgr.CreateInstance(args);
                LocaleMgr.CreateInstance();
                FontMgr.CreateInstance();

                Application.SetCompatibleTextRenderingDefault(false);
                _applicationContext = new SmartWareApplicationContext(new UpgraderDlg());
                try
                {
                    // Patch the installer
                    ApplicationLog.Instance.LogEvent("Patching cached installer");

                    // If patching throws, the catch below logs it and the wizard is never shown.
                    Msi.Patch();

                    ApplicationLog.Instance.LogEvent("Cached installer patched");

                    // Initialization has completed, start the message pump
                    Application.Run(_applicationContext);

                    ApplicationLog.Instance.LogEvent("Updater has completed execution");
               }
                catch (Exception e)
                {
                    ApplicationLog.Instance.LogEvent(e);
                }
            }
            else
            {
                // Restart us with elevated credentials
                // http://support.microsoft.com/kb/947306

                Program.SHELLEXECUTEINFO shExecInfo = new Program.SHELLEXECUTEINFO();

                // cbSize is required before the call.
                shExecInfo.cbSize = Marshal.SizeOf(shExecInfo);

                // Receives the assembly CodeBase, which is in URI form.
                shExecInfo.lpFile = FileTools.GetExecutablePathName();
                shExecInfo.lpDirectory = FileTools.GetExecutableDirectory();
                // The elevated instance parses this as argument "runas" with value "true".
                shExecInfo.lpParameters = "runas=true";
                // The "runas" verb requests elevation through the UAC prompt.
                shExecInfo.lpVerb = "runas";  // This is the key search string
                // 1 is SW_SHOWNORMAL.
                shExecInfo.nShow = 1;
                // 0x00800000 is SEE_MASK_NOZONECHECKS. No process handle is requested, so this
                // instance exits without waiting for the relaunched one.
                shExecInfo.fMask = 0x00800000;
                ShellExecuteEx(ref shExecInfo);
            }
            // The installer's result (1602 when cancelled) is the process's exit code.
            Environment.ExitCode = (int)Msi.ExitCode;
        }
    }
}
