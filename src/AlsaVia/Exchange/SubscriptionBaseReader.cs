/*
 * Reads the properties common to subscriptions into a SubscriptionBase: the folder list, the
 * event-type list, Watermark and SubscribeToAllFolders. It derives from XmlElementObject rather
 * than ElementReader and exposes ReadSubscriptionProperties instead of a ReadContent override.
 * PullSubscriptionReader and PushSubscriptionReader call it with their own reader when they meet a
 * child they do not handle. Folder children are read over their own subtrees by FolderIdParser or
 * DistinguishedFolderIdParser, and event types are parsed one by one from text.
 */
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="SubscriptionBaseReader"/>
    /// </summary>
    internal class SubscriptionBaseReader : XmlElementObject
    {
        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private DistinguishedFolderIdParser distinguishedFolderIdParser;

        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private FolderIdParser folderIdParser;

        /// <summary>
        /// Only the name goes to the base class; both parser fields stay null until folder children
        /// are met.
        /// </summary>
        public SubscriptionBaseReader(string name)
            : base(name)
        {
        }

        /// <summary>
        /// The registry is consulted first, and a new reader is created and registered only when
        /// FindElement returns null.
        /// </summary>
        public static SubscriptionBaseReader GetOrCreate(string name)
        {
            SubscriptionBaseReader @class = ElementObjectRegistry.FindElement<SubscriptionBaseReader>(name);
            if (@class == null)
            {
                @class = new SubscriptionBaseReader(name);
                ElementObjectRegistry.RegisterElement(@class);
            }

            return @class;
        }

        /// <summary>
        /// The caller's reader is used directly. When this method returns, the caller continues
        /// from wherever this loop stopped.
        /// </summary>
        public void ReadSubscriptionProperties(XmlReader reader, SubscriptionBase subscription)
        {
            // The reader is advanced once before the loop only when ReadUntilElement returns true.
            if (ReadUntilElement(reader))
            {
                AdvanceReader(reader);
            }

            do
            {
                if (reader.NodeType == XmlNodeType.Element
                    || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "FolderIds":
                            {
                                // The subtree reader covers only FolderIds and its descendants.
                                // HasMoreContent and AdvanceReader drive it, not the outer reader.
                                XmlReader foldersReader = reader.ReadSubtree();
                                // A fresh list is built for each FolderIds element, so a repeated
                                // FolderIds replaces Folders instead of extending it.
                                List<FolderIdentity> list = new List<FolderIdentity>();
                                while (HasMoreContent(
                                        foldersReader))
                                {
                                    string localName;
                                    if (reader.NodeType == XmlNodeType.Element
                                        && (localName = foldersReader.LocalName) != null)
                                    {
                                        // The negated test sends DistinguishedFolderId to the else
                                        // branch below and FolderId into this branch; any other
                                        // name is skipped.
                                        if (!(localName == "DistinguishedFolderId"))
                                        {
                                            if (localName == "FolderId")
                                            {
                                                folderIdParser = FolderIdParser.GetOrCreate(
                                                    "FolderId");
                                                // If the parser's result is not a FolderIdentity,
                                                // the explicit cast throws InvalidCastException; a
                                                // null result is added as a null entry.
                                                list.Add(
                                                    item: (FolderIdentity)folderIdParser.CreateAndRead(
                                                        foldersReader.ReadSubtree()));
                                                SkipAttributesOfElement(
                                                    reader,
                                                    "FolderId");
                                            }
                                        }
                                        else
                                        {
                                            distinguishedFolderIdParser = DistinguishedFolderIdParser.GetOrCreate(
                                                "DistinguishedFolderId");
                                            list.Add(
                                                item: (FolderIdentity)distinguishedFolderIdParser.CreateAndRead(
                                                    foldersReader.ReadSubtree()));
                                            SkipAttributesOfElement(
                                                reader,
                                                "DistinguishedFolderId");
                                        }
                                    }
                                    // Called for every node of the subtree reader, whether or not
                                    // it matched a folder name.
                                    AdvanceReader(
                                        foldersReader);
                                }
                                // With no recognised folder child, Folders becomes an empty array
                                // rather than null.
                                subscription.Folders = list.ToArray();
                                break;
                            }
                        case "EventTypes":
                            {
                                XmlReader eventTypesReader = reader.ReadSubtree();
                                List<NotificationEventTypeType> list2 = new List<NotificationEventTypeType>();
                                while (HasMoreContent(
                                        eventTypesReader))
                                {
                                    string eventName;
                                    if (reader.NodeType == XmlNodeType.Element
                                        && (eventName = eventTypesReader.LocalName) != null
                                        && eventName == "EventType")
                                    {
                                        // Read moves from the EventType start tag to its child, so
                                        // <EventType>A</EventType> passes "A" to the parser.
                                        eventTypesReader.Read();
                                        string eventValue = eventTypesReader.Value;
                                        list2.Add(
                                            item: NotificationEventTypeTypeParser.ParseNotificationEventTypeType(
                                                eventValue));
                                    }
                                    AdvanceReader(
                                        eventTypesReader);
                                }
                                // Entries keep document order and duplicates are kept, so two
                                // identical EventType children give two entries.
                                subscription.EventTypes = list2.ToArray();
                                break;
                            }
                        case "Watermark":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            string value = reader.Value;
                            // Watermark text is stored in Url; a self-closing <Watermark/> leaves
                            // Url unchanged.
                            subscription.Url = value;
                            break;
                        case "SubscribeToAllFolders":
                            // ReadContentAsBoolean uses XML Schema boolean rules, so "1" and "0"
                            // are accepted along with "true" and "false". IsSecure is then set to
                            // true whatever value was read.
                            subscription.IsActive = reader.ReadContentAsBoolean();
                            subscription.IsSecure = true;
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
    }
}
