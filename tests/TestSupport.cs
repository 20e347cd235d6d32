using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BrateTix;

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
        /// <summary>The root of the repository, three folders above the test run's output folder.</summary>
        public static string Root
        {
            get { return System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..")); }
        }

        /// <summary>The output folder of a part, built in the same configuration as the tests.</summary>
        public static string OutputOf(string part)
        {
            string configuration = System.IO.Path.GetFileName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar));
            return System.IO.Path.Combine(Root, part, "bin", configuration);
        }

        public static string ConvertSCE
        {
            get { return System.IO.Path.Combine(OutputOf("ConvertSCE"), "ConvertSCE.exe"); }
        }

        /// <summary>Starts an exe under mono from its own folder, as the README starts it.</summary>
        public static Process Start(string exe, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", String.Format("\"{0}\" {1}", exe, arguments));
            info.UseShellExecute = false;
            info.WorkingDirectory = System.IO.Path.GetDirectoryName(exe);
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        /// <summary>Runs an exe under mono and gives its exit code.</summary>
        public static int Run(string exe, string arguments, int timeoutMs = 120000)
        {
            using (Process p = Start(exe, arguments))
            {
                if (!p.WaitForExit(timeoutMs))
                {
                    p.Kill();
                    throw new TimeoutException(exe);
                }
                return p.ExitCode;
            }
        }

        /// <summary>Waits, at most 30 seconds, until the condition holds; a file still being written does not hold yet.</summary>
        public static bool Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                try
                {
                    if (condition())
                        return true;
                }
                catch (IOException)
                {
                }
                Thread.Sleep(100);
            }
            return condition();
        }
    }

    public static class Manifests
    {
        /// <summary>The manifest file of the volume of a path.</summary>
        public static string FileOf(string path)
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Contoso Storage", "BrateTix",
                MIVIRIO.Utilities.GetAlnum(MIVIRIO.Path.GetPathRoot(MIVIRIO.VolumeInfo.PathAsVolume(path))) + ".db3");
        }

        public static BackupItem Item(string path, string name, long bytes = 0, long modified = 0)
        {
            BackupItem item = new BackupItem();
            item.path = path;
            item.name = name;
            item.fullPath = MIVIRIO.Path.Combine(path, name);
            item.bytes = bytes;
            item.lastWriteTime = modified;
            item.attributes = (uint)System.IO.FileAttributes.Normal;
            return item;
        }

        /// <summary>Runs a query on the manifest of the volume of a path, locked as its users lock it.</summary>
        public static T With<T>(string path, Func<BackupManifest, T> action)
        {
            BackupManifest manifest = BackupManifestManager.Singleton.Lock(path);
            try
            {
                return action(manifest);
            }
            finally
            {
                BackupManifestManager.Singleton.Unlock(manifest);
            }
        }
    }
}
