/*
 * Copies the text of three child elements of a phone element into a DepartmentEntry:
 * OriginalPhoneString into Name, PhoneString into Code and Type into Manager. ContactReader2
 * builds one entry per Phone child through this reader.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    internal class ContactPhoneReader : ElementReader<DepartmentEntry>
    {
        public ContactPhoneReader (string tag) : base (tag) { }

        public static ContactPhoneReader GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<ContactPhoneReader> (tag);

            if (obj == null)
            {
                obj = new ContactPhoneReader (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

        public override void ReadContent (XmlReader reader, DepartmentEntry entry)
        {
            if (ReadUntilElement (reader))
                AdvanceReader (reader);

            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                switch (reader.LocalName)
                {
                    case "OriginalPhoneString":
                        // An empty element such as <Type/> has no text child, so Read would land
                        // on the next node; breaking here leaves the property unchanged.
                        if (reader.IsEmptyElement) break;

                        // Moves from the start tag to its text node, whose Value is the string
                        // stored.
                        reader.Read ();
                        string origPhoneStr = reader.Value;
                        entry.Name          = origPhoneStr;
                    break;

                    case "PhoneString":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string phoneStr = reader.Value;
                        entry.Code      = phoneStr;
                    break;

                    case "Type":
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string typeStr = reader.Value;
                        entry.Manager  = typeStr;
                    break;
                }

                if (HasElementName)
                    AdvanceReader (reader);
            }
            while (CanReadElement (reader));
        }
    }
}
