/*
 * Reads a push subscription element into a PushSubscription. StatusFrequency, URL and CallerData
 * are handled here: StatusFrequency is converted to an int for RetryCount, URL text goes to
 * CallbackToken and CallerData text goes to CallbackUrl. Every other element or attribute falls to
 * the default case, which hands the same reader to a SubscriptionBaseReader fetched under a null
 * name. That hand-off relies on PushSubscription converting implicitly to SubscriptionBase.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    /// <summary>
    /// Створення об'єкта типу <see cref="PushSubscriptionReader"/>
    /// </summary>
    internal class PushSubscriptionReader : ElementReader<PushSubscription>
    {

        #region Змінні, Константи

        /// <summary>
        /// Об'єкт класу
        /// </summary>
        private SubscriptionBaseReader subscriptionBaseReader;

        /// <summary>
        /// Fetches the shared base reader at construction, under a null name, so the default case
        /// never meets a null field.
        /// </summary>
        public PushSubscriptionReader(
            string name) : base(name)
        {
            subscriptionBaseReader = SubscriptionBaseReader.GetOrCreate(
                null);
        }

        #endregion

        #region Методи, Функції

        /// <summary>
        /// Looks the name up in the registry first and builds and registers a new reader only on a
        /// null result.
        /// </summary>
        public static PushSubscriptionReader GetOrCreate(
            string name)
        {
            PushSubscriptionReader @class = ElementObjectRegistry.FindElement<PushSubscriptionReader>(
                name);
            if (@class == null)
            {
                @class = new PushSubscriptionReader(
                    name);
                ElementObjectRegistry.RegisterElement(
                    @class);
            }

            return @class;
        }

        public override void ReadContent(
            XmlReader reader,
            PushSubscription subscription)
        {
            // The reader is advanced before the loop only when ReadUntilElement returns true.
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
                        case "StatusFrequency":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            // Read moves to the first child, so
                            // <StatusFrequency>5</StatusFrequency> gives RetryCount 5. Non-numeric
                            // or empty text throws FormatException, and values beyond Int32 throw
                            // OverflowException.
                            reader.Read();
                            value = reader.Value;
                            subscription.RetryCount = Convert.ToInt32(
                                value: value);
                            break;
                        case "URL":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            // The URL element's text is stored in CallbackToken, and the
                            // CallerData case below stores into CallbackUrl; the cases fix these
                            // pairings.
                            subscription.CallbackToken = value;
                            break;
                        case "CallerData":
                            if (reader.IsEmptyElement)
                            {
                                break;
                            }
                            reader.Read();
                            value = reader.Value;
                            subscription.CallbackUrl = value;
                            break;
                        default:
                            // Unlisted names, including ones the base reader ignores, start that
                            // reader's own loop on the shared reader before this loop's advance
                            // step runs.
                            subscriptionBaseReader.ReadSubscriptionProperties(
                                reader,
                                subscription);
                            break;
                    }
                }

                // The reader advances only when HasElementName is true; CanReadElement then ends
                // or continues the loop.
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
