using System;

public partial class FileFolderBlacklist
{
  /// <summary>
  /// Expands the special folders a "contain" rule may name, as %Name% with a name of
  /// Environment.SpecialFolder (such as %ApplicationData%), then environment variables. A
  /// special folder that the platform does not have is left as written.
  /// </summary>
  protected string ConvertSpecialPath(string value)
  {
    if (null == value) return value;

    foreach (Environment.SpecialFolder folder in Enum.GetValues(typeof(Environment.SpecialFolder)))
    {
      string token = string.Format("%{0}%", folder);
      int index = value.IndexOf(token, StringComparison.InvariantCultureIgnoreCase);
      string folderPath = Environment.GetFolderPath(folder);
      if (index >= 0 && folderPath.Length > 0)
      {
        value = value.Substring(0, index) + folderPath + value.Substring(index + token.Length);
      }
    }

    return Environment.ExpandEnvironmentVariables(value);
  }
}
