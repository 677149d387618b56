/*
 * Fills a SecondaryAddress by handing each element or attribute node to a DirectoryObjectIdReader,
 * which sets Address and Label. The call compiles only because SecondaryAddress converts
 * implicitly to DirectoryLabel. WrappedDirectoryObjectIdReader fetches its inner reader with the
 * same GetOrCreate(null) call.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="NestedDirectoryObjectIdReader"/>
    /// </summary>
    internal class NestedDirectoryObjectIdReader : ElementReader<SecondaryAddress>
    {

        #region Змінні, Константи

        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private DirectoryObjectIdReader directoryObjectIdReader;

        /// <summary>
        /// The inner reader is fetched once, under a null name, while the wrapper is constructed.
        /// ReadContent can therefore use it without checking for null.
        /// </summary>
        public NestedDirectoryObjectIdReader(
            string name) : base(name)
        {
            directoryObjectIdReader = DirectoryObjectIdReader.GetOrCreate(
                null);
        }

        #endregion

        #region Методи, Функції

        public static NestedDirectoryObjectIdReader GetOrCreate(
            string name)
        {
            NestedDirectoryObjectIdReader @class = ElementObjectRegistry.FindElement<NestedDirectoryObjectIdReader>(
                name);
            if (@class == null)
            {
                @class = new NestedDirectoryObjectIdReader(
                    name);
                ElementObjectRegistry.RegisterElement(
                    @class);
            }

            return @class;
        }

        public override void ReadContent(
            XmlReader reader,
            SecondaryAddress secondaryAddress)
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
                    // The inner ReadContent runs its own do-while on the same reader object. On
                    // return the reader stands wherever that loop stopped, and this loop continues
                    // from there.
                    directoryObjectIdReader.ReadContent(
                        reader,
                        secondaryAddress);
                }

                // This loop advances only when its own HasElementName is true, and then checks
                // CanReadElement.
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
