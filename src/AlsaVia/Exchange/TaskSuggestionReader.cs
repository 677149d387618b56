/*
 * Reads a TaskSuggestion element into a PhoneEntry: TaskString text becomes Number, and the
 * EmailUser children of Assignees become KeyValueEntry values in Entries through EmailUserReader.
 * Every other name is passed to a shared EmailPositionReader, which appends Position values to the
 * entry's Positions.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;
    using System.Collections.Generic;

    internal class TaskSuggestionReader : ElementReader<PhoneEntry>
    {
        /// <summary>
        /// Fetched once with a null tag in the constructor and used for every unmatched node.
        /// </summary>
        private EmailPositionReader deserializer;
        /// <summary>
        /// Null until the first EmailUser child is met, then reassigned from the registry on each
        /// one.
        /// </summary>
        private EmailUserReader emailUserDeserializer;

        public TaskSuggestionReader (string tag) : base (tag)
        {
            deserializer = EmailPositionReader.GetInstance (null);
        }

        public static TaskSuggestionReader GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<TaskSuggestionReader> (tag);

            if (obj == null)
            {
                obj = new TaskSuggestionReader (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

        public override void ReadContent (XmlReader reader, PhoneEntry objType)
        {
            if (ReadUntilElement (reader))
                AdvanceReader (reader);

            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                switch (reader.LocalName)
                {
                    case "TaskString":
                        // An empty TaskString leaves Number unchanged.
                        if (reader.IsEmptyElement) break;

                        reader.Read ();
                        string taskSuggestStr = reader.Value;
                        objType.Number        = taskSuggestStr;
                    break;

                    case "Assignees":
                    {
                        // A subtree reader bounded to Assignees keeps the inner loop inside that
                        // container.
                        XmlReader nreader = reader.ReadSubtree ();
                        var emailPList    = new List<KeyValueEntry> ();

                        while (HasMoreContent (nreader))
                        {
                            // A child is read only while the outer reader is on an element and the
                            // subtree reader's name is EmailUser.
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (nreader.LocalName == "EmailUser")
                                {
                                    emailUserDeserializer  = EmailUserReader.GetInstance ("EmailUser");
                                    emailPList.Add (emailUserDeserializer.CreateAndRead (nreader.ReadSubtree ()));

                                    SkipAttributesOfElement (reader, "EmailUser");
                                }
                            }

                            AdvanceReader (nreader);
                        }

                        // Replaces Entries outright: with two EmailUser children it holds two
                        // entries, and with none it becomes an empty array rather than null.
                        objType.Entries = emailPList.ToArray ();
                    }
                    break;

                    default:
                        deserializer.ReadContent (reader, objType);
                    break;
                }

                if (HasElementName)
                    AdvanceReader (reader);
            }
            while (CanReadElement (reader));
        }
    }
}
