using System;

namespace AlsaVia.Net
{
	/// <summary>
    /// <para>Represents settings of an IMAP over SSL/TLS transport.</para>
	/// </summary>
	[Serializable]
    public class ImapSettings : SslSettings
	{
		private ImapOptions options;

		/// <summary>
		/// Not serialized, so a deserialized settings object always starts with a zero usage count.
		/// </summary>
		[NonSerialized]
		internal int usageCount;


		internal TlsParameters GetTlsParameters()
		{
			return ToParameters();
		}

		internal ImapOptions GetOptions()
		{
			return options;
		}

		internal void SetOptions(ImapOptions value)
		{
			options = value;
		}

		/// <summary>
		/// True only when every bit of the given flag is set.
		/// </summary>
		private bool HasOption(ImapOptions option)
		{
			return (options & option) == option;
		}

		/// <summary>
		/// Sets or clears only the given bits and leaves the other options untouched.
		/// </summary>
		private void SetOption(ImapOptions option, bool enabled)
		{
			if (enabled)
			{
				options |= option;
			}
			else
			{
				options &= ~option;
			}
		}

		/// <summary>
		/// Creates a new copy of a transport settings object.
		/// </summary>
		/// <returns>Cloned copy of settings.</returns>
		public ImapSettings Clone()
		{
			// MemberwiseClone copies the options flags too. The usage counter is reset so the copy
			// starts unused.
			ImapSettings copy = (ImapSettings)MemberwiseClone();
			copy.usageCount = 0;
			return copy;
		}

		/// <summary>
		/// <para>Gets or sets boolean value indicating whether an exception in case of a problem with parsing a header field name should be generated or error should be ignored.</para>
		/// </summary>
		/// <remarks>
		/// <para>By default transport throws an exception if a problem occurs while raising a header field (invalid response format is detected).</para>
		/// <para>If transport detects a malformed response from server, by default an exception is generated. However, some servers respond with an invalid heading of a header field line in response to a FETCH request for a header with specific field. Sometimes this can help ignoring error and using parsing results. By default this option is turned off.</para>
		/// </remarks>
		/// <exception cref="ImapException">Attempt to parse the header with the unparsable field name (for example, when it contains the alien characters), or format of the response received from the server remains unknown.</exception>
		public bool IgnoreUnparsableHeaders
		{
			get
			{
				return HasOption(ImapOptions.IgnoreUnparsableHeaders);
			}
			set
			{
				SetOption(ImapOptions.IgnoreUnparsableHeaders, value);
			}
		}

        /// <summary>
        /// Stored as a flag in the same options field as the other switches.
        /// </summary>
        public bool IgnoreUnparsableSignatures
        {
            get
            {
                return HasOption(ImapOptions.IgnoreUnparsableSignatures);
            }
            set
            {
                SetOption(ImapOptions.IgnoreUnparsableSignatures, value);
            }
        }

		/// <summary>
		/// <para>Gets or sets boolean value indicating whether to use 'BODY.PEEK[]' declaration instead of 'BODY[]' in FETCH command while performing specific operations.</para>
		/// </summary>
		/// <remarks>
		/// <para>PEEK option helps not to set the SEEN flag for the message being fetched. By default this option is turned off.</para>
		/// </remarks>
		public bool UsePeekForGetMessage
		{
			get
			{
				return HasOption(ImapOptions.UsePeekForGetMessage);
			}
			set
			{
				SetOption(ImapOptions.UsePeekForGetMessage, value);
			}
		}

		/// <summary>
		/// <para>Gets or sets boolean value indicating whether all events generated within <see cref="ImapWatcher"/> instance should be raised from a UI-thread.</para>
		/// </summary>
		public bool RaiseEventsFromCurrentThread { get; set; }

		public bool DisableStatusOnSelectFolder { get; set; }

		public bool EnableKeywordCheck { get; set; }

		public bool UseLargeBuffers { get; set; }
	}
}
