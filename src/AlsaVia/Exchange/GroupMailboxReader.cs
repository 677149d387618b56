/*
 * Reads a group mailbox element into a GroupInfo by copying the text of up to eleven known
 * children. GroupType is parsed through ModernGroupTypeTypeParser, and every other child is copied
 * as a string. The property each child fills is fixed case by case and often does not match the
 * element's name: MailboxType goes to Id, Alias to DisplayName, DisplayName to Email, SmtpAddress
 * to Alias, Photo to Owner, SharePointUrl to Location, InboxUrl to Website, CalendarUrl to Phone
 * and DomainController to Language. Anyone changing a mapping must edit the matching case.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="GroupMailboxReader"/>
    /// </summary>
    internal class GroupMailboxReader : ElementReader<GroupInfo>
    {

        #region Методи, Функції

        /// <summary>
        /// Returns the existing registered reader for this name if there is one. Otherwise it
        /// creates one and registers it for reuse.
        /// </summary>
        public static GroupMailboxReader GetOrCreate(string name)
        {
            GroupMailboxReader @class = ElementObjectRegistry.FindElement<GroupMailboxReader>(name);
            if (@class == null)
            {
                @class = new GroupMailboxReader(name);
                ElementObjectRegistry.RegisterElement(@class);
            }

            return @class;
        }

        /// <summary>
        /// Only the name is stored, through the base constructor.
        /// </summary>
        public GroupMailboxReader(
            string name) : base(name)
        {
        }

        public override void ReadContent(
            XmlReader reader,
            GroupInfo groupInfo)
        {
            // The reader is advanced once before the loop only when ReadUntilElement returns true.
            if (ReadUntilElement(
                reader))
            {
                AdvanceReader(
                    reader);
            }

            // Because this is a do-while, the starting node is always handled once before
            // CanReadElement is consulted.
            do
            {
                // Nodes other than elements and attributes bypass the switch and go straight to
                // the advance step.
                if (reader.NodeType == XmlNodeType.Element
                    || reader.NodeType == XmlNodeType.Attribute)
                {
                    string value;
                    // Names are matched by LocalName alone. A repeated child overwrites the
                    // earlier value, so the last occurrence wins, and an unknown child changes
                    // nothing.
                    switch (reader.LocalName)
                    {
                        case "MailboxType":
                            // Every case bails out on a self-closing element, so <Alias/> leaves
                            // DisplayName unchanged, while <Alias></Alias> sets it to the empty
                            // string.
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            groupInfo.Id = value;
                            break;
                        case "Alias":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            groupInfo.DisplayName = value;
                            break;
                        case "DisplayName":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            groupInfo.Email = value;
                            break;
                        case "SmtpAddress":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            groupInfo.Alias = value;
                            break;
                        case "GroupType":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            // The raw GroupType text goes to ModernGroupTypeTypeParser. IsPublic
                            // is then set to true no matter which type was parsed.
                            groupInfo.GroupType =
                                ModernGroupTypeTypeParser.ParseModernGroupTypeType(
                                    value);
                            groupInfo.IsPublic = true;
                            break;
                        case "Description":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            groupInfo.Description = value;
                            break;
                        case "Photo":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            // Only the first child node's Value is kept. If Photo content is split
                            // across several text or CDATA nodes, Owner receives only the first
                            // part.
                            reader.Read();
                            value = reader.Value;
                            groupInfo.Owner = value;
                            break;
                        case "SharePointUrl":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            groupInfo.Location = value;
                            break;
                        case "InboxUrl":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            groupInfo.Website = value;
                            break;
                        case "CalendarUrl":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            groupInfo.Phone = value;
                            break;
                        case "DomainController":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            groupInfo.Language = value;
                            break;
                    }
                }

                // The reader advances only while HasElementName is true; CanReadElement then
                // decides whether another pass runs.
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
