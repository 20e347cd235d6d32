using System;
using System.IO;
using MIVIRIO;
using Xunit;

namespace Tests
{
    public class RulesEngineTests
    {
        [Fact]
        public void CategoriesClassifyByExtension()
        {
            Assert.True(CategoryDocuments.Singleton.IsExtensionIncluded("*.DOCX"));
            Assert.False(CategoryDocuments.Singleton.IsExtensionIncluded("*.mp3"));
            Assert.True(CategoryMail.Singleton.IsExtensionIncluded("*.pst"));
            Assert.True(CategoryMovies.Singleton.IsExtensionIncluded("*.mkv"));
            Assert.True(CategoryMusic.Singleton.IsExtensionIncluded("*.mp3"));
            Assert.True(CategoryPictures.Singleton.IsExtensionIncluded("*.jpg"));
            Assert.True(CategoryOther.Singleton.IsExtensionIncluded("*.xyz"));
            Assert.False(CategoryOther.Singleton.IsExtensionIncluded("*.JPG"));
            Assert.False(CategoryOther.Singleton.IsExtensionIncluded("*.pst"));
        }

        [Fact]
        public void BlacklistChecksEachRuleKind()
        {
            using (TempFolder t = new TempFolder())
            {
                string hidden = t.File(".hidden.txt");
                string plain = t.File("report.txt");
                System.IO.File.WriteAllText(hidden, "x");
                System.IO.File.WriteAllText(plain, "x");
                FileFolderBlacklist blacklist = FileFolderBlacklist.Singleton;

                Assert.True(blacklist.IsBlacklisted(hidden));
                Assert.False(blacklist.IsBlacklisted(plain));
                Assert.True(blacklist.IsBlacklisted(plain, (int)System.IO.FileAttributes.System));
                Assert.True(blacklist.IsBlacklisted(t.File("work.TMP")));
                Assert.True(blacklist.IsBlacklisted(t.File("$Recycle.Bin/a.txt")));
                string cache = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                Assert.True(blacklist.IsBlacklisted(System.IO.Path.Combine(cache, "page.txt")));
                Assert.True(blacklist.IsBlacklisted(t.File("Thumbs.db")));
                Assert.False(blacklist.IsBlacklisted(t.File("thumbs.db.txt")));
                Assert.False(blacklist.IsBlacklisted(null));
            }
        }

        private static string ReadLog()
        {
            string file = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Contoso Storage", "BrateTix", "BrateTix.log");
            using (FileStream s = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader r = new StreamReader(s))
            {
                return r.ReadToEnd();
            }
        }

        [Fact]
        public void EventLoggerWritesOnlyWhatItsSwitchAllows()
        {
            string id = Guid.NewGuid().ToString("N");
            EventLogger.Singleton.LogError("RulesEngineTests", "error " + id);
            EventLogger.Singleton.LogInformation(DebugTraceSwitches.appSwitchLogMiscellaneous, "RulesEngineTests", "on " + id);
            EventLogger.Singleton.LogInformation(DebugTraceSwitches.appSwitchLogRuleParameters, "RulesEngineTests", "off " + id);

            string log = ReadLog();
            Assert.Matches(@"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} ERROR RulesEngineTests: error " + id, log);
            Assert.Contains("INFO  RulesEngineTests: on " + id, log);
            Assert.DoesNotContain("off " + id, log);
        }
    }
}
