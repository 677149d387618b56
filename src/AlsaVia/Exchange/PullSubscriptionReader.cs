/*
 * Reads a pull subscription element into a PollSubscription. Timeout is converted to an int and
 * stored in Frequency. Every other element or attribute is handed, on the same reader, to a
 * SubscriptionBaseReader fetched under a null name, which fills the folder, event-type, Watermark
 * and SubscribeToAllFolders properties. That hand-off compiles only because PollSubscription
 * converts implicitly to SubscriptionBase.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="PullSubscriptionReader"/>
    /// </summary>
    internal class PullSubscriptionReader : ElementReader<PollSubscription>
    {

        #region Змінні, Константи

        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private SubscriptionBaseReader subscriptionBaseReader;

        /// <summary>
        /// The base reader is fetched once at construction, under a null name, so ReadContent can
        /// call it directly.
        /// </summary>
        public PullSubscriptionReader(
            string name) : base(name)
        {
            subscriptionBaseReader = SubscriptionBaseReader.GetOrCreate(
                null);
        }

        #endregion

        #region Методи, Функції

        /// <summary>
        /// Returns the registered reader for this name, or creates and registers one when the
        /// lookup returns null.
        /// </summary>
        public static PullSubscriptionReader GetOrCreate(
            string name)
        {
            PullSubscriptionReader @class = ElementObjectRegistry.FindElement<PullSubscriptionReader>(
                name);
            if (@class == null)
            {
                @class = new PullSubscriptionReader(
                    name);
                ElementObjectRegistry.RegisterElement(
                    @class);
            }

            return @class;
        }

        public override void ReadContent(
            XmlReader reader,
            PollSubscription subscription)
        {
            // The reader is advanced once before the loop only when ReadUntilElement is true.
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
                    var localName = reader.LocalName;
                    string value;
                    if (localName == "Timeout")
                    {
                        // A self-closing <Timeout/> leaves Frequency unchanged. Convert.ToInt32
                        // turns "30" into 30, and the empty value from <Timeout></Timeout> throws
                        // FormatException.
                        if (!reader.IsEmptyElement)
                        {
                            reader.Read();
                            value = reader.Value;
                            subscription.Frequency = Convert.ToInt32(
                                value: value);
                        }
                    }
                    else
                    {
                        // Any other name, known or not, triggers the base reader's full loop. That
                        // loop consumes nodes on the shared reader, and this loop resumes from
                        // wherever it stopped.
                        subscriptionBaseReader.ReadSubscriptionProperties(
                            reader,
                            subscription);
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
