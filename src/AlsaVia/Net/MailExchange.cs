/*
 * Holds one mail exchanger host name with its preference value, and orders exchangers by that
 * value.
 */
using System;
using System.Globalization;

namespace AlsaVia.Net
{
    internal class MailExchange : IComparable
    {
        int preference;
        string exchange;

        public MailExchange(int preference, string exchange)
        {
            if (exchange == null)
                throw new ArgumentNullException("exchange");

            this.preference = preference;
            this.exchange = exchange;
        }

        public int Preference
        {
            get
            {
                return preference;
            }
        }

        public string Exchange
        {
            get
            {
                return exchange;
            }
        }

        public override string ToString()
        {
            // Produces text such as "host (10)".
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", exchange, preference);
        }

        /// <summary>
        /// An ascending sort puts lower preferences first: 10 against 20 gives a negative result. A
        /// null or non-MailExchange argument also yields -1, so this record sorts before it.
        /// </summary>
        public int CompareTo(object obj)
        {
            MailExchange otherRecord = obj as MailExchange;

            if (otherRecord == null)
                return -1;

            return this.preference.CompareTo(otherRecord.Preference);
        }
    }
}
