using System.Xml.Serialization;

namespace nas3g
{
    /// <summary>
    /// The alerts feed of a network drive (RSS): WdDrive checks that the feed reads as one and
    /// keeps its text.
    /// </summary>
    [XmlRoot("rss")]
    public class RssDocument
    {
    }
}
