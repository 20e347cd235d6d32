using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>A temporary folder per test, and the programs of the suite as their users start them.</summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "suite-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        public string File(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    public static class Programs
    {
        /// <summary>The output folder of a part, built in the same configuration as the tests.</summary>
        public static string OutputOf(string part)
        {
            string testDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            string configuration = System.IO.Path.GetFileName(testDir);
            string root = System.IO.Path.GetFullPath(System.IO.Path.Combine(testDir, "..", "..", ".."));
            return System.IO.Path.Combine(root, part, "bin", configuration);
        }

        /// <summary>Runs an exe under mono and gives its exit code.</summary>
        public static int Run(string exe, string arguments, int timeoutMs = 120000)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", String.Format("\"{0}\" {1}", exe, arguments));
            info.UseShellExecute = false;
            info.WorkingDirectory = System.IO.Path.GetDirectoryName(exe);
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(info))
            {
                if (!p.WaitForExit(timeoutMs))
                {
                    p.Kill();
                    throw new TimeoutException(exe);
                }
                return p.ExitCode;
            }
        }
    }
}
