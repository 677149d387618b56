/*
 * Fills a PrimaryAddress by passing each element or attribute node to a DirectoryObjectIdReader,
 * which sets Address and Label. The call compiles only because PrimaryAddress converts implicitly
 * to DirectoryLabel. NestedDirectoryObjectIdReader fetches its inner reader with the same
 * GetOrCreate(null) call.
 */
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="WrappedDirectoryObjectIdReader"/>
    /// </summary>
    internal class WrappedDirectoryObjectIdReader : ElementReader<PrimaryAddress>
    {

        #region Змінні, Константи

        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private DirectoryObjectIdReader directoryObjectIdReader;

        /// <summary>
        /// Fetches the inner reader once at construction, under a null name, so ReadContent can use
        /// it without a null check.
        /// </summary>
        public WrappedDirectoryObjectIdReader(
            string name) : base(name)
        {
            directoryObjectIdReader = DirectoryObjectIdReader.GetOrCreate(
                null);
        }

        #endregion

        #region Методи, Функції

        /// <summary>
        /// Looks up the name in the registry first and builds and registers a new reader only when
        /// nothing is found.
        /// </summary>
        public static WrappedDirectoryObjectIdReader GetOrCreate(
            string name)
        {
            WrappedDirectoryObjectIdReader @class = ElementObjectRegistry.FindElement<WrappedDirectoryObjectIdReader>(
                name);
            if (@class == null)
            {
                @class = new WrappedDirectoryObjectIdReader(
                    name);
                ElementObjectRegistry.RegisterElement(
                    @class);
            }

            return @class;
        }

        public override void ReadContent(
            XmlReader reader,
            PrimaryAddress primaryAddress)
        {
            // The extra advance before the loop happens only when ReadUntilElement returns true.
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
                    // The inner ReadContent runs a full loop on the same reader object. This loop
                    // then resumes from wherever that loop left the reader.
                    directoryObjectIdReader.ReadContent(
                        reader,
                        primaryAddress);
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
