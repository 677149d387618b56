/*
 * Typed lookup and registration of ElementSerializerBase instances, keyed by the namespace and
 * element name joined with a slash; for example, namespace "a" and name "b" give the key "a/b".
 */
namespace AlsaVia.Exchange
{
    internal class NamespacedObjectRegistry : ObjectRegistry<ElementSerializerBase>
    {
        public NamespacedObjectRegistry()
        {
        }

        public static T FindObject<T>(string key) where T : ElementSerializerBase
        {
            return ObjectRegistry<ElementSerializerBase>.Lookup<T>(key);
        }

        public static void RegisterObject(ElementSerializerBase serializer)
        {
            ObjectRegistry<ElementSerializerBase>.Register(serializer, serializer.XmlNamespace + "/" + serializer.ElementName);
        }
    }
}
