/*
 * Collects Position values into the Positions array of any ContactEntryBase, keeping the values
 * already there. Other readers call it for names they do not handle, so one entry can gather
 * positions over several calls.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;
    using System.Collections.Generic;

    internal class EmailPositionReader : ElementReader<ContactEntryBase>
    {
        public EmailPositionReader (string tag) : base (tag) { }

        public static EmailPositionReader GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<EmailPositionReader> (tag);

            if (obj == null)
            {
                obj = new EmailPositionReader (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

        public override void ReadContent (XmlReader reader, ContactEntryBase entry)
        {
            if (ReadUntilElement (reader))
                AdvanceReader (reader);

            // Starts from a copy of the current Positions, or from an empty list when it is null,
            // so new values are appended rather than replacing old ones.
            List<EmailPositionType>   posTypeValueList;

            if (entry.Positions == null)
                posTypeValueList = new List<EmailPositionType> ();
            else
                posTypeValueList = new List<EmailPositionType> (entry.Positions);

            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                switch (reader.LocalName)
                {
                    case  "Position":
                    {
                        // Moves to the text node; its Value is passed to
                        // EmailPositionParser.ParseEmailPosition and the result is added.
                        reader.Read ();
                        string      posStr        = reader.Value;

                        posTypeValueList.Add (EmailPositionParser.ParseEmailPosition (posStr));
                    }
                    break;
                }

                if (HasElementName)
                    AdvanceReader (reader);
            }
            while (CanReadElement (reader));

            // Assigned even when no Position was read. An entry with two positions and one
            // Position element ends with three, and a null Positions becomes an empty array.
            entry.Positions = posTypeValueList.ToArray ();
        }
    }
}
