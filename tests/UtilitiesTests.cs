using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using WDUtilities;
using WDUtilities.Converters;
using Xunit;

namespace Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void ConvertersWriteAndReadBack()
        {
            MemoryStream stream = new MemoryStream();
            ConverterWriter.Write(stream, -5);
            ConverterWriter.Write(stream, 1234567890123L);
            ConverterWriter.Write(stream, (ushort)65000);
            ConverterWriter.Write(stream, true);
            ConverterWriter.Write(stream, new[] { 'a', 'b' });
            ConverterWriter.Write(stream, "name", 8);
            stream.Position = 0;

            int i = 0;
            long l = 0;
            ushort u = 0;
            bool b = false;
            char[] chars = new char[2];
            string s = null;
            Assert.Equal(4, ConverterReader.Read(stream, ref i));
            Assert.Equal(8, ConverterReader.Read(stream, ref l));
            Assert.Equal(2, ConverterReader.Read(stream, ref u));
            ConverterReader.Read(stream, ref b);
            ConverterReader.Read(stream, ref chars);
            Assert.Equal(16, ConverterReader.Read(stream, ref s, 8));
            Assert.Equal(-5, i);
            Assert.Equal(1234567890123L, l);
            Assert.Equal(65000, u);
            Assert.True(b);
            Assert.Equal("ab", new string(chars));
            Assert.Equal("name", s);
            Assert.Equal(stream.Length, stream.Position);
        }

        [Fact]
        public void ComponentAndProductVersions()
        {
            using (TempFolder t = new TempFolder())
            {
                string here = AppDomain.CurrentDomain.BaseDirectory;
                File.Copy(Path.Combine(here, "System.Data.SQLite.dll"), t.File("System.Data.SQLite.dll"));
                File.Copy(Path.Combine(here, "WDUtilities.dll"), t.File("DALMEVIA Backup.dll"));
                File.Copy(Path.Combine(here, "WDUtilities.dll"), t.File("other.dll"));
                File.WriteAllText(t.File("DALMEVIA readme.txt"), "x");
                Assert.Equal(new[] { "DALMEVIA Backup.dll", "System.Data.SQLite.dll" },
                    ComponentInfo.GetComponentInfo(t.Path).Select(v => Path.GetFileName(v.FileName)).OrderBy(n => n, StringComparer.Ordinal).ToArray());
            }

            // What the msi stand-in records as installed (its state file beside the library).
            string upgradeCode = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
            using (SQLiteConnection c = new SQLiteConnection("Data Source = " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "installed-products.db") + ";"))
            {
                c.Open();
                SQLiteCommand cmd = c.CreateCommand();
                cmd.CommandText = "CREATE TABLE IF NOT EXISTS Installed (ProductCode TEXT PRIMARY KEY, UpgradeCode TEXT, ProductVersion TEXT); INSERT INTO Installed VALUES (@p, @u, @v)";
                cmd.Parameters.AddWithValue("@p", "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}");
                cmd.Parameters.AddWithValue("@u", upgradeCode);
                cmd.Parameters.AddWithValue("@v", "3.2.1.5");
                cmd.ExecuteNonQuery();
            }
            Assert.Equal(new Version(3, 2, 1, 5), ComponentInfo.GetInstalledVersion(upgradeCode));
            Assert.Equal("3.2.1", ComponentInfo.GetProductVersion(upgradeCode));
            Assert.Null(ComponentInfo.GetInstalledVersion("{00000000-0000-0000-0000-000000000000}"));
        }
    }
}
