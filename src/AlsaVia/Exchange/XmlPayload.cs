/*
 * Wraps one System.Xml.XmlElement, null until assigned.
 */
namespace AlsaVia.Exchange
{
    internal class XmlPayload
    {
        public System.Xml.XmlElement Element;
    }
}
