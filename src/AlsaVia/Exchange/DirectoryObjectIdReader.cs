/*
 * Copies the text of ExternalDirectoryObjectId into Address and the text of LegacyDn into Label on
 * a DirectoryLabel; other children are passed over. NestedDirectoryObjectIdReader and
 * WrappedDirectoryObjectIdReader fetch it under a null name and call its ReadContent on the reader
 * they are already walking.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="DirectoryObjectIdReader"/>
    /// </summary>
    internal class DirectoryObjectIdReader : ElementReader<DirectoryLabel>
    {
        #region Методи, Функції

        /// <summary>
        /// Looks up the name first and builds and registers a reader only when the lookup returns
        /// null.
        /// </summary>
        public static DirectoryObjectIdReader GetOrCreate(string name)
        {
            DirectoryObjectIdReader @class = ElementObjectRegistry.FindElement<DirectoryObjectIdReader>(
                name);
            if (@class == null)
            {
                @class = new DirectoryObjectIdReader(
                    name);
                ElementObjectRegistry.RegisterElement(
                    @class);
            }

            return @class;
        }

        public DirectoryObjectIdReader(
            string name) : base(name)
        {
        }

        public override void ReadContent(
            XmlReader reader,
            DirectoryLabel directoryLabel)
        {
            // The reader is advanced once before the loop only when ReadUntilElement returns true.
            if (ReadUntilElement(
                reader))
            {
                AdvanceReader(
                    reader);
            }

            do
            {
                if (reader.NodeType == XmlNodeType.Element
                    || reader.NodeType == XmlNodeType.Attribute)
                {
                    // The name is read once and compared in an if/else chain; the effect matches
                    // the switch statements the sibling readers use.
                    var localName = reader.LocalName;
                    string value;
                    if (localName == "ExternalDirectoryObjectId")
                    {
                        // For <ExternalDirectoryObjectId/> nothing is assigned. For
                        // <ExternalDirectoryObjectId>x</ExternalDirectoryObjectId>, Read reaches
                        // the text node and Address becomes "x".
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            value = reader.Value;
                            directoryLabel.Address = value;
                        }
                    }
                    else if (localName == "LegacyDn")
                    {
                        // For <LegacyDn></LegacyDn>, which is not self-closing, Read lands on the
                        // end tag and Label becomes the empty string.
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            value = reader.Value;
                            directoryLabel.Label = value;
                        }
                    }
                }

                // The reader advances only while HasElementName is true, and then CanReadElement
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
