/*
 * Callback pair XmlContentReader invokes per element: start names arrive lowercased with
 * attributes, end names unchanged with collected text.
 */
namespace WD_SmartWare_Upgrader.XmlTools
{
    public interface IXmlContentHandler
    {
        void HandleElementStart(XmlContentReader xmlReader, 
            string elementName, XmlAttributes xmlAttributes);

        void HandleElementEnd(XmlContentReader reader, 
            string elementName, string elementText);
    }
}
