/*
 * Reads a response-shape element into BodyOptions. IncludeMimeContent, BodyType and
 * FilterHtmlContent each set a value plus a companion boolean, and AdditionalProperties becomes
 * the Items array. Inside AdditionalProperties a second loop walks a subtree reader. For each
 * IndexedFieldURI, ExtendedFieldURI or FieldURI child, it fetches the matching field reader, lets
 * that reader read the child's own subtree, casts the result to PropertyPath and appends it in
 * document order. The three reader fields hold only the most recently fetched reader and are
 * refetched on every matching child.
 */
using System.Collections.Generic;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="ItemResponseShapeReader"/>
    /// </summary>
    internal class ItemResponseShapeReader : ElementReader<BodyOptions>
    {

        #region Змінні, Константи

        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private IndexedFieldReader indexedFieldReader;

        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private PropertyIdentifierReader propertyIdentifierReader;

        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private UnindexedFieldReader unindexedFieldReader;

        /// <summary>
        /// Passes only the name to the base class; the three field-reader fields stay null until
        /// their children are met.
        /// </summary>
        public ItemResponseShapeReader(string name) : base(name)
        {
        }

        #endregion

        #region Методи, Функції

        /// <summary>
        /// Looks the name up in ElementObjectRegistry first and builds and registers a new reader
        /// only when that returns null.
        /// </summary>
        public static ItemResponseShapeReader GetOrCreate(string name)
        {
            ItemResponseShapeReader @class = ElementObjectRegistry.FindElement<ItemResponseShapeReader>(name);
            if (@class == null)
            {
                @class = new ItemResponseShapeReader(name);
                ElementObjectRegistry.RegisterElement(@class);
            }

            return @class;
        }

        public override void ReadContent(
            XmlReader reader,
            BodyOptions bodyOptions)
        {
            // The reader is advanced once before the loop only when ReadUntilElement reports true.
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
                    string value;
                    switch (reader.LocalName)
                    {
                        case "IncludeMimeContent":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            // Convert.ToBoolean accepts "true" or "false" in any letter case. "1",
                            // or the empty value from <IncludeMimeContent></IncludeMimeContent>,
                            // throws FormatException.
                            bodyOptions.IncludeHtml = System.Convert.ToBoolean(
                                value: value);
                            // IncludeText is set to true whenever IncludeMimeContent has content,
                            // including when it parsed as false.
                            bodyOptions.IncludeText = true;
                            break;
                        case "BodyType":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            bodyOptions.BodyType =
                                BodyTypeResponseTypeParser.ParseBodyTypeResponseType(
                                    value);
                            // Truncate becomes true for any non-empty BodyType, whichever body
                            // type was parsed.
                            bodyOptions.Truncate = true;
                            break;
                        case "FilterHtmlContent":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            // The same Convert.ToBoolean rules apply, and RemoveSignature is then
                            // set to true regardless of the parsed value.
                            bodyOptions.IncludeInline = System.Convert.ToBoolean(
                                value: value);
                            bodyOptions.RemoveSignature = true;
                            break;
                        case "AdditionalProperties":
                            {
                                // ReadSubtree returns a reader limited to AdditionalProperties and
                                // its descendants. The inner while loop drives that reader through
                                // HasMoreContent and AdvanceReader.
                                XmlReader propertiesReader = reader.ReadSubtree();
                                // A new list is built for each AdditionalProperties element, so a
                                // second such element replaces Items instead of adding to it.
                                List<PropertyPath> list = new List<PropertyPath>();
                                while (HasMoreContent(
                                        propertiesReader))
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        // Only the three field-URI names are handled; any other
                                        // child adds nothing to the list.
                                        switch (propertiesReader.LocalName)
                                        {
                                            case "IndexedFieldURI":
                                                indexedFieldReader = IndexedFieldReader.GetInstance(
                                                    "IndexedFieldURI");
                                                // If the returned object is not a PropertyPath, the
                                                // explicit cast throws InvalidCastException. A null
                                                // result passes the cast and is added as a null
                                                // entry.
                                                list.Add(
                                                    item: (PropertyPath)indexedFieldReader.CreateAndRead(
                                                        propertiesReader.ReadSubtree()));
                                                SkipAttributesOfElement(
                                                    reader,
                                                    "IndexedFieldURI");
                                                break;
                                            case "ExtendedFieldURI":
                                                propertyIdentifierReader = PropertyIdentifierReader.GetOrCreate(
                                                    "ExtendedFieldURI");
                                                list.Add(
                                                    item: (PropertyPath)propertyIdentifierReader.CreateAndRead(
                                                        propertiesReader.ReadSubtree()));
                                                SkipAttributesOfElement(
                                                    reader,
                                                    "ExtendedFieldURI");
                                                break;
                                            case "FieldURI":
                                                unindexedFieldReader = UnindexedFieldReader.GetInstance(
                                                    "FieldURI");
                                                list.Add(
                                                    item: (PropertyPath)unindexedFieldReader.CreateAndRead(
                                                        propertiesReader.ReadSubtree()));
                                                SkipAttributesOfElement(
                                                    reader,
                                                    "FieldURI");
                                                break;
                                        }
                                    }
                                    // AdvanceReader is called after every node of the inner
                                    // reader, whether or not the node was handled.
                                    AdvanceReader(
                                        propertiesReader);
                                }
                                // When no recognised child is present, Items becomes an empty
                                // array rather than null.
                                bodyOptions.Items = list.ToArray();
                                break;
                            }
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
