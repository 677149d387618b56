/*
 * Typed lookup and registration of XmlElementObject instances in the shared ObjectRegistry, keyed
 * by each element's ElementName within a bucket for its runtime type.
 */
namespace AlsaVia.Exchange
{
    internal class ElementObjectRegistry : ObjectRegistry<XmlElementObject>
    {
        public ElementObjectRegistry()
        {
        }

        public static T FindElement<T>(string key) where T : XmlElementObject
        {
            return ObjectRegistry<XmlElementObject>.Lookup<T>(key);
        }

        public static void RegisterElement(XmlElementObject element)
        {
            ObjectRegistry<XmlElementObject>.Register(element, element.ElementName);
        }
    }
}
