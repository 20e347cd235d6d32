using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Win32;
using WD_SmartWare_Upgrader.Utilities;
using Xunit;

namespace Tests
{
    [CollectionDefinition("Upgrader")]
    public class UpgraderCollection
    {
    }

    /// <summary>
    /// The upgrader run as its users run it, under the test run's X display, with clicks sent by xdotool.
    /// </summary>
    [Collection("Upgrader")]
    public class UpgraderTests
    {
        private const string UpgradeCode = "{AAAAAAAA-0000-0000-0000-000000000001}";
        private static readonly string Dir = Programs.OutputOf("WDSmartWareUpgrader");
        private static readonly string Package = Path.Combine(Dir, Environment.Is64BitOperatingSystem ? "DALMEVIA SmartWare Setup (x64).msi" : "DALMEVIA SmartWare Setup (x86).msi");
        private static readonly string State = Path.Combine(Dir, "installed-products.db");

        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string RunOnce = @"Software\Microsoft\Windows\CurrentVersion\RunOnce";
        private const string RunOnceName = "DALMEVIA Smartware Upgrader - Uninstall";

        /// <summary>What Windows keeps in its registry, as the README seeds it.</summary>
        static UpgraderTests()
        {
            string script = Path.Combine(Programs.Root, "stubs", "processor-architecture.sh");
            ProcessStartInfo info = new ProcessStartInfo("bash", "\"" + script + "\"");
            info.UseShellExecute = false;
            using (Process p = Process.Start(info))
            {
                p.WaitForExit();
                if (0 != p.ExitCode)
                    throw new InvalidOperationException(script + " exited with " + p.ExitCode);
            }
        }

        private static void Sql(string file, string sql, params object[] values)
        {
            using (SQLiteConnection c = new SQLiteConnection("Data Source = " + file + ";"))
            {
                c.Open();
                SQLiteCommand cmd = c.CreateCommand();
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>A package (the MSI Property table in a SQLite file) and what is installed before the run.</summary>
        private static void Prepare(string packageVersion, string productCode, string installedVersion)
        {
            File.Delete(Package);
            File.Delete(State);
            Sql(Package, "CREATE TABLE Property (Property TEXT PRIMARY KEY, Value TEXT)");
            if (null != packageVersion)
                Sql(Package, "INSERT INTO Property VALUES ('ProductVersion', @p0)", packageVersion);
            if (null != productCode)
                Sql(Package, "INSERT INTO Property VALUES ('ProductCode', @p0)", productCode);
            Sql(Package, "INSERT INTO Property VALUES ('UpgradeCode', @p0)", UpgradeCode);
            Sql(State, "CREATE TABLE Installed (ProductCode TEXT PRIMARY KEY, UpgradeCode TEXT, ProductVersion TEXT)");
            if (null != installedVersion)
                Sql(State, "INSERT INTO Installed VALUES ('{00000000-0000-0000-0000-000000000001}', @p0, @p1)", UpgradeCode, installedVersion);
        }

        private static string InstalledVersion()
        {
            return ConvertSCETests.Query(State, "SELECT ProductVersion FROM Installed").Count == 1 ? ConvertSCETests.Query(State, "SELECT ProductVersion FROM Installed")[0] : null;
        }

        private static string Xdotool(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Trim();
            }
        }

        private sealed class Run : IDisposable
        {
            private readonly Process _process;
            private readonly long _logStart;
            public readonly string Window;

            public Run()
            {
                string log = ApplicationLog.GetUpdaterLogFile();
                _logStart = File.Exists(log) ? new FileInfo(log).Length : 0;
                _process = Programs.Start(Path.Combine(Dir, "WDSmartWareUpgrader.exe"), String.Empty);
                Assert.True(Programs.Until(() => Log().Contains("Showing panel")), Log());
                string window = String.Empty;
                Assert.True(Programs.Until(() => String.Empty != (window = Windows()[0])));
                Window = window;
            }

            public string Log()
            {
                using (FileStream s = new FileStream(ApplicationLog.GetUpdaterLogFile(), FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    s.Seek(_logStart, SeekOrigin.Begin);
                    return new StreamReader(s).ReadToEnd();
                }
            }

            public void Click(int x, int y)
            {
                Thread.Sleep(500);
                Xdotool(String.Format("mousemove --window {0} {1} {2} click 1", Window, x, y));
            }

            public void ClickLeft() { Click(100, 236); }
            public void ClickRight() { Click(523, 236); }

            /// <summary>The exit code as this platform keeps it: its low eight bits (1602 reads as 66).</summary>
            public int ExitCode()
            {
                Assert.True(_process.WaitForExit(20000));
                return _process.ExitCode;
            }

            public void Dispose()
            {
                if (!_process.HasExited)
                    _process.Kill();
                _process.Dispose();
            }
        }

        private static string[] Windows()
        {
            return Xdotool("search --onlyvisible --name \"^DALMEVIA SmartWare Updater$\"").Split('\n');
        }

        private static void WriteUninstallEntry(string key, string displayName)
        {
            using (RegistryKey entry = Registry.LocalMachine.CreateSubKey(Uninstall + key))
            {
                entry.SetValue("DisplayName", displayName);
                entry.SetValue("UninstallString", "MsiExec.exe /X" + key);
                entry.Flush();
            }
        }

        [Fact]
        public void UpdatesANewerPackageAndExitsWithZero()
        {
            Prepare("2.1.0", "{11111111-0000-0000-0000-000000000002}", "2.0.0");
            // The old upgrader's uninstall entry becomes a RunOnce command; another program's is left alone.
            WriteUninstallEntry("{D0000000-0000-0000-0000-00000000000D}", "Another Program");
            WriteUninstallEntry("{E0000000-0000-0000-0000-00000000000E}", "DALMEVIA Software Upgrader");
            try
            {
                using (Run run = new Run())
                {
                    Assert.Contains("Showing panel MainUpdater", run.Log());
                    run.ClickRight();
                    Assert.True(Programs.Until(() => run.Log().Contains("Showing panel UpdateComplete")), run.Log());
                    Assert.Contains("Showing panel UpdatingProgress", run.Log());
                    Assert.Equal("2.1.0", InstalledVersion());
                    run.ClickRight();
                    Assert.Equal(0, run.ExitCode());
                }
                using (RegistryKey runOnce = Registry.LocalMachine.OpenSubKey(RunOnce))
                    Assert.Equal("cmd /c MsiExec.exe /X{E0000000-0000-0000-0000-00000000000E} /qn", runOnce.GetValue(RunOnceName));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "{D0000000-0000-0000-0000-00000000000D}", false);
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "{E0000000-0000-0000-0000-00000000000E}", false);
                using (RegistryKey runOnce = Registry.LocalMachine.OpenSubKey(RunOnce, true))
                    runOnce.DeleteValue(RunOnceName, false);
            }
        }

        [Theory]
        [InlineData("2.1.0", "2.1.0")]
        [InlineData(null, "2.0.0")]
        public void CurrentOrUnversionedPackageShowsVersionIsCurrent(string packageVersion, string installed)
        {
            Prepare(packageVersion, "{11111111-0000-0000-0000-000000000003}", installed);
            using (Run run = new Run())
            {
                Assert.Contains("Showing panel VersionCurrent", run.Log());
                run.ClickRight();
                Assert.Equal(1602 & 0xFF, run.ExitCode());
                Assert.Equal(installed, InstalledVersion());
            }
        }

        [Fact]
        public void CancelLeavesTheProgramAndExitsWith1602()
        {
            Prepare("2.1.0", "{11111111-0000-0000-0000-000000000004}", "2.0.0");
            using (Run run = new Run())
            {
                // The info button opens the help window.
                int windows = Windows().Length;
                run.Click(590, 58);
                Assert.True(Programs.Until(() => Windows().Length > windows));
                run.ClickLeft();
                Assert.Equal(1602 & 0xFF, run.ExitCode());
                Assert.Equal("2.0.0", InstalledVersion());
            }
        }

        [Fact]
        public void PackageWithoutProductCodeFailsWith1620()
        {
            Prepare("2.1.0", null, "2.0.0");
            using (Run run = new Run())
            {
                run.ClickRight();
                Assert.True(Programs.Until(() => run.Log().Contains("Showing panel UpdateComplete")), run.Log());
                Assert.Contains("exit code 1620", run.Log());
                run.ClickRight();
                Assert.Equal(1620 & 0xFF, run.ExitCode());
                Assert.Equal("2.0.0", InstalledVersion());
            }
        }

        /// <summary>The upgrader's command line, merged with the setup parameters file as Program.Main reads it.</summary>
        [Fact]
        public void CommandLineMergesTheSetupParametersFile()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ObsaVio", "DALMEVIA SmartWare", "SetupParameters.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            SetupParameters parameters = new SetupParameters();
            parameters.Screen = "BACKUP";
            parameters.DriveLetter = "E";
            parameters.WindowPosX = 10;
            parameters.WindowPosY = 20;
            using (StreamWriter writer = new StreamWriter(file))
                new XmlSerializer(typeof(SetupParameters)).Serialize(writer, parameters);

            // An empty argument, or one of separators only, is skipped.
            CommandLineArgumentsMgr.CreateInstance(new[] { "TASK=HOME", "", "mode wizard", " = ", "Mode=ignored", "flag" });

            Assert.Equal("BACKUP", CommandLineArgumentsMgr.Lookup("task"));
            Assert.Equal("WIZARD", CommandLineArgumentsMgr.Lookup("FORM"));
            Assert.Equal("E", CommandLineArgumentsMgr.Lookup("DRIVE"));
            Assert.Equal("20", CommandLineArgumentsMgr.Lookup("Y"));
            Assert.Equal("wizard", CommandLineArgumentsMgr.Lookup("MODE"));
            Assert.Equal(String.Empty, CommandLineArgumentsMgr.Lookup("flag"));
            Assert.Null(CommandLineArgumentsMgr.Lookup("missing"));
            Assert.Equal("x", CommandLineArgumentsMgr.Lookup("missing", "x"));
            Assert.False(File.Exists(file));
        }
    }
}
