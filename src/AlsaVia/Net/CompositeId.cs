/*
 * Holds one item identifier and an optional change key in two text forms, Base64 and a
 * dash-terminated form made with Base32Codec, and converts whichever form it is given into the
 * other once, in the constructor. A trailing '-' on the input selects the dashed form; any other
 * text is read as Base64. The four resulting strings never change after construction and are
 * exposed read-only, and ToString yields the dashed ID.
 */
using System;

namespace AlsaVia.Net {
    internal class CompositeId {
        private readonly string dashedId; // Id (with ending '-') 
        private readonly string dashedChangeKey; // Change Key (with ending '-')
        private readonly string encodedId; // Id in Base64 (no ending '-')
        private readonly string encodedChangeKey; // Change Key in Base64 (no ending '-')

        internal CompositeId(string id, string changeKey) {
            if (id == null) {
                throw new ArgumentNullException("id");
            }

            if (id.Length == 0) {
                throw new ArgumentException("ID cannot be empty.", "id");
            }

            if (id.Equals("-", StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException("ID does not have a valid value.", "id");
            }

            if (changeKey != null) {
                if (changeKey.Length == 0) {
                    throw new ArgumentException("Change key cannot be empty.", "changeKey");
                }

                if (changeKey.Equals("-", StringComparison.OrdinalIgnoreCase)) {
                    throw new ArgumentException("Change key does not have a valid value.", "changeKey");
                }
            }

            // A null change key borrows the ID's format, so an ID given alone never trips the
            // mismatch check; "abc-" with "xyz" throws because one value is dashed and the other
            // is not.
            bool isBase64Id = !(id.EndsWith("-", StringComparison.OrdinalIgnoreCase));
            bool isBase64ChangeKey = (changeKey != null) ? !(changeKey.EndsWith("-", StringComparison.OrdinalIgnoreCase)) : isBase64Id;

            if (isBase64Id != isBase64ChangeKey) {
                throw new ArgumentException("ID and Change key value mismatched.");
            }

            byte[] DecodedRemoteId;
            byte[] DecodedChangeKey;

            if (isBase64Id) {
                encodedId = id;
                encodedChangeKey = changeKey;

                // Convert.FromBase64String throws FormatException when the text is not valid
                // Base64, so any value without a trailing '-' must be real Base64.
                DecodedRemoteId = Convert.FromBase64String(id);
                DecodedChangeKey = null;

                if (changeKey != null) {
                    DecodedChangeKey = Convert.FromBase64String(changeKey);
                }

                // The dashed form is the Base32Codec text of the decoded bytes with one '-'
                // appended, which the other branch strips again on input.
                dashedId = string.Format("{0}-", Base32Codec.EncodeBase32(DecodedRemoteId, Base32Codec.Base32Options.None));
                dashedChangeKey = (changeKey != null) ? string.Format("{0}-", Base32Codec.EncodeBase32(DecodedChangeKey, Base32Codec.Base32Options.AllowNull)) : null;
            } else {
                dashedId = id;
                dashedChangeKey = changeKey;

                // TrimEnd removes every trailing '-', so "ABC--" is decoded from "ABC".
                DecodedRemoteId = Base32Codec.DecodeBase32(id.TrimEnd(new char[] { '-' }), Base32Codec.Base32Options.AllowNull);
                encodedId = Convert.ToBase64String(DecodedRemoteId);

                if (changeKey != null) {
                    DecodedChangeKey = Base32Codec.DecodeBase32(changeKey.TrimEnd(new char[] { '-' }), Base32Codec.Base32Options.AllowNull);

                    // If the decoder returns null for the change key, EncodedChangeKey stays null
                    // while DashedChangeKey keeps the caller's text.
                    if (DecodedChangeKey != null) {
                        encodedChangeKey = Convert.ToBase64String(DecodedChangeKey);
                    }
                }
            }
        }

        public string DashedId {
            get { return dashedId; }
        }

        public string DashedChangeKey {
            get { return dashedChangeKey; }
        }

        public string EncodedId {
            get { return encodedId; }
        }

        public string EncodedChangeKey {
            get { return encodedChangeKey; }
        }

        public override string ToString() {
            return dashedId;
        }
    }
}
