using System;

namespace AlsaVia.Security
{
	/// <summary>
	/// The class holds information about content of CMS enveloped data message.
	/// </summary>
	/// 
	/// <remarks><para>The class is designed to group enveloped data information such as
	/// content type and inner cnontent.</para></remarks>
	public class EnvelopedContentInfo
	{
		// Members
		//

		private readonly ObjectIdentifier contentType;

		// encrypted inner content
		private byte[] content;


		// Constructors
		//

		/// <summary>
		/// Creates new instance of the class.
		/// </summary>
		/// 
		/// <param name="content">Inner content to encrypt.</param>
		public EnvelopedContentInfo( byte[] content )
			: this( new ObjectIdentifier( "1.2.840.113549.1.7.1" ), content )
		{
		}

		/// <summary>
		/// Creates new instance of the class.
		/// </summary>
		/// 
		/// <param name="contentType">Content type to encrypt.</param>
		/// <param name="content">Inner content to encrypt.</param>
		/// 
		/// <exception cref="ArgumentNullException">Thrown if content type or inner content is <see langword="null"/>.</exception>
		public EnvelopedContentInfo( ObjectIdentifier contentType, byte[] content )
		{
			if ( contentType == null )
			{
				throw new ArgumentNullException( "contentType" );
			}
			if ( content == null )
			{
				throw new ArgumentNullException( "content" );
			}

			// Both values are kept by reference; the byte array is not copied.
			this.contentType = contentType;
			this.content = content;
		}


		// Properties
		//

		/// <summary>
		/// Gets content type of the enveloped data.
		/// </summary>
		/// 
		/// <remarks>The property gets content type that is used to create enveloped data object. The content
		/// type is specified as object identifier.</remarks>
		public ObjectIdentifier ContentType
		{
			get { return this.contentType; }
		}

		/// <summary>
		/// Gets enveloped inner content.
		/// </summary>
		/// 
		/// <remarks>The property gets current state of encrypted content (which may be null if the content
		/// is not encrypted yet).</remarks>
		public byte[] Content
		{
			get { return this.content; }
		}


		/// <summary>
		/// Replaces the content; the public constructors reject null but this method does not
		/// check.
		/// </summary>
		internal void SetContent( byte[] content )
		{
			this.content = content;
		}
	}
}
