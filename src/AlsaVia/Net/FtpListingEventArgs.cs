using System;

namespace AlsaVia.Net
{
    /// <summary>
    /// Provides data for the <see cref="Ftp.ItemParse"/> event.
    /// </summary>
    [Serializable]
    public class FtpItemParseEventArgs : EventArgs
    {
        /// <summary>
        /// The listing line exactly as the server sent it, kept so handlers can parse it
        /// themselves.
        /// </summary>
        private string m_rawLine;
        private FtpItem m_item;

        /// <summary>
        /// Gets the item line as it was received from the server.
        /// </summary>
        public string RawLine
        {
            get { return m_rawLine; }
        }

        /// <summary>
        /// Gets the parsed item information.
        /// </summary>
        public FtpItem Item
        {
            get { return m_item; }
            // A handler may replace the parsed item, or set it to null.
            set
            {
                // Null items are allowed.
                m_item = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpItemParseEventArgs"/> class.
        /// </summary>
        /// <param name="rawLine">The raw item line as it was received from the server.</param>
        /// <param name="item">The parsed item information.</param>
        public FtpItemParseEventArgs(string rawLine, FtpItem item)
        {
            m_rawLine = rawLine;
            m_item = item;
        }
    }

    /// <summary>
    /// Provides data for the <see cref="Ftp.ListItemReceived"/> event.
    /// </summary>
    [Serializable]
    public class FtpListItemReceivedEventArgs : ListItemReceivedEventArgs
    {
        private readonly FtpListingType m_listingType;

        /// <summary>
        /// Gets the method by which the listing was produced.
        /// </summary>
        public FtpListingType ListingType
        {
            get { return m_listingType; }
        }

        /// <summary>
        /// Hides the base property; it throws InvalidCastException if the base item is not an
        /// FtpItem.
        /// </summary>
        new public FtpItem Item
        {
            get { return (FtpItem)base.Item; }
        }

        /// <summary>
        /// Internal views of the base flags, read by the listing code after handlers return.
        /// </summary>
        internal bool IsIgnored
        {
            get { return base.Ignored; }
        }

        internal bool IsAborted
        {
            get { return base.Aborted; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpListItemReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="listingType">The method by which the listing was produced.</param>
        /// <param name="rawLine">The raw item line as it was received from the server.</param>
        /// <param name="item">The item parsed from the line.</param>
        public FtpListItemReceivedEventArgs(FtpListingType listingType, string rawLine, FtpItem item)
            : base(rawLine, item)
        {
            // Only the listing type is stored here; the line and item go to the base class.
            m_listingType = listingType;
        }
    }
}
