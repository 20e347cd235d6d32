using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using MIVIRIO;
using Path = System.IO.Path;

[XmlRoot("FileFolderBlacklist")]
public partial class FileFolderBlacklist : IXmlSerializable
{
  //
  // Protected variables
  //
  
  protected static FileFolderBlacklist _instance;

  protected List<string> _attributes;
  protected List<string> _extensions;
  protected List<string> _contains;
  protected List<string> _ends;

  //
  // Protected constructors
  //

  protected FileFolderBlacklist()
  {
    _attributes = new List<string>();
    _extensions = new List<string>();
    _contains = new List<string>();
    _ends = new List<string>();

    // Lists are filled before sorting; each insert already keeps order, so the sorts only reorder
    // by the default comparer.
    LoadXml();

    _attributes.Sort();
    _extensions.Sort();
    _contains.Sort();
    _ends.Sort();
  }

  //
  // Protected methods
  //

  protected void SaveXml()
  {
    XmlTextWriter writer = null;
    XmlWriter xw = null;
    StreamWriter sw = null;

    try
    {
      FileInfo fileInfo = 
          new FileInfo(Assembly.GetExecutingAssembly().Location);
      StringBuilder path = new StringBuilder(fileInfo.DirectoryName);
      if (!fileInfo.DirectoryName.EndsWith(Path.DirectorySeparatorChar.ToString())) 
        path.Append(Path.DirectorySeparatorChar);
      path.Append(ConfigurationSettings.AppSettings["Blacklist"]);

      EventLogger.Singleton.LogInformation(
          "FileFolderBlacklist::SaveXml", path.ToString());

      sw = new StreamWriter(path.ToString(), false, Encoding.UTF8);
      writer = new XmlTextWriter(sw);
      writer.Formatting = Formatting.Indented;

      xw = XmlWriter.Create(writer);
      WriteXml(xw);

      xw.Flush();
      writer.Flush();
      sw.Flush();

      sw.Close();
    }
    catch (Exception ex)
    {
      EventLogger.Singleton.LogError(
          "FileFolderBlacklist::SaveXml", ex.ToString());
    }
  }

  protected void LoadXml()
  {
    StreamReader sr = null;
    XmlTextReader reader = null;

    try
    {
      FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
      StringBuilder path = new StringBuilder(fileInfo.DirectoryName);
      if (!fileInfo.DirectoryName.EndsWith(Path.DirectorySeparatorChar.ToString())) 
        path.Append(Path.DirectorySeparatorChar);
      path.Append(ConfigurationSettings.AppSettings["Blacklist"]);

      EventLogger.Singleton.LogInformation(
          "FileFolderBlacklist::LoadXml", path.ToString());

      sr = new StreamReader(path.ToString(), Encoding.UTF8);
      reader = new XmlTextReader(sr);
      reader.XmlResolver = null;

      ReadXml(reader);

      sr.Close();
    }
    catch (Exception ex)
    {
      EventLogger.Singleton.LogError(
          "FileFolderBlacklist::LoadXml", ex.ToString());
    }
  }

  protected void GetValues(XmlReader reader)
  {
    List<string> list = null;
    bool convert = false;

    if (reader.Name.Equals("attribute"))
    {
      AddToAttributes(reader);
    }
    else if (reader.Name.Equals("extension"))
    {
      list = _extensions;
    }
    else if (reader.Name.Equals("contain"))
    {
      list = _contains;
      convert = true;
    }
    else if (reader.Name.Equals("end"))
    {
      list = _ends;
    }

    if (list != null) AddToList(reader, list, convert);
  }

  protected void AddToAttributes(XmlReader reader)
  {
    // Attribute names match case-insensitively; a missing value attribute throws and ends the
    // load, which is logged.
    string name = reader.GetAttribute("value").ToLower();

    // -1 marks an unknown name, which is then ignored.
    int attribute = -1;

    if (name.Equals("hidden"))
      attribute = (int)System.IO.FileAttributes.Hidden;
    else if (name.Equals("system"))
      attribute = (int)System.IO.FileAttributes.System;
    else if (name.Equals("temporary"))
      attribute = (int)System.IO.FileAttributes.Temporary;
    else if (name.Equals("reparsepoint"))
      attribute = (int)System.IO.FileAttributes.ReparsePoint;

    if (attribute != -1)
    {
      // Attributes are stored as the decimal text of the flag value, such as Hidden (2) as "2".
      string value = Convert.ToString(attribute);
      int returned = _attributes.BinarySearch(value, StringComparer.InvariantCultureIgnoreCase);
      if (returned < 0) _attributes.Insert(~returned, value);
    }
  }

  protected void AddToList(XmlReader reader, List<string> list, bool convert)
  {
    string value = reader.GetAttribute("value");
    // Only "contain" entries go through ConvertSpecialPath.
    if (convert) value = ConvertSpecialPath(value);

    int returned = list.BinarySearch(value, StringComparer.InvariantCultureIgnoreCase);
    // The stored value is lowercased so the later ordinal Contains and EndsWith checks match
    // lowercased paths.
    if (returned < 0) list.Insert(~returned, value.ToLower());
  }

  protected void WriteList(XmlWriter writer, List<string> list, string name)
  {
    // Element names are pluralised by adding "s", such as "attribute" to "attributes".
    writer.WriteStartElement(name + "s");

    for (int ii = 0, count = list.Count; ii < count; ii++)
    {
      writer.WriteStartElement(name);
      writer.WriteAttributeString("value", list[ii]);
      writer.WriteEndElement();
    }

    writer.WriteEndElement();
  }

  /// <summary>
  /// Returns the extension as a "*.ext" pattern, so blacklist extensions must be written that way.
  /// </summary>
  protected string GetFileExtension(string path)
  {
    string extension = string.Empty;

    int index = path.LastIndexOf(".");
    if (index < 0)
    {
      // With no dot, index+1 equals the length, so the result is "*." for an extensionless path.
      index = path.Length - 1;
    }

    if (index >= 0)
      extension = string.Format("*.{0}", path.Substring(index+1));

    return extension;
  }
  
  protected string PathAsVolume(string path)
  {
    string volume = path;
    // Only paths with a colon are mapped through VolumeInfo; others come back as given.
    if ((null != path) && (path.Contains(":")))
   	{
      volume = VolumeInfo.PathAsVolume(path);
   	}
   	return volume;
  }

  protected bool IsBlacklistedAttribute(string path, int attrib)
  {
    // -1 or 0 means the caller has no attributes, so they are read from the path.
    if ((-1 == attrib) || (0 == attrib)) 
     	attrib = (int)FAttributes.GetAttributes(path);
    string value = Convert.ToString(attrib).ToLower();
    // Matches only when the whole attribute value equals one stored flag; Hidden|System (6)
    // matches neither "2" nor "4".
    return (_attributes.BinarySearch(value, StringComparer.InvariantCultureIgnoreCase) >= 0);
  }
  
  protected bool IsBlacklistedExtension(string path)
  {
    string extension = GetFileExtension(path.ToLower());
    return (_extensions.BinarySearch(extension, StringComparer.InvariantCultureIgnoreCase) >= 0);
  }
  
  protected bool IsBlacklistedContain(string path)
  {
    bool blacklisted = false;
    path = path.ToLower();
    for (int ii = 0, count = _contains.Count; ii < count; ii++)
    {
      var value = _contains[ii];
      // Substring match against the lowercased path; the first hit ends the scan.
      if (path.Contains(value))
      {
        blacklisted = true;
        break;
      }
    }

    return blacklisted;
  }
  
  protected bool IsBlacklistedEnd(string path)
  {
    bool blacklisted = false;
    path = path.ToLower();
    for (int ii = 0, count = _ends.Count; ii < count; ii++)
    {
      var value = _ends[ii];
      // Suffix match against the lowercased path; the first hit ends the scan.
      if (path.EndsWith(value))
      {
        blacklisted = true;
        break;
      }
    }

    return blacklisted;
  }

  //
  // Singleton property
  //

  public static FileFolderBlacklist Singleton
  {
    get 
    {
      // Lazy creation without locking; the first call loads the XML file.
      if (null == _instance) _instance = new FileFolderBlacklist();
      return _instance;
    }
  }

  //
  // Public blacklist methods
  //

  public bool IsBlacklisted(string path, int attrib)
  {
    // A null path is never blacklisted.
    if (null == path) return false;

    // Checks run cheapest-first in effect and stop at the first match; the attribute check may
    // read the file system.
    return (IsBlacklistedAttribute(path, attrib) ||
            IsBlacklistedExtension(path)        ||
            IsBlacklistedContain(path)          ||
            IsBlacklistedEnd(path)              );
  }
  
  public bool IsBlacklisted(string path)
  {
    // -1 makes the attribute check read the attributes from disk.
    return IsBlacklisted(path, -1);
  }
  
  //
  // IXmlSerializable interface implementation
  //

  public virtual XmlSchema GetSchema()
  {
    return null;
  }

  /// <summary>
  /// Same matching as GetValues, done inline; elements are taken by name regardless of where they
  /// sit.
  /// </summary>
  public virtual void ReadXml(XmlReader reader)
  {
    if (reader.Read())
    {
      do
      {
        List<string> list = null;
        bool convert = false;

        if (reader.NodeType == XmlNodeType.Element)
        {
          if (reader.Name.Equals("attribute"))
          {
            AddToAttributes(reader);
          }
          else if (reader.Name.Equals("extension"))
          {
            list = _extensions;
          }
          else if (reader.Name.Equals("contain"))
          {
            list = _contains;
            convert = true;
          }
          else if (reader.Name.Equals("end"))
          {
            list = _ends;
          }

          if (list != null) AddToList(reader, list, convert);
        }
      } while (reader.Read());
    }
  }

  public virtual void WriteXml(XmlWriter writer)
  {
    writer.WriteStartDocument(true);
    writer.WriteStartElement("blacklist");
    WriteList(writer, _attributes, "attribute");
    WriteList(writer, _extensions, "extension");
    WriteList(writer, _contains, "contain");
    WriteList(writer, _ends, "end");
    writer.WriteEndElement();
  }
}
