using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using BrateTix;
using Xunit;

namespace Tests
{
    [Collection("Rules")]
    public class ManifestTests
    {
        private static readonly char S = Path.DirectorySeparatorChar;

        /// <summary>A source folder with a rule that backs it up to a NAS destination of its own.</summary>
        private static string Setup(TempFolder t, out string destination)
        {
            string source = Path.Combine(t.Path, "src");
            Directory.CreateDirectory(source);
            destination = "uuid:" + Guid.NewGuid().ToString("N") + S + "share" + S + "backup";
            RulesDatabase.Write(t, new OldRule { Source = source + S, Destination = destination + S });
            return source;
        }

        [Fact]
        public void RecordsABackupAndItsStatistics()
        {
            using (TempFolder t = new TempFolder())
            {
                string destination;
                string source = Setup(t, out destination);
                string destRoot = MIVIRIO.Path.GetPathRoot(destination);
                Manifests.With(source, m =>
                {
                    BackupItem doc = Manifests.Item(source, "report.doc", 100, 1234);
                    Assert.False(m.IsFileInfoRecordedForDestination(doc, destination));
                    m.SetFileInfoForDestination(doc, destination);
                    m.SetFileInfoForDestination(Manifests.Item(source, "song.mp3", 50, 99), destination);
                    // A second run of the same file updates its rows instead of adding more.
                    m.SetFileInfoForDestination(Manifests.Item(source, "report.doc", 300, 5678), destination);

                    Assert.True(m.IsFileInfoRecordedForDestination(doc, destination));
                    Assert.Equal(5678, m.GetFileModifiedDateTimeForDestination(doc, destination, 1));
                    Assert.Equal(7, m.GetFileModifiedDateTimeForDestination(Manifests.Item(source, "new.txt", 1, 7), destination, 7));

                    List<string> names = new List<string>();
                    using (IDataReader reader = m.GetLastBackedUpFiles(destination))
                    {
                        while (reader.Read())
                            names.Add(m.GetFile(reader.GetInt64(0)).name);
                    }
                    Assert.Equal(new[] { "report.doc", "song.mp3" }, names.ToArray().OrderBy());

                    BackupCounts backup = m.GetBackupCounts(destRoot);
                    Assert.Equal(2, backup.Files);
                    Assert.Equal(350, backup.Bytes);
                    BackupCategoryCounts stats = m.GetStatistics(String.Empty, destRoot, null);
                    Assert.Equal(2, stats.FileFolderCount.Files);
                    Assert.Equal(350, stats.FileFolderCount.Bytes);
                    Assert.Equal(1, stats.DocumentCount.Files);
                    Assert.Equal(300, stats.DocumentCount.Bytes);
                    Assert.Equal(1, stats.MusicCount.Files);
                    Assert.Equal(0, stats.PictureCount.Files);
                    Assert.Equal(2, m.GetStatistics(String.Empty, destRoot, destRoot).FileFolderCount.Files);
                    // A user with no rule has no statistics.
                    Assert.Equal(0, m.GetStatistics("nobody", destRoot, null).FileFolderCount.Files);

                    m.SetTallied(0x21);
                    Assert.Equal(0x21u, m.GetTallied());
                    return 0;
                });
            }
        }

        [Fact]
        public void RecordsFailuresAndRetries()
        {
            using (TempFolder t = new TempFolder())
            {
                string destination;
                string source = Setup(t, out destination);
                string destRoot = MIVIRIO.Path.GetPathRoot(destination);
                Manifests.With(source, m =>
                {
                    BackupItem item = Manifests.Item(source, "locked.xls", 10, 1);
                    m.SetFileErrorForDestination(item, destination, new UnauthorizedAccessException());
                    long fileID = m.GetFileID(item.fullPath);
                    BackupErrorItem error = m.GetBackupErrorItem(fileID);
                    Assert.Equal("locked.xls", error.name);
                    Assert.Equal(-2147024891, error.hresult);
                    Assert.True(error.failed > 0);
                    Assert.Equal(1, m.GetStatistics(String.Empty, destRoot, null).ErrorCount.Files);

                    DataTable table = new DataTable();
                    m.GetErrors(destRoot, table, 7);
                    Assert.Single(table.Rows);
                    Assert.Equal("7", table.Rows[0][0].ToString());
                    Assert.Equal(fileID, Convert.ToInt64(table.Rows[0][1]));

                    m.SetDiskFullForDestination(destination);
                    Assert.Equal(-2147024784, m.GetBackupErrorItem(fileID).hresult);

                    m.SetShadowCopyForDestination(item, destination, false, 32);
                    Assert.True(m.HasShadowCopyFiles(true));
                    bool listed = false;
                    using (IDataReader reader = m.GetShadowCopyFileReader(true))
                    {
                        for (BackupItem found = m.GetBackupItem(reader); null != found; found = m.GetBackupItem(reader))
                            listed |= found.fullPath == item.fullPath && found.destList.Contains(destRoot);
                    }
                    Assert.True(listed);

                    m.ClearFileRetryForDestination(item, destination);
                    Assert.Equal(0, m.GetBackupErrorItem(fileID).hresult);
                    Assert.Equal(0, m.GetStatistics(String.Empty, destRoot, null).ErrorCount.Files);
                    return 0;
                });
            }
        }

        [Fact]
        public void LooksUpListsAndDeletes()
        {
            using (TempFolder t = new TempFolder())
            {
                string destination;
                string source = Setup(t, out destination);
                string sub = Path.Combine(source, "sub");
                string destRoot = MIVIRIO.Path.GetPathRoot(destination);
                Manifests.With(source, m =>
                {
                    m.SetFileInfoForDestination(Manifests.Item(sub, "a.txt", 1, 1), destination);
                    m.SetFileInfoForDestination(Manifests.Item(sub, "b.txt", 1, 1), destination);

                    long id = m.GetDirectoryID(sub);
                    Assert.NotEqual(-1, id);
                    Assert.Equal(sub + S, m.GetPath(id));
                    Assert.Equal(new[] { "sub" + S }, m.GetDirectories(source));
                    Assert.Equal(new[] { "a.txt", "b.txt" }, m.GetDirectoryFiles(sub).OrderBy());
                    Assert.Equal(sub + S, m.GetDirectory(sub).path);

                    m.DeleteFile(Path.Combine(sub, "a.txt"));
                    Assert.Equal(new[] { "b.txt" }, m.GetDirectoryFiles(sub));
                    // The deleted file's backup and statistics rows go with it.
                    Assert.Equal(1, m.GetBackupCounts(destRoot).Files);
                    Assert.Equal(1, m.GetStatistics(String.Empty, destRoot, null).FileFolderCount.Files);

                    m.DeleteFileInfoForDestination(destination);
                    Assert.False(m.IsFileInfoRecordedForDestination(Manifests.Item(sub, "b.txt", 1, 1), destination));

                    m.DeleteDirectory(source);
                    Assert.Equal(-1, m.GetDirectoryID(sub));
                    Assert.Empty(m.GetDirectoryFiles(id));
                    return 0;
                });
            }
        }

        [Fact]
        public void AManifestThatFailsToOpenLeavesItsVolumeToOtherThreads()
        {
            string path = "uuid:" + Guid.NewGuid().ToString("N") + S + "share" + S + "docs";
            string file = Manifests.FileOf(path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, new string('x', 4096));
            try
            {
                Assert.ThrowsAny<Exception>(() => BackupManifestManager.Singleton.Lock(path));
                File.Delete(file);

                Task<bool> other = Task.Run(() => Manifests.With(path, m => -1 == m.GetDirectoryID(path)));
                Assert.True(other.Wait(TimeSpan.FromSeconds(30)) && other.Result);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    internal static class Sorting
    {
        public static string[] OrderBy(this string[] values)
        {
            string[] copy = (string[])values.Clone();
            Array.Sort(copy, StringComparer.Ordinal);
            return copy;
        }
    }
}
