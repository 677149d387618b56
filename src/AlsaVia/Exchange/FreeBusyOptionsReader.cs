/*
 * Fills a FreeBusyQuery from an options element. TimeWindow is handed, as its own subtree, to a
 * DurationReader whose result becomes Window. MergedFreeBusyIntervalInMinutes is converted to an
 * int for Interval, and RequestedView is parsed through FreeBusyViewTypeParser. Each of the last
 * two also sets a companion boolean to true once it has content, so the query records that the
 * value was read.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="FreeBusyOptionsReader"/>
    /// </summary>
    internal class FreeBusyOptionsReader : ElementReader<
            FreeBusyQuery>
    {

        #region Змінні, Константи

        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private DurationReader durationReader;

        /// <summary>
        /// Passes the name to the base class; durationReader is filled only when a TimeWindow child
        /// is met.
        /// </summary>
        public FreeBusyOptionsReader(
            string name)
            : base(name)
        {
        }

        #endregion

        #region Методи, Функції

        /// <summary>
        /// Reuses the reader the registry returns for this name; a new one is created and
        /// registered only on a null lookup.
        /// </summary>
        public static FreeBusyOptionsReader GetOrCreate(
            string name)
        {
            FreeBusyOptionsReader @class = ElementObjectRegistry.FindElement<FreeBusyOptionsReader>(
                name);
            if (@class == null)
            {
                @class = new FreeBusyOptionsReader(
                    name);
                ElementObjectRegistry.RegisterElement(
                    @class);
            }

            return @class;
        }

        public override void ReadContent(
            XmlReader reader,
            FreeBusyQuery query)
        {
            // The extra advance before the loop depends on ReadUntilElement returning true.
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
                        case "TimeWindow":
                            // DurationReader is obtained through its Create method, not
                            // GetOrCreate, and the field holds the latest one. It reads the whole
                            // TimeWindow subtree before SkipAttributesOfElement is called on the
                            // outer reader.
                            durationReader =
                                DurationReader.Create(
                                    "TimeWindow");
                            query.Window = durationReader.CreateAndRead(
                                reader.ReadSubtree());
                            SkipAttributesOfElement(
                                reader,
                                "TimeWindow");
                            break;
                        case "MergedFreeBusyIntervalInMinutes":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            // Convert.ToInt32 allows surrounding whitespace and a sign, so "30"
                            // gives 30. "abc", or the empty value from a non-self-closing empty
                            // element, throws FormatException, and "3000000000" throws
                            // OverflowException.
                            query.Interval = Convert.ToInt32(
                                value: value);
                            // MergeSlots becomes true whenever an interval was read, even when the
                            // interval is 0.
                            query.MergeSlots = true;
                            break;
                        case "RequestedView":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            query.ViewType =
                                FreeBusyViewTypeParser.ParseFreeBusyViewType(
                                    value);
                            // IncludeDetails is set to true whenever RequestedView has content,
                            // whichever view type was parsed.
                            query.IncludeDetails = true;
                            break;
                    }
                }

                // The reader advances only when HasElementName is true; otherwise the loop
                // condition sees the node as it stands.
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
