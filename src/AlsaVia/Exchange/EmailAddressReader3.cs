/*
 * Fills an AttendeeName from a mailbox element. Name, Address and RoutingType are copied as plain
 * strings into DisplayName, EmailAddress and RoutingType. AttendeeReader2 fetches this reader
 * under the name "Email" and passes it the Email child's subtree. No child is required, and any
 * child that is absent or self-closing leaves its property unchanged.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="EmailAddressReader3"/>
    /// </summary>
    internal class EmailAddressReader3 : ElementReader<AttendeeName>
    {

        #region Змінні, Константи

        /// <summary>
        /// Only the element name reaches the base class; this reader holds no sub-readers.
        /// </summary>
        public EmailAddressReader3(
            string name)
            : base(name)
        {
        }

        #endregion

        #region Методи, Функції

        /// <summary>
        /// Returns the registered reader for the name when FindElement finds one. Otherwise it
        /// builds a new reader and registers it so later lookups can return it.
        /// </summary>
        public static EmailAddressReader3 GetOrCreate(
            string name)
        {
            EmailAddressReader3 @class = ElementObjectRegistry.FindElement<EmailAddressReader3>(
                name);
            if (@class == null)
            {
                @class = new EmailAddressReader3(
                    name);
                ElementObjectRegistry.RegisterElement(
                    @class);
            }

            return @class;
        }

        public override void ReadContent(
            XmlReader reader,
            AttendeeName attendeeName)
        {
            // The loop starts on the current node unless ReadUntilElement returns true, in which
            // case the reader is first advanced once.
            if (ReadUntilElement(
                reader))
            {
                AdvanceReader(
                    reader);
            }

            do
            {
                // Only element and attribute nodes are matched by name; every other node kind just
                // moves on.
                if (reader.NodeType == XmlNodeType.Element
                    || reader.NodeType == XmlNodeType.Attribute)
                {
                    string value;
                    // Matching uses LocalName only, so the namespace prefix is ignored. If a name
                    // repeats, each occurrence overwrites the last, so the final one wins.
                    switch (reader.LocalName)
                    {
                        case "Name":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            // Read moves to the first child, so <Name>Ann</Name> sets DisplayName
                            // to "Ann", while <Name></Name> sets it to the empty string.
                            reader.Read();
                            value = reader.Value;
                            attendeeName.DisplayName = value;
                            break;
                        case "Address":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            attendeeName.EmailAddress = value;
                            break;
                        case "RoutingType":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            attendeeName.RoutingType = value;
                            break;
                    }
                }

                // AdvanceReader is skipped when HasElementName is false, leaving CanReadElement to
                // judge the current node.
                if (HasElementName)
                {
                    AdvanceReader(
                        reader);
                }
            }
            while (CanReadElement(
                reader));
        }

        #endregion
    }
}
