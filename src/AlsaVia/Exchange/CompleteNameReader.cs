/*
 * Fills a PersonalNameParts object from the child elements of a complete-name element. GetOrCreate
 * returns one registered reader per element name. ContactReader calls CreateAndRead on this reader
 * with a subtree reader limited to the CompleteName element. ReadContent walks that subtree node
 * by node. It copies the text of each recognised child into a property chosen per case, and passes
 * over any name it does not know.
 */
using System;
using System.Xml;


namespace AlsaVia.Exchange {
    /// <summary>
    /// Reader for PersonalNameParts. The cursor helpers used below (ReadUntilElement,
    /// AdvanceReader, HasElementName, CanReadElement) come from the base ElementReader.
    /// </summary>
    internal class CompleteNameReader : ElementReader<PersonalNameParts> {
        public CompleteNameReader(string elementName)
            : base(elementName) {
        }
        /// <summary>
        /// Returns the reader that FindElement already holds for this name and type. If there is
        /// none, it builds a new reader and registers it, so later lookups with the same name can
        /// return that instance instead of building another.
        /// </summary>
        public static CompleteNameReader GetOrCreate(string elementName) {
            CompleteNameReader result = ElementObjectRegistry.FindElement<CompleteNameReader>(elementName);
            if (result == null)
            {
                result = (new CompleteNameReader(elementName));
                ElementObjectRegistry.RegisterElement(result);
            }
            return result;
        }
        /// <summary>
        /// Writes into the name object the caller supplies. Properties whose elements never appear
        /// keep the values they already had.
        /// </summary>
        public override void ReadContent(XmlReader reader, PersonalNameParts name) {

            if (ReadUntilElement(reader))
                AdvanceReader(reader);

            // The do/while runs its body before the first CanReadElement test, so the node under
            // the cursor after positioning is always examined once.
            do {
                // Attribute nodes are matched here along with elements. An attribute whose local
                // name equals one of the cases is handled the same way.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "Title":

                            // A self-closing child such as <Title/> has no text node, so it is
                            // skipped and Title keeps its old value. Otherwise Read steps onto the
                            // child's content and its Value is stored. With <Title></Title>, Read
                            // lands on the end tag, whose Value is an empty string.
                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string title = reader.Value;
                                name.Title = title;
                            }
                            break;
                        case "FirstName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string firstName = reader.Value;
                                name.GivenName = firstName;
                            }
                            break;
                        case "MiddleName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string middleName = reader.Value;
                                name.MiddleName = middleName;
                            }
                            break;
                        case "LastName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string lastName = reader.Value;
                                name.Surname = lastName;
                            }
                            break;
                        case "Suffix":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string suffix = reader.Value;
                                name.Suffix = suffix;
                            }
                            break;
                        // Each case picks its target property, and the property does not always
                        // share the element's name. Initials is stored in Nickname, FullName in
                        // Yomi, Nickname in YomiGiven, YomiFirstName in YomiSurname, and
                        // YomiLastName in Initials.
                        case "Initials":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string initials = reader.Value;
                                name.Nickname = initials;
                            }
                            break;
                        case "FullName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string fullName = reader.Value;
                                name.Yomi = fullName;
                            }
                            break;
                        case "Nickname":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string nickname = reader.Value;
                                name.YomiGiven = nickname;
                            }
                            break;
                        case "YomiFirstName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string yomiFirstName = reader.Value;
                                name.YomiSurname = yomiFirstName;
                            }
                            break;
                        case "YomiLastName":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string yomiLastName = reader.Value;
                                name.Initials = yomiLastName;
                            }
                            break;
                        // Child names not listed above raise no error and change nothing.
                        default:
                            break;
                    }
                }

                // The cursor moves on only when HasElementName is true. CanReadElement then
                // decides whether the loop examines another node.
                if (HasElementName)
                    AdvanceReader(reader);
            }
            while (CanReadElement(reader));
        }
    }
}
