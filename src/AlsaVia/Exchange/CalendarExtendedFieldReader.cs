/*
 * Fills a RemoveItemData from the current XML element by passing every element or attribute node
 * it reaches to a shared ItemDescriptorReader, so it matches no element names itself. GetInstance
 * returns the instance the ElementObjectRegistry holds for a tag, and builds and registers one
 * only when the lookup gives null.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;

    internal class CalendarExtendedFieldReader : ElementReader<RemoveItemData>
    {
        /// <summary>
        /// Fetched once with a null tag in the constructor, so every ReadContent call on this
        /// instance uses the same helper.
        /// </summary>
        private ItemDescriptorReader descriptorReader;

        public CalendarExtendedFieldReader (string tag) : base (tag)
        {
            descriptorReader = ItemDescriptorReader.GetOrCreate (null);
        }

        public static CalendarExtendedFieldReader GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<CalendarExtendedFieldReader> (tag);

            if (obj == null)
            {
                obj = new CalendarExtendedFieldReader (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

        public override void ReadContent (XmlReader reader, RemoveItemData item)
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
