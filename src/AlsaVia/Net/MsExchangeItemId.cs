/*
 * Wraps an item id and an optional change key in a CompositeId fixed at construction, rejecting a
 * null id and turning a FormatException from parsing into ArgumentException. Value, ChangeKey,
 * string conversion and ToString expose the dashed forms, while GetNativeValue and
 * GetNativeChangeKey expose the encoded ones.
 */
namespace AlsaVia.Net
{
    using System;

    public class MsExchangeItemId
    {
        private readonly CompositeId compositeId;

        public MsExchangeItemId(string id) : this(id, null)
        {
        }

        public MsExchangeItemId(string id, string changeKey)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id", "Id cannot be null.");
            }
            try
            {
                this.compositeId = new CompositeId(id, changeKey);
            }
            catch (FormatException exception)
            {
                throw new ArgumentException("Id or change key has invalid value.", exception);
            }
        }

        /// <summary>
        /// Builds a copy of an existing id by taking its compositeId directly, skipping the null
        /// check and parsing done by the public constructor.
        /// </summary>
        internal MsExchangeItemId(MsExchangeItemId other)
        {
            this.compositeId = other.compositeId;
        }

        public string GetNativeValue()
        {
            return this.compositeId.EncodedId;
        }

        public string GetNativeChangeKey()
        {
            return this.compositeId.EncodedChangeKey;
        }

        public static implicit operator string(MsExchangeItemId value)
        {
            return value.Value;
        }

        /// <summary>
        /// Converting from a string passes no change key.
        /// </summary>
        public static implicit operator MsExchangeItemId(string value)
        {
            return new MsExchangeItemId(value);
        }

        public override string ToString()
        {
            return this;
        }

        public string Value
        {
            get
            {
                return this.compositeId.DashedId;
            }
        }

        public string ChangeKey
        {
            get
            {
                return this.compositeId.DashedChangeKey;
            }
        }
    }
}
