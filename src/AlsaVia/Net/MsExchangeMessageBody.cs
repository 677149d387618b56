using System;
using System.Linq;

namespace AlsaVia.Net
{
	/// <summary>
	/// Microsoft Exchange message body.
	/// </summary>
	public class MsExchangeMessageBody
	{
		private string content;

		private MsExchangeBodyFormat format;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:AlsaVia.Net.MsExchangeMessageBody" /> class.
		/// </summary>
		/// <param name="content">Content.</param>
		/// <param name="format"><see cref="T:AlsaVia.Net.MsExchangeBodyFormat" />.</param>
		public MsExchangeMessageBody(string content, MsExchangeBodyFormat format)
		{
			this.Content = content;
			this.Format = format;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:AlsaVia.Net.MsExchangeMessageBody" /> class.
		/// </summary>
		/// <param name="content">Content.</param>
		public MsExchangeMessageBody(string content)
		{
			this.Content = content;
			this.Format = MsExchangeBodyFormat.Text;
		}

		/// <summary>
		/// Gets or sets the content.
		/// </summary>
		/// <value>The content.</value>
		public string Content
		{
			get
			{
				return this.content;
			}
			private set
			{
				this.content = value;
			}
		}

		/// <summary>
		/// Gets or sets the format.
		/// </summary>
		/// <value>The format.</value>
		public MsExchangeBodyFormat Format
		{
			get
			{
				return this.format;
			}
			private set
			{
				this.format = value;
			}
		}

		/// <summary>
		/// Performs an implicit conversion from <see cref="System.String"/> to <see cref="MsExchangeMessageBody"/>.
		/// </summary>
		/// <param name="content">Content.</param>
		/// <returns>An instance of <see cref="MsExchangeMessageBody"/>.</returns>
		public static implicit operator MsExchangeMessageBody(string content)
		{
			// A null string gives a body whose Content is null, not a null body.
			return new MsExchangeMessageBody(content);
		}
	}
}
