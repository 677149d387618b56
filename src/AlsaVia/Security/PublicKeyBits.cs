namespace AlsaVia.Security
{
	using System;
	using System.Security.Cryptography;

	/// <summary>
	/// A wrapper class over a <see cref="System.Byte">System.Byte[]</see>
	/// that enables us to perform DER encoding of it as a tagged octet string.
	/// </summary>
	internal class PublicKeyBits : IAsn1Component
	{
		#region Class Variables

		/// <summary>
		/// Stays null until decoding or the octets constructor sets it. Bytes then returns null.
		/// </summary>
		private Asn1OctetString extensionData;

		#endregion Class Variables
		#region Class Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PublicKeyBits">PublicKeyBits</see> class.
		/// </summary>
		/// <param name="octets">octets.</param>
		public PublicKeyBits(byte[] octets) 
		{
			this.extensionData = new Asn1OctetString(octets);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PublicKeyBits">PublicKeyBits</see> class.
		/// </summary>
		internal PublicKeyBits() 
		{
		}

		#endregion Class Constructors
		#region Class Properties

		/// <summary>
		/// Gets the raw data.
		/// </summary>
		/// <value>
		/// An array of bytes containing the raw data.
		/// </value>
		public byte[] Bytes 
		{
			get 
			{
				return this.extensionData != null ? this.extensionData.Octets : null;
			}
		}

		#endregion Class Properties
		#region Class Functions

		void IAsn1Component.Start(Asn1Type tagContext, bool tagConstructed, int tagNumber)
		{
			Asn1Encoder.VerifyTag(Asn1Type.Sequence, tagContext, tagConstructed);
		}

		/// <summary>
		/// Only tag number 65536 is handled. The returned wrapper with context tag 0 fills
		/// extensionData, mirroring how Encode writes it. Any other child returns null.
		/// </summary>
		IAsn1Component IAsn1Component.StartConstructed(Asn1Type tagContext, bool tagConstructed, int tagNumber) 
		{
			switch (tagNumber) 
			{
				case 65536:
					this.extensionData = new Asn1OctetString();
					return new Asn1Tagged(this.extensionData, 0, Asn1Type.OctetString);
				default:
					return null;
			}
		}

		void IAsn1Component.WriteContent(byte[] octets, int offset, int length)
		{
		}

		void IAsn1Component.Finish() 
		{
		}

		void IAsn1Component.Encode(Asn1Writer asn1Stream)
		{
			// Writes a one-element SEQUENCE holding the octets under context tag 0, so the shape
			// read back matches StartConstructed.
			asn1Stream.WriteSequence(new IAsn1Component [1] {new Asn1Tagged(this.extensionData, 0, Asn1Type.OctetString)});
		}
		#endregion Class Functions
	}
}
