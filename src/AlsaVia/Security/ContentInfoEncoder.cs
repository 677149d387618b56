/*
 * Reads and writes an ASN.1 SEQUENCE that pairs a content-type object identifier with content
 * wrapped in explicit tag 0. While parsing, the object identifier element is decoded into
 * contentTypeId, and the content element is checked against an expected type or given an encoder
 * from CreateInnerEncoder. Finish rejects input that had no content element, and WriteTo emits the
 * pair in the same order.
 */
using System.Security.Cryptography;

namespace AlsaVia.Security
{
	/// <summary>
	/// Base class for content info encoding: not meant to be used by users
	/// </summary>
	internal class ContentInfoEncoder : IAsn1Component
	{
		#region members
		/// <summary>
		/// Created empty by the parsing constructor, then filled when the element with tag 0 is
		/// decoded into it.
		/// </summary>
		private readonly Asn1ObjectIdentifier contentTypeId;
		private IAsn1Component content;
		private readonly bool skipContent;
		/// <summary>
		/// Null after the skipContent constructor, so the content encoder then comes from
		/// CreateInnerEncoder.
		/// </summary>
		private readonly ObjectIdentifier expectedContentType;
		private bool contentFound;
		#endregion
		#region constructors
		internal ContentInfoEncoder (bool skipContent)
		{
			this.skipContent = skipContent;
			contentTypeId = new Asn1ObjectIdentifier ();
		}

		
		internal ContentInfoEncoder (IAsn1Component content, ObjectIdentifier contentType)
		{
			contentTypeId = new Asn1ObjectIdentifier (contentType);
			expectedContentType = contentType;
			this.content = content;
		}
		#endregion
		#region properties
		public ObjectIdentifier ContentType {
			get { 
				return contentTypeId.Oid; 
			}
		}
		#endregion
		#region virtual methods
		/// <summary>
		/// The base returns null; subclasses override this to supply the component that receives
		/// the content when no content type was fixed at construction.
		/// </summary>
		protected virtual IAsn1Component CreateInnerEncoder ()
		{
			return null;
		}
		#endregion
		#region IAsn1Component members
		
		void IAsn1Component.Start (Asn1Type type, bool constructed, int tag)
		{
			Asn1Encoder.CheckType (Asn1Type.Sequence, type, constructed);
		}

		
		IAsn1Component IAsn1Component.StartConstructed (Asn1Type type, bool constructed, int tag)
		{
			int i = tag;
			switch (i) {
				case 65536:
					contentFound = true;
					if (expectedContentType == null) {
						// Returning null leaves the content undecoded, but contentFound is already
						// set, so Finish still passes.
						if (skipContent)
							return null;
						content = CreateInnerEncoder ();
					} else {
						// contentTypeId now holds the decoded identifier rather than the
						// constructor's value, so a mismatched input type throws here.
						if (expectedContentType.Value != contentTypeId.Oid.Value)
							throw new CryptographicException ("Unexpected content type.");
					}
					return new ExplicitTaggedElement (content, 0);
				case 0:
					return contentTypeId;
			}
			return null;
		}

		
		void IAsn1Component.WriteContent (byte[] data, int offset, int count)
		{}

		
		void IAsn1Component.Finish ()
		{
			// Reached only after the whole sequence is read; a sequence holding just the
			// identifier fails here.
			if (!contentFound)
				throw new CryptographicException ("Content was not found.");
		}

		
		void IAsn1Component.WriteTo (Asn1Writer writer)
		{
			Asn1Writer target = writer;
			IAsn1Component[] items = new IAsn1Component[2];
			items [0] = contentTypeId;
			items [1] = new ExplicitTaggedElement (content, 0);
			target.WriteSequence (items);
		}
		#endregion	
	}
}
