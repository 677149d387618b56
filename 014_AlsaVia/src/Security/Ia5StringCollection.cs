using System;
using System.Collections;

namespace AlsaVia.Security
{
    /// <summary>
    /// Sequence of tagged IA5 strings, each carrying the attribute kind as its tag number.
    /// </summary>
    internal class Ia5StringCollection : CryptographicCollection, IAsn1Component
    {
        internal Ia5StringCollection()
            : base(Asn1Type.Sequence)
        {
        }

        IAsn1Component IAsn1Component.GetChild(Asn1Type type, bool constructed, int tag)
        {
            IAsn1Component entry;

            // Only context tags 1, 2 and 6 are accepted; parse tags are offset by 65536, so 65537
            // is stored as tag 1. Any other tag yields null.
            switch (tag)
            {
                case 65537:
                case 65538:
                case 65542:
                    {
                        entry = new TaggedElement(new Ia5StringElement(), tag - 65536, Asn1Type.IA5String);
                        method_2(entry);
                        return entry;
                    }
            }

            return null;
        }

        public void AddEntry(string value, AttributeKind kind)
        {
            // The value is converted with the ASCII map; a null value is not checked here.
            method_2(new TaggedElement(new Ia5StringElement(Asn1Type.IA5String, CharMap.ASCII.GetBytes(value)), (int)kind, Asn1Type.IA5String));
        }

        /// <summary>
        /// Returns every string whose tag equals the kind, in stored order; the result is empty,
        /// not null, when none match.
        /// </summary>
        public string[] GetStrings(AttributeKind kind)
        {
            int val = (int)kind;
            ArrayList arrayList = new ArrayList();
            foreach (TaggedElement tag in this)
            {
                Int32 num = (Int32)tag.Int32_0;
                if (num.Equals(val))
                {
                    arrayList.Add(((Ia5StringElement)tag.Interface1_0).String_0);
                }
            }
            return (string[])arrayList.ToArray(typeof(string));
        }
    }
}
