/*
 * Holds an attachment id and an optional change key as one CompositeId, built once in the
 * constructor and read-only afterwards. Value and ChangeKey return its dashed forms, and
 * GetNativeValue and GetNativeChangeKey return its encoded forms. String conversion and ToString
 * both go through Value, and converting from a string uses the one-argument constructor, so the
 * change key is null.
 */
namespace AlsaVia.Net
{
    using System;

    public class MsExchangeAttachmentId
    {
        private readonly CompositeId compositeId;

        public MsExchangeAttachmentId(string id) : this(id, null)
        {
        }

        public MsExchangeAttachmentId(string id, string changeKey)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id", "Id cannot be null.");
            }
            try
            {
                // Any FormatException from parsing either part surfaces as ArgumentException, with
                // the original as the inner exception.
                this.compositeId = new CompositeId(id, changeKey);
            }
            catch (FormatException exception)
            {
                throw new ArgumentException("Id or change key has invalid value.", exception);
            }
        }

        public string GetNativeValue()
        {
            return this.compositeId.EncodedId;
        }

        public string GetNativeChangeKey()
        {
            return this.compositeId.EncodedChangeKey;
        }

        public static implicit operator string(MsExchangeAttachmentId value)
        {
            return value.Value;
        }

        public static implicit operator MsExchangeAttachmentId(string value)
        {
            return new MsExchangeAttachmentId(value);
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
