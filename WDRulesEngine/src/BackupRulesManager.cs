using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using MIVIRIO;

/// <summary>
/// The backup rules: the SQLite settings database that ConvertSCE writes (Directories, Users,
/// Rules, FileExtensions), named by app setting RulesDatabase (a relative name is resolved
/// against this assembly's folder, as the category files are). It is read on each call, so a
/// changed rule applies at once.
/// </summary>
public class BackupRulesManager
{
  protected class Rule
  {
    public string Source;
    public string Destination;
    public string User;
    public bool Include;
    public bool IncludeSubPaths;
    public uint IncludeAttributes;
    public uint ExcludeAttributes;
    public List<RuleExtension> Extensions = new List<RuleExtension>();
  }

  protected class RuleExtension
  {
    public string Extension;
    public bool Include;
    public uint IncludeAttributes;
    public uint ExcludeAttributes;
  }

  public BackupRulesManager()
  {
  }

  protected static string DatabasePath()
  {
    string name = ConfigurationSettings.AppSettings["RulesDatabase"];
    if (String.IsNullOrEmpty(name) || System.IO.Path.IsPathRooted(name)) return name;
    return System.IO.Path.Combine(new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName, name);
  }

  /// <summary>
  /// The enabled rules with the full paths of their source and destination directories. No
  /// database means no rules.
  /// </summary>
  protected List<Rule> LoadRules()
  {
    List<Rule> rules = new List<Rule>();
    string file = DatabasePath();
    if (String.IsNullOrEmpty(file) || !System.IO.File.Exists(file)) return rules;

    using (SQLiteConnection connection = new SQLiteConnection(String.Format("Data Source = {0}; Read Only = True; FailIfMissing = True;", file)))
    {
      connection.Open();
      Dictionary<long, Rule> byID = new Dictionary<long, Rule>();
      SQLiteCommand command = connection.CreateCommand();
      command.CommandText = "SELECT [Rules].[Rule_ID], [Rules].[Directory_ID], [Rules].[Destination_ID], [Users].[Name], [Rules].[Include], [Rules].[IncludeSubPaths], [Rules].[IncludeAttributes], [Rules].[ExcludeAttributes] FROM [Rules] LEFT JOIN [Users] ON [Rules].[User_ID] = [Users].[User_ID] WHERE [Rules].[Enabled] <> 0";
      List<long[]> directories = new List<long[]>();
      using (SQLiteDataReader reader = command.ExecuteReader())
      {
        while (reader.Read())
        {
          Rule rule = new Rule();
          rule.User = reader.IsDBNull(3) ? String.Empty : reader.GetString(3);
          rule.Include = reader.GetBoolean(4);
          rule.IncludeSubPaths = reader.GetBoolean(5);
          rule.IncludeAttributes = (uint)reader.GetInt32(6);
          rule.ExcludeAttributes = (uint)reader.GetInt32(7);
          byID[reader.GetInt64(0)] = rule;
          rules.Add(rule);
          directories.Add(new long[] { reader.GetInt64(1), reader.GetInt64(2) });
        }
      }
      for (int i = 0; i < rules.Count; i++)
      {
        rules[i].Source = GetPath(connection, directories[i][0]);
        rules[i].Destination = GetPath(connection, directories[i][1]);
      }

      command.CommandText = "SELECT [Rule_ID], [Extension], [Include], [IncludeAttributes], [ExcludeAttributes] FROM [FileExtensions]";
      using (SQLiteDataReader reader = command.ExecuteReader())
      {
        while (reader.Read())
        {
          Rule rule;
          if (!byID.TryGetValue(reader.GetInt64(0), out rule)) continue;
          RuleExtension extension = new RuleExtension();
          extension.Extension = reader.GetString(1);
          extension.Include = reader.GetBoolean(2);
          extension.IncludeAttributes = (uint)reader.GetInt32(3);
          extension.ExcludeAttributes = (uint)reader.GetInt32(4);
          rule.Extensions.Add(extension);
        }
      }
    }
    return rules;
  }

  protected static string GetPath(SQLiteConnection connection, long id)
  {
    string path = String.Empty;
    SQLiteCommand command = connection.CreateCommand();
    command.CommandText = "SELECT [Parent_Directory_ID], [DirectoryName] FROM [Directories] WHERE [Directory_ID] = @ID";
    SQLiteParameter param = command.Parameters.Add("@ID", System.Data.DbType.Int64);
    while (-1 != id)
    {
      param.Value = id;
      using (SQLiteDataReader reader = command.ExecuteReader())
      {
        if (!reader.Read()) break;
        id = reader.GetInt64(0);
        path = reader.GetString(1) + path;
      }
    }
    return path;
  }

  protected static string WithSeparator(string path)
  {
    return path.EndsWith(MIVIRIO.Path.DirectorySeparatorChar.ToString()) ? path : path + MIVIRIO.Path.DirectorySeparatorChar;
  }

  /// <summary>
  /// A rule path on a local volume ("//?/Volume{...}/" and then the whole local path, as
  /// ConvertSCE and VolumeInfo.PathAsVolume write it) as the local path; other paths as they are.
  /// </summary>
  protected static string LocalPath(string path)
  {
    string root = MIVIRIO.Path.GetPathRoot(path);
    if (!root.EndsWith("}" + MIVIRIO.Path.DirectorySeparatorChar)) return path;
    string rest = path.Substring(root.Length);
    return System.IO.Path.IsPathRooted(rest) ? rest : MIVIRIO.Path.DirectorySeparatorChar + rest;
  }

  protected static bool AttributesMatch(uint attributes, uint include, uint exclude)
  {
    return (0 == (attributes & exclude)) && (0 == include || 0 != (attributes & include));
  }

  protected static bool ExtensionsMatch(Rule rule, string file, uint attributes)
  {
    string extension = "*" + System.IO.Path.GetExtension(file);
    bool hasIncludes = false;
    bool included = false;
    foreach (RuleExtension entry in rule.Extensions)
    {
      bool same = String.Equals(entry.Extension, extension, StringComparison.InvariantCultureIgnoreCase) && AttributesMatch(attributes, entry.IncludeAttributes, entry.ExcludeAttributes);
      if (!entry.Include)
      {
        if (same) return false;
        continue;
      }
      hasIncludes = true;
      included = included || same;
    }
    return !hasIncludes || included;
  }

  /// <summary>
  /// The rules that take a folder (file null) or a file: pairs of the rule and the folder the
  /// item goes to under the rule's destination. An enabled exclude rule that covers the item
  /// removes its destination; a blacklisted item matches nothing.
  /// </summary>
  protected List<KeyValuePair<Rule, string>> Match(string path, string file, uint attributes)
  {
    List<KeyValuePair<Rule, string>> matches = new List<KeyValuePair<Rule, string>>();
    string fullPath = (null == file) ? path : MIVIRIO.Path.Combine(path, file);
    if (FileFolderBlacklist.Singleton.IsBlacklisted(fullPath, (int)attributes)) return matches;

    string folder = WithSeparator(VolumeInfo.PathAsVolume(path));
    List<string> excluded = new List<string>();
    foreach (Rule rule in LoadRules())
    {
      string source = WithSeparator(rule.Source);
      bool covers = String.Equals(folder, source, StringComparison.InvariantCultureIgnoreCase)
        || (rule.IncludeSubPaths && folder.StartsWith(source, StringComparison.InvariantCultureIgnoreCase));
      if (!covers || !AttributesMatch(attributes, rule.IncludeAttributes, rule.ExcludeAttributes)) continue;
      if (null != file && !ExtensionsMatch(rule, file, attributes)) continue;
      if (!rule.Include)
      {
        excluded.Add(rule.Destination);
        continue;
      }
      matches.Add(new KeyValuePair<Rule, string>(rule, WithSeparator(LocalPath(rule.Destination)) + folder.Substring(source.Length)));
    }
    matches.RemoveAll(m => excluded.Exists(d => String.Equals(d, m.Key.Destination, StringComparison.InvariantCultureIgnoreCase)));
    return matches;
  }

  protected static List<string> Destinations(List<KeyValuePair<Rule, string>> matches)
  {
    List<string> destinations = new List<string>();
    foreach (KeyValuePair<Rule, string> match in matches)
    {
      if (!destinations.Exists(d => String.Equals(d, match.Value, StringComparison.InvariantCultureIgnoreCase)))
        destinations.Add(match.Value);
    }
    return destinations;
  }

  /// <summary>
  /// The destination folders of a folder: one per matching rule, the folder's path below the
  /// rule's source put under the rule's destination.
  /// </summary>
  public List<string> MatchFolder(string path, uint attributes)
  {
    return Destinations(Match(path, null, attributes));
  }

  /// <summary>
  /// The destination folders of the file named file in folder path.
  /// </summary>
  public List<string> MatchFile(string path, string file, uint attributes)
  {
    return Destinations(Match(path, file, attributes));
  }

  /// <summary>
  /// The categories of a file, and the users of the rules that back it up to destRoot (the
  /// root of a destination); a rule with no user counts for the user "".
  /// </summary>
  public void MatchStatistic(string path, string name, uint attributes, string destRoot, out TorvaRa.CategoryFlags categoryFlags, out string[] categoryUsers, out string[] fileFolderUsers)
  {
    string extension = "*" + System.IO.Path.GetExtension(name);
    categoryFlags = 0;
    if (CategoryDocuments.Singleton.IsExtensionIncluded(extension)) categoryFlags |= TorvaRa.CategoryFlags.e_Document;
    if (CategoryMail.Singleton.IsExtensionIncluded(extension)) categoryFlags |= TorvaRa.CategoryFlags.e_Mail;
    if (CategoryMovies.Singleton.IsExtensionIncluded(extension)) categoryFlags |= TorvaRa.CategoryFlags.e_Movie;
    if (CategoryMusic.Singleton.IsExtensionIncluded(extension)) categoryFlags |= TorvaRa.CategoryFlags.e_Music;
    if (CategoryPictures.Singleton.IsExtensionIncluded(extension)) categoryFlags |= TorvaRa.CategoryFlags.e_Picture;
    if (CategoryOther.Singleton.IsExtensionIncluded(extension)) categoryFlags |= TorvaRa.CategoryFlags.e_Other;

    List<string> users = new List<string>();
    foreach (KeyValuePair<Rule, string> match in Match(path, name, attributes))
    {
      if (String.Equals(MIVIRIO.Path.GetPathRoot(match.Value), destRoot, StringComparison.InvariantCultureIgnoreCase) && !users.Contains(match.Key.User))
        users.Add(match.Key.User);
    }
    categoryUsers = users.ToArray();
    fileFolderUsers = users.ToArray();
  }

  /// <summary>
  /// The local source folders of the enabled include rules, for watching.
  /// </summary>
  public List<string> GetSourceFolders()
  {
    List<string> folders = new List<string>();
    foreach (Rule rule in LoadRules())
    {
      string folder = LocalPath(rule.Source);
      if (rule.Include && System.IO.Directory.Exists(folder) && !folders.Contains(folder))
        folders.Add(folder);
    }
    return folders;
  }
}
