/*
 * Fills a ContactGroupItem from a meeting-message element. The names in the switch are read here:
 * boolean, date and enum texts are parsed, and each is followed by a paired flag set true once
 * parsing succeeds. Any other child goes to a MessageReader built with a null name, which reads it
 * from the same cursor into the same item. AssociatedCalendarItemId is read by an ItemIdReader
 * over that element's own subtree.
 */
using System;
using System.Xml;


namespace AlsaVia.Exchange {
    internal class MeetingMessageReader : ElementReader<ContactGroupItem> {
        /// <summary>
        /// Fallback reader set in the constructor and shared by every ReadContent call on this
        /// instance.
        /// </summary>
        MessageReader messageReader;
        /// <summary>
        /// Reassigned from ItemIdReader.GetInstance each time an AssociatedCalendarItemId element
        /// is met.
        /// </summary>
        ItemIdReader itemIdReader;
        public MeetingMessageReader(string elementName)
            : base(elementName) {

            messageReader = MessageReader.GetOrCreate(null);
        }
        public static MeetingMessageReader GetOrCreate(string elementName) {
            MeetingMessageReader result = ElementObjectRegistry.FindElement<MeetingMessageReader>(elementName);
            if (result == null)
            {
                result = (new MeetingMessageReader(elementName));
                ElementObjectRegistry.RegisterElement(result);
            }
            return result;
        }
        /// <summary>
        /// Writes into the caller's item. Properties whose elements are absent keep their previous
        /// values.
        /// </summary>
        public override void ReadContent(XmlReader reader, ContactGroupItem item) {

            if (ReadUntilElement(reader))
                AdvanceReader(reader);

            do {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute) {
                    switch (reader.LocalName) {
                        case "AssociatedCalendarItemId":
                            itemIdReader = ItemIdReader.GetInstance("AssociatedCalendarItemId");
                            // The subtree reader stops at the end of AssociatedCalendarItemId, so
                            // ItemIdReader cannot consume later siblings. Its result is stored in
                            // Owner.
                            item.Owner = itemIdReader.CreateAndRead(reader.ReadSubtree());
                            SkipAttributesOfElement(reader, "AssociatedCalendarItemId");
                            break;
                        case "IsDelegated":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string isDelegated = reader.Value;
                                // Convert.ToBoolean accepts true or false in any letter case and
                                // throws FormatException otherwise. IsCollapsed is set true after
                                // a successful parse, whatever the value. The same value-then-flag
                                // pairing holds for IsOutOfDate (IsExpanded, IsPinned),
                                // HasBeenProcessed (IsShared, IsReadOnly) and IsOrganizer
                                // (IsSystem, IsHiddenGroup).
                                item.IsPublic = System.Convert.ToBoolean(isDelegated);
                                item.IsCollapsed = true;
                            }
                            break;
                        case "IsOutOfDate":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string isOutOfDate = reader.Value;
                                item.IsExpanded = System.Convert.ToBoolean(isOutOfDate);
                                item.IsPinned = true;
                            }
                            break;
                        case "HasBeenProcessed":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string hasBeenProcessed = reader.Value;
                                item.IsShared = System.Convert.ToBoolean(hasBeenProcessed);
                                item.IsReadOnly = true;
                            }
                            break;
                        case "ResponseType":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string responseType = reader.Value;
                                // ResponseTypeParser converts the text into ResponseType.
                                // HasResponseType is set only when that call returns.
                                item.ResponseType = ResponseTypeParser.ParseResponseType(responseType);
                                item.HasResponseType = true;
                            }
                            break;
                        case "UID":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string uid = reader.Value;
                                // UID text is stored unchanged in GroupName.
                                item.GroupName = uid;
                            }
                            break;
                        case "RecurrenceId":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string recurrenceId = reader.Value;
                                // Convert.ToDateTime parses with the current culture. RecurrenceId
                                // goes to Created and DateTimeStamp to Modified2, and each Has
                                // flag is set only after its parse succeeds.
                                item.Created = System.Convert.ToDateTime(recurrenceId);
                                item.HasCreated = true;
                            }
                            break;
                        case "DateTimeStamp":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string dateTimeStamp = reader.Value;
                                item.Modified2 = System.Convert.ToDateTime(dateTimeStamp);
                                item.HasModified = true;
                            }
                            break;
                        case "IsOrganizer":

                            if (!reader.IsEmptyElement) {
                                reader.Read();
                                string isOrganizer = reader.Value;
                                item.IsSystem = System.Convert.ToBoolean(isOrganizer);
                                item.IsHiddenGroup = true;
                            }
                            break;
                        default:
                            // Unrecognised children are passed to messageReader with this same
                            // cursor and item. The advance below starts from wherever that call
                            // leaves the cursor.
                            messageReader.ReadContent(reader, item);
                            break;
                    }
                }

                if (HasElementName)
                    AdvanceReader(reader);
            }
            while (CanReadElement(reader));
        }
    }
}
