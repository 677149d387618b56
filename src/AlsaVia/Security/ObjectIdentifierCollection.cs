namespace AlsaVia.Security
{
	using System;
	using System.Security.Cryptography;

	/// <summary>
	/// A collection of <see cref="ObjectIdentifier">ObjectIdentifier</see> objects
	/// that enables us to perform DER encoding of the sequence.
	/// </summary>
	internal class ObjectIdentifierCollection : CryptographicCollection, IAsn1Component
	{
		/// <summary>
		/// The base is created with the Sequence type, matching a SEQUENCE OF object identifiers.
		/// </summary>
		internal ObjectIdentifierCollection() : base(Asn1Type.Sequence)
		{
		}

		/// <summary>
		/// Every constructed child is taken as an object identifier, whatever its tag number. It is
		/// appended in the order read, so the list keeps input order.
		/// </summary>
		IAsn1Component IAsn1Component.StartConstructed(Asn1Type tagContext, bool tagConstructed, int tagNumber)
		{
			IAsn1Component value = new Asn1ObjectIdentifier();
			this.AddItem(value);
			return value;
		}

		#region Class Properties

		/// <summary>
		/// Gets or sets the object identifier at the specified 0-based index.
		/// </summary>
		/// <value>
		/// The <see cref="ObjectIdentifier">ObjectIdentifier</see> at the specified 0-based index.
		/// </value>
		/// <exception cref="System.ArgumentNullException">value is a null reference.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">index is negative or greater than the index of
		/// the last element.</exception>
		public ObjectIdentifier this[int index] 
		{
			get 
			{
				// Items are held as Asn1ObjectIdentifier wrappers, and the getter unwraps the Oid.
				return ((Asn1ObjectIdentifier) base[index]).Oid;
			}
			set 
			{
				if (value == null) 
				{
					throw new ArgumentNullException("value");
				}

				// Null is rejected above, so no stored wrapper is built from a null identifier.
				// The old item at the index is replaced.
				base[index] = new Asn1ObjectIdentifier(value);
			}
		}

		#endregion Class Properties
		#region Class Functions
		/// <summary>
		/// Adds a <see cref="ObjectIdentifier">ObjectIdentifier</see> object to the end of the collection.
		/// </summary>
		/// <param name="oid">The object identifier to be added to the end of the collection.</param>
		/// <exception cref="System.ArgumentNullException">oid is null.</exception>
		public void Add(ObjectIdentifier oid) 
		{
			if (oid == null) 
			{
				throw new ArgumentNullException("oid");
			}

			this.AddItem(new Asn1ObjectIdentifier(oid));
		}

		#endregion Class Functions
	}
}
