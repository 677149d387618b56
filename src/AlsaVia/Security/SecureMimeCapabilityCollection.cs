/*
 * SecureMimeCapabilityCollection is a public, typed ASN.1 SEQUENCE of SecureMimeCapability items
 * built on CryptographicCollection. When decoding, GetChild makes a new item for each child and
 * adds it through method_2. The public API reaches items by index or OID string, and adds or
 * removes them through method_2 and method_3 after rejecting null.
 */
using System;
using System.Collections;

namespace AlsaVia.Security
{
    public class SecureMimeCapabilityCollection : CryptographicCollection, IAsn1Component
    {
        internal SecureMimeCapabilityCollection()
            : base(Asn1Type.Sequence)
        {
        }

        /// <summary>
        /// The type and tag are ignored, so every child element becomes a SecureMimeCapability. It
        /// is added before the decoder fills it.
        /// </summary>
        IAsn1Component IAsn1Component.GetChild(Asn1Type type, bool constructed, int tag)
        {
            IAsn1Component result = new SecureMimeCapability();
            method_2(result);
            return result;
        }

        public SecureMimeCapability this[int index]
        {
            get
            {
                return (SecureMimeCapability)base[index];
            }
            set
            {
                // Null is rejected so that every stored item can be cast and read as a capability.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                base[index] = value;
            }
        }

        /// <summary>
        /// Linear search that returns the first item whose Oid.Value equals oid exactly and
        /// case-sensitively, or null when none does.
        /// </summary>
        public SecureMimeCapability this[string oid]
        {
            get
            {
                if (oid == null)
                {
                    throw new ArgumentNullException("oid");
                }
                IEnumerator enumerator = GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        SecureMimeCapability secureMimeCapability = (SecureMimeCapability)enumerator.Current;
                        if (secureMimeCapability.Oid.Value == oid)
                        {
                            return secureMimeCapability;
                        }
                    }
                }
                finally
                {
                    // The enumerator is disposed in every case, including the early return when a
                    // match is found.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                return null;
            }
        }

        public void Add(SecureMimeCapability capability)
        {
            if (capability == null)
            {
                throw new ArgumentNullException("capability");
            }
            method_2(capability);
        }

        public void Remove(SecureMimeCapability capability)
        {
            if (capability == null)
            {
                throw new ArgumentNullException("capability");
            }
            method_3(capability);
        }

        /// <summary>
        /// Gives callers a typed array overload and leaves the copy to the base collection.
        /// </summary>
        public void CopyTo(SecureMimeCapability[] array, int index)
        {
            base.CopyTo(array, index);
        }
    }
}
