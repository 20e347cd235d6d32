using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace TalbeDex
{
    /// <summary>
    /// A UPnP device: its type, UDN and name from the "device" element of its description, and
    /// its address from the description's location. Devices are ordered and equal by USN, the device's own part of
    /// the unique service name (the UDN, "uuid:..."), case ignored.
    /// </summary>
    public class Device : IComparable<Device>, IEquatable<Device>
    {
        private class USNComparer : IComparer<Device>
        {
            public int Compare(Device x, Device y)
            {
                return String.Compare(null == x ? null : x.USN, null == y ? null : y.USN, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static readonly IComparer<Device> ComparerUSN = new USNComparer();

        /// <summary>
        /// A device known only by the USN of an announcement ("uuid:...::urn:..." or "uuid:...").
        /// </summary>
        public Device(string usn)
        {
            int end = usn.IndexOf("::", StringComparison.Ordinal);
            USN = UDN = (end < 0) ? usn : usn.Substring(0, end);
        }

        public Device(XmlElement deviceNode, XPathNavigator nav, string locationUrl)
        {
            Type = Child(deviceNode, "deviceType");
            UDN = Child(deviceNode, "UDN");
            FriendlyName = Child(deviceNode, "friendlyName");
            IP = new Uri(locationUrl).Host;
            USN = UDN;
        }

        public Device(UPNPLib.UPnPDevice device)
        {
            Type = device.Type;
            UDN = device.UniqueDeviceName;
            FriendlyName = device.FriendlyName;
            USN = UDN;
        }

        private static string Child(XmlElement node, string name)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.LocalName == name)
                    return child.InnerText.Trim();
            }
            return String.Empty;
        }

        public string USN { get; private set; }
        public string UDN { get; set; }
        public string Type { get; set; }
        public string IP { get; set; }
        public string FriendlyName { get; set; }

        public int CompareTo(Device other)
        {
            return ComparerUSN.Compare(this, other);
        }

        public bool Equals(Device other)
        {
            return null != other && 0 == CompareTo(other);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Device);
        }

        public override int GetHashCode()
        {
            return null == USN ? 0 : USN.ToUpperInvariant().GetHashCode();
        }
    }
}
