using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BrateTix;
using Xunit;

namespace Tests
{
    [Collection("Rules")]
    public class BackupWatchTests
    {
        private static readonly char S = Path.DirectorySeparatorChar;

        private static BackupItem Item(string path, string name)
        {
            BackupItem item = new BackupItem();
            item.path = path;
            item.name = name;
            item.fullPath = Path.Combine(path, name);
            return item;
        }

        /// <summary>Waits, at most 20 seconds, until the condition holds.</summary>
        private static bool Eventually(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return condition();
        }

        private static string Setup(TempFolder t, out string dst)
        {
            string src = Path.Combine(t.Path, "src");
            dst = Path.Combine(t.Path, "dst");
            Directory.CreateDirectory(src);
            RulesDatabase.Write(t, new OldRule { Source = src + S, Destination = dst + S, ExcludedExtensions = new[] { "*.skip" } });
            return src;
        }

        [Fact]
        public void NewAndChangedFilesAreBackedUpAndRecorded()
        {
            using (TempFolder t = new TempFolder())
            {
                string dst;
                string src = Setup(t, out dst);
                File.WriteAllText(Path.Combine(src, "before.txt"), "already there");

                new BackupFileWatch();
                Directory.CreateDirectory(Path.Combine(src, "sub"));
                File.WriteAllText(Path.Combine(src, "sub", "new.doc"), "new");
                File.WriteAllText(Path.Combine(src, "excluded.skip"), "no");
                File.WriteAllText(Path.Combine(src, "Thumbs.db"), "no");

                Assert.True(Eventually(() => File.Exists(Path.Combine(dst, "before.txt")) && File.Exists(Path.Combine(dst, "sub", "new.doc"))));
                Assert.True(Eventually(() => ManifestTests.WithManifest(src, m => m.IsFileInfoRecordedForDestination(Item(Path.Combine(src, "sub"), "new.doc"), Path.Combine(dst, "sub") + S))));
                Assert.True(ManifestTests.WithManifest(src, m => m.IsFileInfoRecordedForDestination(Item(src, "before.txt"), dst + S)));

                File.WriteAllText(Path.Combine(src, "before.txt"), "changed");
                Assert.True(Eventually(() => File.ReadAllText(Path.Combine(dst, "before.txt")) == "changed"));
                Thread.Sleep(500);
                Assert.False(File.Exists(Path.Combine(dst, "excluded.skip")));
                Assert.False(File.Exists(Path.Combine(dst, "Thumbs.db")));
            }
        }

        [Fact]
        public void DeletedFileIsRemovedFromTheManifest()
        {
            using (TempFolder t = new TempFolder())
            {
                string dst;
                string src = Setup(t, out dst);
                string file = Path.Combine(src, "gone.txt");
                new BackupFileWatch();
                File.WriteAllText(file, "x");
                Assert.True(Eventually(() => ManifestTests.WithManifest(src, m => m.IsFileInfoRecordedForDestination(Item(src, "gone.txt"), dst + S))));

                File.Delete(file);

                Assert.True(Eventually(() => !ManifestTests.WithManifest(src, m => m.IsFileInfoRecordedForDestination(Item(src, "gone.txt"), dst + S))));
            }
        }

        [Fact]
        public void FailedCopyIsRecordedAndALaterSuccessClearsIt()
        {
            using (TempFolder t = new TempFolder())
            {
                string dst;
                string src = Setup(t, out dst);
                // A file where the destination folder should be makes every copy fail.
                File.WriteAllText(dst, "in the way");
                string file = Path.Combine(src, "data.txt");
                new BackupFileWatch();
                File.WriteAllText(file, "x");

                Func<int> hresult = () => ManifestTests.WithManifest(src, m => m.GetBackupErrorItem(m.GetFileID(file)).hresult);
                Assert.True(Eventually(() => 0 != hresult()));
                Assert.False(ManifestTests.WithManifest(src, m => m.IsFileInfoRecordedForDestination(Item(src, "data.txt"), dst + S)));

                File.Delete(dst);
                File.WriteAllText(file, "again");

                Assert.True(Eventually(() => ManifestTests.WithManifest(src, m => m.IsFileInfoRecordedForDestination(Item(src, "data.txt"), dst + S))));
                Assert.Equal(0, hresult());
                Assert.Equal("again", File.ReadAllText(Path.Combine(dst, "data.txt")));
            }
        }
    }
}
