/*
 * Reads a Phone element into a NameEntry: OriginalPhoneString text goes into GivenName,
 * PhoneString into Surname and Type into MiddleName. Any other name is passed to a shared
 * EmailPositionReader, which adds Position values to the entry's Positions. ContactEntitiesReader
 * uses this reader for the Phone children of PhoneNumbers.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    internal class PhoneEntityReader : ElementReader<NameEntry>
    {
        /// <summary>
        /// Fetched once with a null tag in the constructor and used for every unmatched node.
        /// </summary>
        private EmailPositionReader deserializer;

        public PhoneEntityReader (string tag) : base (tag)
        {
            deserializer = EmailPositionReader.GetInstance (null);
        }

        public static PhoneEntityReader GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<PhoneEntityReader> (tag);

            if (obj == null)
            {
                obj = new PhoneEntityReader (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

        public override void ReadContent (XmlReader reader, NameEntry objType)
        {
            if (ReadUntilElement (reader))
                AdvanceReader (reader);

            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                switch (reader.LocalName)
                {
                    case "OriginalPhoneString":
                        // Both guard styles in this switch skip empty elements, which have no text
                        // node, so the property keeps its old value.
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read ();
                            var origPhoneNStr      = reader.Value;
                            objType.GivenName      = origPhoneNStr;
                        }
                    break;

                    case "PhoneString":
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read ();
                            var phoneNStr          = reader.Value;
                            objType.Surname        = phoneNStr;
                        }
                    break;

                    case "Type":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string typeStr     = reader.Value;
                        objType.MiddleName = typeStr;
                    break;

                    // Hands over the same reader, so EmailPositionReader runs its own loop from
                    // the current node and then rewrites objType.Positions.
                    default:
                        deserializer.ReadContent (reader, objType);
                    break;
                }

                if (HasElementName)
                    AdvanceReader (reader);
            }
            while (CanReadElement (reader));
        }
    }
}
