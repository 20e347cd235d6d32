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
            List<string> sql = new List<string>();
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
                        sql.Add(String.Format("INSERT INTO Directories VALUES ({0},{1},'{2}')", id, parent, segment.Replace("'", "''")));
                    }
                    parent = id;
                }
                return parent;
            };
            for (int i = 0; i < rules.Length; i++)
            {
                OldRule r = rules[i];
                sql.Add(String.Format("INSERT INTO Rules VALUES ({0},{1},{2},{3},{4},1,{5},{6})", i + 1, directory(r.Source), directory(r.Destination),
                    r.Include ? 1 : 0, r.IncludeSubPaths ? 1 : 0, r.IncludeAttributes, r.ExcludeAttributes));
                foreach (string e in r.Extensions)
                    sql.Add(String.Format("INSERT INTO FileExtensions VALUES ({0},'{1}',1,0,0)", i + 1, e));
                foreach (string e in r.ExcludedExtensions)
                    sql.Add(String.Format("INSERT INTO FileExtensions VALUES ({0},'{1}',0,0,0)", i + 1, e));
            }
            string old = t.File("rules.eds");
            string db = t.File("rules.db");
            ConvertSCETests.MakeOldDatabase(old, sql);
            Assert.Equal(0, Programs.Run(Path.Combine(Programs.OutputOf("002_ConvertSCE"), "ConvertSCE.exe"), "\"" + old + "\" \"" + db + "\""));
            Assert.True(File.Exists(db), File.ReadAllText(old + "conversion.log"));
            File.Copy(db, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rules.db"), true);
        }
    }
}
