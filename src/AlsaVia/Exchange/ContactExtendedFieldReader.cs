/*
 * Fills a ContactItemData by passing every element or attribute node under the current element to
 * a shared ItemDescriptorReader, with no element names of its own. GetInstance reuses the registry
 * instance for a tag and creates and registers one only when none is found.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;

    internal class ContactExtendedFieldReader : ElementReader<ContactItemData>
    {
        /// <summary>
        /// Fetched once with a null tag in the constructor and shared by all calls of this
        /// instance.
        /// </summary>
        private ItemDescriptorReader descriptorReader;

        public ContactExtendedFieldReader (string tag) : base (tag)
        {
            descriptorReader = ItemDescriptorReader.GetOrCreate (null);
        }

        public static ContactExtendedFieldReader GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<ContactExtendedFieldReader> (tag);

            if (obj == null)
            {
                obj = new ContactExtendedFieldReader (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

        public override void ReadContent (XmlReader reader, ContactItemData item)
        {
            if (ReadUntilElement (reader))
                AdvanceReader (reader);

            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                    descriptorReader.ReadItemDescriptor (reader, item);

                if (HasElementName)
                    AdvanceReader (reader);
            }
            while (CanReadElement (reader));
        }
    }
}
