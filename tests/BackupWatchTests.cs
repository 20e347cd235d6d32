using System;
using System.Data.SQLite;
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

        /// <summary>How many files of a name the manifest file of a path's volume holds, read through a connection of its own.</summary>
        private static long OnDisk(string path, string name)
        {
            string file = Manifests.FileOf(path);
            using (SQLiteConnection c = new SQLiteConnection("Data Source = " + file + "; Read Only = True;"))
            {
                c.Open();
                SQLiteCommand cmd = c.CreateCommand();
                cmd.CommandText = "SELECT COUNT(1) FROM [Files] WHERE [FileName] = @name";
                cmd.Parameters.AddWithValue("@name", name);
                return Convert.ToInt64(cmd.ExecuteScalar());
            }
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
                // A folder is matched by its path alone, so a name like an excluded file's still goes.
                Directory.CreateDirectory(Path.Combine(src, "photos.skip"));

                // A folder that arrives with a file in it, as a move or an unzip makes it.
                string moved = Path.Combine(t.Path, "moved");
                Directory.CreateDirectory(moved);
                File.WriteAllText(Path.Combine(moved, "inside.txt"), "inside");

                new BackupFileWatch();
                Directory.CreateDirectory(Path.Combine(src, "sub"));
                File.WriteAllText(Path.Combine(src, "sub", "new.doc"), "new");
                File.WriteAllText(Path.Combine(src, "excluded.skip"), "no");
                File.WriteAllText(Path.Combine(src, "Thumbs.db"), "no");
                Directory.CreateDirectory(Path.Combine(src, "empty"));
                Directory.Move(moved, Path.Combine(src, "moved"));

                Assert.True(Programs.Until(() => File.Exists(Path.Combine(dst, "before.txt")) && File.Exists(Path.Combine(dst, "sub", "new.doc"))));
                Assert.True(Programs.Until(() => Directory.Exists(Path.Combine(dst, "empty")) && Directory.Exists(Path.Combine(dst, "photos.skip"))));
                Assert.True(Programs.Until(() => File.Exists(Path.Combine(dst, "moved", "inside.txt"))));
                Assert.True(Programs.Until(() => Manifests.With(src, m => m.IsFileInfoRecordedForDestination(Manifests.Item(Path.Combine(src, "sub"), "new.doc"), Path.Combine(dst, "sub") + S))));
                Assert.True(Manifests.With(src, m => m.IsFileInfoRecordedForDestination(Manifests.Item(src, "before.txt"), dst + S)));
                // Once the controller is idle, what it recorded is on disk.
                Assert.True(Programs.Until(() => 0 < OnDisk(src, "new.doc")));

                File.WriteAllText(Path.Combine(src, "before.txt"), "changed");
                Assert.True(Programs.Until(() => File.ReadAllText(Path.Combine(dst, "before.txt")) == "changed"));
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
                Assert.True(Programs.Until(() => Manifests.With(src, m => m.IsFileInfoRecordedForDestination(Manifests.Item(src, "gone.txt"), dst + S))));

                File.Delete(file);

                Assert.True(Programs.Until(() => !Manifests.With(src, m => m.IsFileInfoRecordedForDestination(Manifests.Item(src, "gone.txt"), dst + S))));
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

                Func<int> hresult = () => Manifests.With(src, m => m.GetBackupErrorItem(m.GetFileID(file)).hresult);
                Assert.True(Programs.Until(() => 0 != hresult()));
                Assert.False(Manifests.With(src, m => m.IsFileInfoRecordedForDestination(Manifests.Item(src, "data.txt"), dst + S)));

                File.Delete(dst);
                File.WriteAllText(file, "again");

                Assert.True(Programs.Until(() => Manifests.With(src, m => m.IsFileInfoRecordedForDestination(Manifests.Item(src, "data.txt"), dst + S))));
                Assert.Equal(0, hresult());
                Assert.Equal("again", File.ReadAllText(Path.Combine(dst, "data.txt")));
            }
        }
    }
}
