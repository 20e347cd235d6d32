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

/// <summary>
/// Holds one category's extension list, kept sorted with the case-insensitive comparer so lookups
/// can binary-search it.
/// </summary>
[XmlRoot("Category")]
internal class Category : ICategory, IXmlSerializable
{
  //
  // Protected variables
  //

  protected List<string> _extensions;

  protected Category()
  {
    _extensions = new List<string>();
  }

  //
  // Protected methods
  //

  protected void SaveXML(string appKey)
  {
    XmlTextWriter writer = null;
    XmlWriter xw = null;
    StreamWriter sw = null;

    try
    {
      FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
      StringBuilder path = new StringBuilder(fileInfo.DirectoryName);
      // Adds a separator only when the directory name lacks one, so the configured file name is
      // joined cleanly.
      if (!fileInfo.DirectoryName.EndsWith(Path.DirectorySeparatorChar.ToString())) path.Append(Path.DirectorySeparatorChar);
      path.Append(ConfigurationSettings.AppSettings[appKey]);

      EventLogger.Singleton.LogInformation("Category::SaveXML", path.ToString());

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
      EventLogger.Singleton.LogError("Category::SaveXML", ex.ToString());
    }
  }

  /// <summary>
  /// Reads the XML file named by the app setting, resolved against the assembly's folder; any
  /// failure is logged and the list keeps what it already had.
  /// </summary>
  protected void LoadXML(string appKey)
  {
    StreamReader sr = null;
    XmlTextReader reader = null;

    try
    {
      FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
      StringBuilder path = new StringBuilder(fileInfo.DirectoryName);
      if (!fileInfo.DirectoryName.EndsWith(Path.DirectorySeparatorChar.ToString())) path.Append(Path.DirectorySeparatorChar);
      path.Append(ConfigurationSettings.AppSettings[appKey]);

      EventLogger.Singleton.LogInformation("Category::LoadXML", path.ToString());

      sr = new StreamReader(path.ToString(), Encoding.UTF8);
      reader = new XmlTextReader(sr);
      // Leaving the resolver null stops external entities and DTD references from being fetched
      // while reading.
      reader.XmlResolver = null;

      ReadXml(reader);

      sr.Close();
    }
    catch (Exception ex)
    {
      EventLogger.Singleton.LogError("Category::LoadXML", ex.ToString());
    }
  }

  //
  // ICategory interface implementation
  //

  public virtual bool IsExtensionIncluded(string extension)
  {
    // Binary search needs the list sorted with this same comparer; a non-negative index means a
    // match, case ignored.
    return (_extensions.BinarySearch(extension, StringComparer.InvariantCultureIgnoreCase) >= 0);
  }

  //
  // IXmlSerializable interface implementation
  //

  public virtual XmlSchema GetSchema()
  {
    return null;
  }

  /// <summary>
  /// Walks the whole document and takes every "extension" element wherever it sits, so nesting is
  /// not checked.
  /// </summary>
  public virtual void ReadXml(System.Xml.XmlReader reader)
  {
    if (reader.Read())
    {
      do
      {
        if (reader.NodeType == XmlNodeType.Element)
        {
          if (reader.Name.Equals("extension"))
          {
            string extension = reader.GetAttribute("value");
            int returned = _extensions.BinarySearch(extension, StringComparer.InvariantCultureIgnoreCase);
            // ~returned is the insertion point, which keeps the list sorted and drops
            // case-insensitive duplicates.
            if (returned < 0) _extensions.Insert(~returned, extension);
          }
        }
      } while (reader.Read());
    }
  }

  public virtual void WriteXml(XmlWriter writer)
  {
    // Writes category/extensions/extension, while reading only looks at extension elements by
    // name.
    writer.WriteStartDocument(true);
    writer.WriteStartElement("category");
    writer.WriteStartElement("extensions");

    for (int ii = 0, count = _extensions.Count; ii < count; ii++)
    {
      writer.WriteStartElement("extension");
      writer.WriteAttributeString("value", _extensions[ii]);
      writer.WriteEndElement();
    }

    writer.WriteEndElement();
    writer.WriteEndElement();
  }
}
