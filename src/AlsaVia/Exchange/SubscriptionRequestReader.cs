/*
 * Reads a subscription request element into a SubscriptionRequest: the folder list, the event-type
 * list and SubscribeToAllFolders. Each FolderIds child is read over its own subtree by
 * DistinguishedFolderIdParser or FolderIdParser and added in document order. Each EventType's text
 * is parsed through NotificationEventTypeTypeParser. The parser fields hold only the most recently
 * fetched parser and are refetched on every matching child.
 */
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="SubscriptionRequestReader"/>
    /// </summary>
    internal class SubscriptionRequestReader : ElementReader<SubscriptionRequest>
    {

        #region Змінні, Константи

        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private DistinguishedFolderIdParser distinguishedFolderIdParser;

        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private FolderIdParser folderIdParser;

        /// <summary>
        /// Passes only the name to the base class; both parser fields stay null until a folder
        /// child is met.
        /// </summary>
        public SubscriptionRequestReader(string name)
            : base(name)
        {
        }

        #endregion

        #region Методи, Функції

        /// <summary>
        /// Returns the registered reader for this name, or creates and registers one when the
        /// lookup returns null.
        /// </summary>
        public static SubscriptionRequestReader GetOrCreate(string name)
        {
            SubscriptionRequestReader @class = ElementObjectRegistry.FindElement<SubscriptionRequestReader>(name);
            if (@class == null)
            {
                @class = new SubscriptionRequestReader(name);
                ElementObjectRegistry.RegisterElement(@class);
            }

            return @class;
        }

        public override void ReadContent(
            XmlReader reader,
            SubscriptionRequest request)
        {
            // The reader is advanced once before the loop only when ReadUntilElement returns true.
            if (ReadUntilElement(
                reader))
            {
                AdvanceReader(
                    reader);
            }

            // Because this is a do-while, the starting node is handled once before CanReadElement
            // is first checked.
            do
            {
                if (reader.NodeType == XmlNodeType.Element
                    || reader.NodeType == XmlNodeType.Attribute)
                {
                    switch (reader.LocalName)
                    {
                        case "FolderIds":
                            {
                                // ReadSubtree limits the inner loop to FolderIds and its
                                // descendants, which are walked with HasMoreContent and
                                // AdvanceReader.
                                XmlReader foldersReader = reader.ReadSubtree();
                                // A new list for each FolderIds element means a repeated FolderIds
                                // replaces Folders rather than adding to it.
                                List<FolderIdentity> list = new List<FolderIdentity>();
                                while (HasMoreContent(
                                        foldersReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        string localName = foldersReader.LocalName;
                                        // DistinguishedFolderId and FolderId each get their own
                                        // parser, and any other child name adds nothing.
                                        if (localName == "DistinguishedFolderId")
                                        {
                                            distinguishedFolderIdParser = DistinguishedFolderIdParser.GetOrCreate(
                                                "DistinguishedFolderId");
                                            // If the parsed object is not a FolderIdentity, the
                                            // cast throws InvalidCastException; a null result is
                                            // appended as null.
                                            list.Add(
                                                item: (FolderIdentity)distinguishedFolderIdParser.CreateAndRead(
                                                    foldersReader.ReadSubtree()));
                                            SkipAttributesOfElement(
                                                reader,
                                                "DistinguishedFolderId");
                                        }
                                        else if (localName == "FolderId")
                                        {
                                            folderIdParser = FolderIdParser.GetOrCreate(
                                                "FolderId");
                                            list.Add(
                                                item: (FolderIdentity)folderIdParser.CreateAndRead(
                                                    foldersReader.ReadSubtree()));
                                            SkipAttributesOfElement(
                                                reader,
                                                "FolderId");
                                        }
                                    }
                                    // The inner reader is advanced after every node, handled or
                                    // not.
                                    AdvanceReader(
                                        foldersReader);
                                }
                                // Folders is an empty array, not null, when no recognised folder
                                // child was found.
                                request.Folders = list.ToArray();
                                break;
                            }
                        case "EventTypes":
                            {
                                XmlReader eventTypesReader = reader.ReadSubtree();
                                List<NotificationEventTypeType> list2 = new List<NotificationEventTypeType>();
                                while (HasMoreContent(
                                        eventTypesReader))
                                {
                                    // АНАЛІЗ ТИПІВ ВУЗЛА
                                    if (reader.NodeType == XmlNodeType.Element
                                        && eventTypesReader.LocalName == "EventType")
                                    {
                                        // Read steps to the EventType's text, so
                                        // <EventType>A</EventType> passes "A" to the parser.
                                        eventTypesReader.Read();
                                        string value = eventTypesReader.Value;
                                        list2.Add(
                                            item: NotificationEventTypeTypeParser.ParseNotificationEventTypeType(
                                                value));
                                    }
                                    AdvanceReader(
                                        eventTypesReader);
                                }
                                // Event types keep document order, and a repeated EventType gives
                                // a repeated entry.
                                request.EventTypes = list2.ToArray();
                                break;
                            }
                        case "SubscribeToAllFolders":
                            // ReadContentAsBoolean follows XML Schema boolean rules, so "1" and
                            // "0" are accepted as well as "true" and "false".
                            request.IncludeDeleted = reader.ReadContentAsBoolean();
                            // IncludeModified is set to true whenever SubscribeToAllFolders is
                            // read, whatever boolean it held.
                            request.IncludeModified = true;
                            break;
                    }
                }

                // The reader advances only when HasElementName is true, and then the loop
                // condition is checked.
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
