using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>Tests that write the one rules database named by app setting RulesDatabase run one at a time.</summary>
    [CollectionDefinition("Rules")]
    public class RulesCollection
    {
    }

    /// <summary>A backup rule as the old (SQL CE) database held it.</summary>
    public class OldRule
    {
        public string Source;
        public string Destination;
        public bool Include = true;
        public bool IncludeSubPaths = true;
        public int IncludeAttributes;
        public int ExcludeAttributes;
        public string[] Extensions = new string[0];
        public string[] ExcludedExtensions = new string[0];
    }

    public static class RulesDatabase
    {
        private static readonly char S = Path.DirectorySeparatorChar;

        /// <summary>The path split into the directory rows of the old database: the root, then each folder with its separator.</summary>
        private static IEnumerable<string> Segments(string path)
        {
            if (path[0] == S)
            {
                yield return S.ToString();
            }
            foreach (string part in path.Split(new[] { S }, StringSplitOptions.RemoveEmptyEntries))
            {
                yield return part + S;
            }
        }

        /// <summary>Writes the rules into an old database, runs ConvertSCE on it and puts the result where RulesDatabase points.</summary>
        public static void Write(TempFolder t, params OldRule[] rules)
        {
            List<object[]> rows = new List<object[]>();
            Dictionary<string, int> ids = new Dictionary<string, int>();
            Func<string, int> directory = p =>
            {
                int parent = -1;
                string key = String.Empty;
                foreach (string segment in Segments(p))
                {
                    key += segment;
                    int id;
                    if (!ids.TryGetValue(key, out id))
                    {
                        id = ids.Count + 1;
                        ids[key] = id;
                        rows.Add(ConvertSCETests.Row("Directories", id, parent, segment));
                    }
                    parent = id;
                }
                return parent;
            };
            for (int i = 0; i < rules.Length; i++)
            {
                OldRule r = rules[i];
                rows.Add(ConvertSCETests.Row("Rules", i + 1, directory(r.Source), directory(r.Destination),
                    r.Include ? 1 : 0, r.IncludeSubPaths ? 1 : 0, 1, r.IncludeAttributes, r.ExcludeAttributes));
                foreach (string e in r.Extensions)
                    rows.Add(ConvertSCETests.Row("FileExtensions", i + 1, e, 1, 0, 0));
                foreach (string e in r.ExcludedExtensions)
                    rows.Add(ConvertSCETests.Row("FileExtensions", i + 1, e, 0, 0, 0));
            }
            string old = t.File("rules.eds");
            string db = t.File("rules.db");
            ConvertSCETests.MakeOldDatabase(old, rows);
            Assert.Equal(0, Programs.Run(Programs.ConvertSCE, "\"" + old + "\" \"" + db + "\""));
            Assert.True(File.Exists(db), File.ReadAllText(old + "conversion.log"));
            File.Copy(db, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rules.db"), true);
        }
    }
}
