/*
 * Holds one attribute's key and value as a read-only pair; both are set once in the constructor
 * and exposed only through getters.
 */
using System;
using System.Xml;

namespace WD_SmartWare_Upgrader.XmlTools
{
    public class XmlAttribute
    {
        private String _attributeKey;
        private String _attributeValue;

        public String Key { get { return _attributeKey; } }
        public String Value { get { return _attributeValue; } }

        public XmlAttribute(String key, String value)
        {
            _attributeKey = key;
            _attributeValue = value;
        }
    }
}
