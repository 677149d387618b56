/*
 * Ia5StringCollection is an ASN.1 sequence of IA5 strings, each wrapped in a context tag. Decoding
 * adds an entry for each allowed tag it meets, AddEntry adds entries when building, and GetStrings
 * filters the entries by tag.
 */
using System;
using System.Collections;
using System.Text;

namespace AlsaVia.Security
{
    internal class Ia5StringCollection : CryptographicCollection, IAsn1Component
    {
        internal Ia5StringCollection()
            : base(Asn1Type.Sequence)
        {
        }

        IAsn1Component IAsn1Component.StartConstructed(Asn1Type type, bool constructed, int tag)
        {
            IAsn1Component entry;

            switch (tag)
            {
                // Only these three tags produce an entry. Each becomes a tag number 65536 lower,
                // so 65537 becomes 1, 65538 becomes 2 and 65542 becomes 6. Any other tag returns
                // null.
                case 65537:
                case 65538:
                case 65542:
                    {
                        entry = new Asn1Tagged(new Asn1String(), tag - 65536, Asn1Type.IA5String);
                        AddItem(entry);
                        return entry;
                    }
            }

            return null;
        }

        public void AddEntry(string value, AttributeKind kind)
        {
            // Encodes the value as ASCII, which turns non-ASCII characters into '?'. Unlike
            // decoding, the tag is (int)kind used as it is.
            AddItem(new Asn1Tagged(new Asn1String(Asn1Type.IA5String, Encoding.ASCII.GetBytes(value)), (int)kind, Asn1Type.IA5String));
        }

        /// <summary>
        /// Collects, in collection order, the text of every entry whose tag equals (int)kind. It
        /// returns an empty array when there is no match, and assumes every item is an Asn1Tagged
        /// that wraps an Asn1String.
        /// </summary>
        public string[] GetStrings(AttributeKind kind)
        {
            int val = (int)kind;
            ArrayList arrayList = new ArrayList();
            foreach (Asn1Tagged tag in this)
            {
                Int32 num = (Int32)tag.Tag;
                if (num.Equals(val))
                {
                    arrayList.Add(((Asn1String)tag.Component).Text);
                }
            }
            return (string[])arrayList.ToArray(typeof(string));
        }
    }
}
