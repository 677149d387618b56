/*
 * Fills a MeetingAttendee from an attendee element by walking its child nodes and copying the
 * recognised ones into properties. The Email child is passed, as its own subtree, to an
 * EmailAddressReader3 fetched under the name "Email", and that reader's result becomes Mailbox.
 * AttendeeType goes through MeetingAttendeeTypeParser, and ExcludeConflicts goes through
 * Convert.ToBoolean. Readers are normally obtained through GetOrCreate, which asks
 * ElementObjectRegistry for one with the given name before it builds and registers a new one.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="AttendeeReader2"/>
    /// </summary>
    internal class AttendeeReader2 : ElementReader<MeetingAttendee>
    {

        #region Змінні, Константи

        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private EmailAddressReader3 emailAddressReader;

        /// <summary>
        /// Passes only the element name to the base class; the Email sub-reader field stays null
        /// until the first Email child is read.
        /// </summary>
        public AttendeeReader2(
            string name)
            : base(name)
        {
        }

        #endregion

        #region Методи, Функції

        /// <summary>
        /// Returns the instance FindElement yields for this name. Only when that lookup gives null
        /// is a new reader built and registered, so later calls with the same name can get the same
        /// instance and share its field.
        /// </summary>
        public static AttendeeReader2 GetOrCreate(
            string name)
        {
            AttendeeReader2 @class = ElementObjectRegistry.FindElement<AttendeeReader2>(
                name);
            if (@class == null)
            {
                @class = new AttendeeReader2(
                    name);
                ElementObjectRegistry.RegisterElement(
                    @class);
            }

            return @class;
        }

        public override void ReadContent(
            XmlReader reader,
            MeetingAttendee attendee)
        {
            // The reader is moved once more before the loop only when ReadUntilElement returns
            // true; otherwise the loop starts on the current node.
            if (ReadUntilElement(
                reader))
            {
                AdvanceReader(
                    reader);
            }

            // Because this is a do-while, the current node is examined before CanReadElement is
            // checked for the first time.
            do
            {
                // Text, whitespace, end tags and other node kinds skip the switch and go straight
                // to the advance step.
                if (reader.NodeType == XmlNodeType.Element
                    || reader.NodeType == XmlNodeType.Attribute)
                {
                    string value;
                    switch (reader.LocalName)
                    {
                        case "Email":
                            // The field is replaced with the reader fetched for "Email" on every
                            // Email child. That reader consumes the whole Email subtree, and
                            // SkipAttributesOfElement is then called on the outer reader.
                            emailAddressReader = EmailAddressReader3.GetOrCreate(
                                "Email");
                            attendee.Mailbox = emailAddressReader.CreateAndRead(
                                reader.ReadSubtree());
                            SkipAttributesOfElement(
                                reader,
                                "Email");
                            break;
                        case "AttendeeType":
                            // A self-closing element has no text child, so nothing is assigned and
                            // the property keeps its earlier value.
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            attendee.AttendeeType = MeetingAttendeeTypeParser.ParseMeetingAttendeeType(
                                value);
                            break;
                        case "ExcludeConflicts":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            // Convert.ToBoolean accepts "true" or "false" in any letter case, with
                            // surrounding whitespace. "1", or the empty value from
                            // <ExcludeConflicts></ExcludeConflicts>, throws FormatException.
                            attendee.IsRequired = Convert.ToBoolean(
                                value: value);
                            // IsOrganizer becomes true whenever ExcludeConflicts has content,
                            // whether it parsed as true or false.
                            attendee.IsOrganizer = true;
                            break;
                    }
                }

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
