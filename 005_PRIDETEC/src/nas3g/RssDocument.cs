using System.Collections.Generic;
using System.Xml.Serialization;

namespace nas3g
{
    /// <summary>
    /// The alerts feed of a network drive (RSS 2.0).
    /// </summary>
    [XmlRoot("rss")]
    public class RssDocument
    {
        [XmlElement("channel")]
        public RssChannel Channel { get; set; }
    }

    public class RssChannel
    {
        [XmlElement("title")]
        public string Title { get; set; }

        [XmlElement("item")]
        public List<RssItem> Items { get; set; }
    }

    public class RssItem
    {
        [XmlElement("title")]
        public string Title { get; set; }

        [XmlElement("description")]
        public string Description { get; set; }

        [XmlElement("pubDate")]
        public string PubDate { get; set; }
    }
}
