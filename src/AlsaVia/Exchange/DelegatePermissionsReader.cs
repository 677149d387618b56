/*
 * Fills a DelegatePermissions object from a delegate permissions element, one folder at a time.
 * Each of the six recognised child names (calendar, tasks, inbox, contacts, notes and journal) is
 * turned into a level by DelegateFolderPermissionLevelTypeParser. The level is stored with a
 * matching flag, so a caller can tell a level that was read from one left at its default. Names
 * outside the switch are passed over without touching the object.
 */
using System.Xml;
namespace AlsaVia.Exchange
{
    internal class DelegatePermissionsReader : ElementReader<DelegatePermissions>
    {
        public DelegatePermissionsReader(string elementName) : base((elementName))
        {
        }

        public static DelegatePermissionsReader Create(string elementName)
        {
            DelegatePermissionsReader serializer = ElementObjectRegistry.FindElement<DelegatePermissionsReader>(elementName);
            if (serializer == null)
            {
                serializer = new DelegatePermissionsReader(elementName);
                ElementObjectRegistry.RegisterElement(serializer);
            }
            return serializer;
        }

        public override void ReadContent(XmlReader reader, DelegatePermissions permissions)
        {
            // The extra AdvanceReader runs only when ReadUntilElement returns true; otherwise the
            // loop starts on the node where that call left the reader.
            if (ReadUntilElement(reader))
                AdvanceReader(reader);
            while (true)
            {
                // If it's an element or attribute, determine which "subserializer" to use.
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                {
                    // Matching uses LocalName and is case-sensitive, so a namespace prefix does
                    // not change which branch runs, but a name differing only in letter case
                    // matches nothing.
                    switch (reader.LocalName)
                    {
                        // A self-closing tag skips this branch entirely, so CalendarLevel and
                        // IsCalendarSet keep whatever values they already had.
                        case "CalendarFolderPermissionLevel":
                            {
                                // Serialize DelegateFolderPermissionLevelType element
                                if (!reader.IsEmptyElement)
                                {
                                    // Read moves from the start tag to its first child node; for
                                    // plain text content that is the text node, whose Value holds
                                    // the level name.
                                    reader.Read();
                                    string levelText = reader.Value;
                                    permissions.CalendarLevel = DelegateFolderPermissionLevelTypeParser.ParseDelegateFolderPermissionLevelType((levelText));
                                    // The flag is raised only after the parse returns, so if the
                                    // parser throws, both the level and the flag keep their
                                    // earlier values.
                                    permissions.IsCalendarSet = (true);
                                }
                                break;
                            }
                        // Follows the calendar branch step for step; only TasksLevel and
                        // IsTasksSet change.
                        case "TasksFolderPermissionLevel":
                            {
                                // Serialize DelegateFolderPermissionLevelType element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string levelText = reader.Value;
                                    permissions.TasksLevel = DelegateFolderPermissionLevelTypeParser.ParseDelegateFolderPermissionLevelType((levelText));
                                    permissions.IsTasksSet = (true);
                                }
                                break;
                            }
                        // Same pattern; InboxLevel and IsInboxSet change only for a tag that has
                        // content.
                        case "InboxFolderPermissionLevel":
                            {
                                // Serialize DelegateFolderPermissionLevelType element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string levelText = reader.Value;
                                    permissions.InboxLevel = DelegateFolderPermissionLevelTypeParser.ParseDelegateFolderPermissionLevelType((levelText));
                                    permissions.IsInboxSet = (true);
                                }
                                break;
                            }
                        // Same pattern for the contacts folder; a self-closing tag leaves
                        // ContactsLevel and IsContactsSet untouched.
                        case "ContactsFolderPermissionLevel":
                            {
                                // Serialize DelegateFolderPermissionLevelType element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string levelText = reader.Value;
                                    permissions.ContactsLevel = DelegateFolderPermissionLevelTypeParser.ParseDelegateFolderPermissionLevelType((levelText));
                                    permissions.IsContactsSet = (true);
                                }
                                break;
                            }
                        // Same pattern for notes; NotesLevel and IsNotesSet are written together
                        // only after a successful parse.
                        case "NotesFolderPermissionLevel":
                            {
                                // Serialize DelegateFolderPermissionLevelType element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string levelText = reader.Value;
                                    permissions.NotesLevel = DelegateFolderPermissionLevelTypeParser.ParseDelegateFolderPermissionLevelType((levelText));
                                    permissions.IsNotesSet = (true);
                                }
                                break;
                            }
                        // Last recognised folder; JournalLevel and IsJournalSet follow the same
                        // rules as the branches above.
                        case "JournalFolderPermissionLevel":
                            {
                                // Serialize DelegateFolderPermissionLevelType element
                                if (!reader.IsEmptyElement)
                                {
                                    reader.Read();
                                    string levelText = reader.Value;
                                    permissions.JournalLevel = DelegateFolderPermissionLevelTypeParser.ParseDelegateFolderPermissionLevelType((levelText));
                                    permissions.IsJournalSet = (true);
                                }
                                break;
                            }
                    }
                }
                // The reader is advanced only while HasElementName is true. CanReadElement then
                // decides whether the loop goes round again; a false result ends reading, and the
                // object keeps whatever fields were set so far.
                if (HasElementName)
                    AdvanceReader(reader);
                if (!CanReadElement(reader))
                    break;
            }
        }
    }
}
