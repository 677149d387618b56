/*
 * Walks the elements of an item identifier, using a reader obtained from ElementObjectRegistry
 * under a given name. ReadBaseFields positions with ReadUntilElement, then steps with
 * AdvanceReader while CanReadElement allows.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class ItemIdentifierBaseReader : XmlElementObject
    {
        public ItemIdentifierBaseReader(string parserName) : base(parserName)
        {
        }

        /// <summary>
        /// Returns the registered reader for parserName, creating and registering one only when
        /// none exists yet.
        /// </summary>
        public static ItemIdentifierBaseReader GetInstance(string parserName)
        {
            ItemIdentifierBaseReader parser = ElementObjectRegistry.FindElement<ItemIdentifierBaseReader>(parserName);
            if (parser == null)
            {
                parser = new ItemIdentifierBaseReader(parserName);
                ElementObjectRegistry.RegisterElement(parser);
            }
            return parser;
        }

        /// <summary>
        /// Takes the caller's XmlReader and moves it forward. The caller's position afterwards
        /// depends on where CanReadElement stops the loop.
        /// </summary>
        public void ReadBaseFields(XmlReader xmlReader, ItemIdentity identity)
        {
            if (this.ReadUntilElement(xmlReader))
            {
                this.AdvanceReader(xmlReader);
            }
            do
            {
                if (this.HasElementName)
                {
                    this.AdvanceReader(xmlReader);
                }
            }
            while (this.CanReadElement(xmlReader));
        }
    }
}
