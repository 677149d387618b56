/*
 * Fills a TentativelyAcceptItemData by handing every element or attribute node under the current
 * element to a shared MeetingTimeReader. GetInstance reuses the registry instance for a tag and
 * creates one only when none is found.
 */
namespace AlsaVia.Exchange
{
    using System.Xml;

    internal class ItemPropertyReader : ElementReader<TentativelyAcceptItemData>
    {
        /// <summary>
        /// Fetched once with a null tag in the constructor and shared by all calls of this
        /// instance.
        /// </summary>
        private MeetingTimeReader meetingTimeReader;

        public ItemPropertyReader (string tag) : base (tag)
        {
            meetingTimeReader = MeetingTimeReader.GetOrCreate (null);
        }

        public static ItemPropertyReader GetInstance (string tag)
        {
            var obj = ElementObjectRegistry.FindElement<ItemPropertyReader> (tag);

            if (obj == null)
            {
                obj = new ItemPropertyReader (tag);
                ElementObjectRegistry.RegisterElement (obj);
            }

            return obj;
        }

        public override void ReadContent (XmlReader reader, TentativelyAcceptItemData item)
        {
            if (ReadUntilElement (reader))
                AdvanceReader (reader);

            do
            {
                if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Attribute)
                    meetingTimeReader.ReadContent (reader, item);

                if (HasElementName)
                    AdvanceReader (reader);
            }
            while (CanReadElement (reader));
        }
    }
}
