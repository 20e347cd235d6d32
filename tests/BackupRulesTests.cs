using System;
using System.IO;
using Xunit;

namespace Tests
{
    [Collection("Rules")]
    public class BackupRulesTests
    {
        private static readonly char S = Path.DirectorySeparatorChar;

        [Fact]
        public void MatchesFoldersAndFilesByTheConvertedRules()
        {
            using (TempFolder t = new TempFolder())
            {
                string src = Path.Combine(t.Path, "src");
                string dst = Path.Combine(t.Path, "dst");
                string other = Path.Combine(t.Path, "other");
                Directory.CreateDirectory(Path.Combine(src, "private"));
                RulesDatabase.Write(t,
                    new OldRule { Source = src + S, Destination = dst + S, ExcludedExtensions = new[] { "*.TMP2" } },
                    new OldRule { Source = src + S, Destination = other + S, IncludeSubPaths = false, Extensions = new[] { "*.doc" } },
                    new OldRule { Source = Path.Combine(src, "private") + S, Destination = dst + S, Include = false });
                BackupRulesManager rules = new BackupRulesManager();
                uint normal = (uint)System.IO.FileAttributes.Normal;

                Assert.Equal(new[] { dst + S, other + S }, rules.MatchFile(src, "a.doc", normal).ToArray());
                Assert.Equal(new[] { dst + S }, rules.MatchFile(src, "a.txt", normal).ToArray());
                Assert.Empty(rules.MatchFile(src, "a.tmp2", normal));
                Assert.Equal(new[] { dst + S + "x" + S + "y" + S }, rules.MatchFile(Path.Combine(src, "x", "y"), "a.doc", normal).ToArray());
                Assert.Equal(new[] { dst + S + "x" + S }, rules.MatchFolder(Path.Combine(src, "x"), (uint)System.IO.FileAttributes.Directory).ToArray());
                // A path under an excluded subfolder, a blacklisted file and a path outside every rule match nothing.
                Assert.Empty(rules.MatchFile(Path.Combine(src, "private"), "a.txt", normal));
                Assert.Empty(rules.MatchFile(src, "Thumbs.db", normal));
                Assert.Empty(rules.MatchFile(t.Path, "a.txt", normal));
                Assert.Empty(rules.MatchFile(src, "a.txt", (uint)System.IO.FileAttributes.Hidden));
                Assert.Equal(new[] { src + S }, rules.GetSourceFolders().ToArray());

                TorvaRa.CategoryFlags flags;
                string[] categoryUsers, fileFolderUsers;
                rules.MatchStatistic(src, "a.doc", normal, MIVIRIO.Path.GetPathRoot(other), out flags, out categoryUsers, out fileFolderUsers);
                Assert.Equal(TorvaRa.CategoryFlags.e_Document, flags);
                Assert.Equal(new[] { String.Empty }, categoryUsers);
                rules.MatchStatistic(src, "a.zzz", normal, "uuid:none" + S + "share" + S, out flags, out categoryUsers, out fileFolderUsers);
                Assert.Equal(TorvaRa.CategoryFlags.e_Other, flags);
                Assert.Empty(fileFolderUsers);
            }
        }
    }
}
