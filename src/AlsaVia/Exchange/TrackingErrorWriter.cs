/*
 * Writes one tracking error from an AliasList as a sequence of TrackingPropertyType elements, one
 * for each alias entry whose type is exactly AliasEntry2. The property writer is cached per
 * namespace and element name.
 */
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
    internal class TrackingErrorWriter : ElementWriter<AliasList>
    {
        /// <summary>
        /// Fetched inside the loop and holds the last property writer used.
        /// </summary>
        private TrackingPropertyWriter propertyWriter;

        public TrackingErrorWriter(string elementName, string xmlNamespace)
            : base(elementName, xmlNamespace)
        {
        }

        public static TrackingErrorWriter Create(string elementName, string xmlNamespace)
        {
            // The key is the namespace, a slash and the element name. Calls with the same pair
            // return one registered instance.
            TrackingErrorWriter instance = NamespacedObjectRegistry.FindObject<TrackingErrorWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
                instance = new TrackingErrorWriter(elementName, xmlNamespace);
                NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Each error is written as a list of TrackingPropertyType elements, one for each alias
        /// entry.
        /// </summary>
        public override void WriteXml(XmlWriter writer, AliasList error)
        {
            if (this.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // A null Aliases list writes only the wrapper, when there is one.
            if (error.Aliases != null)
            {
                foreach (AliasEntry2 property in error.Aliases)
                {
                    // The exact type check skips any entry whose runtime type derives from
                    // AliasEntry2.
                    if (property.GetType() == typeof(AliasEntry2))
                    {
                        // Every matching entry is written under the element name
                        // TrackingPropertyType, so each property has its own wrapper.
                        this.propertyWriter = TrackingPropertyWriter.Create("TrackingPropertyType", "http://schemas.microsoft.com/exchange/services/2006/types");
                        this.propertyWriter.WriteXml(writer, property);
                    }
                }
            }
            if (this.ElementName != null)
            {
                // Closes the error element only if it was opened.
                writer.WriteEndElement();
            }
        }
    }
}
