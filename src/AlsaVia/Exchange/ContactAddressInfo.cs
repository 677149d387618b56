/*
 * Holds a primary and a secondary DirectoryLabel-derived address together with status switches,
 * notes and a last-used time.
 */
using System;
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class ContactAddressInfo
    {
        public SecondaryAddress Secondary;
		public bool       IsDefault;
        public PrimaryAddress Primary;
		public bool       IsVerified;
		/// <summary>
		/// Holds DateTime.MinValue when never set.
		/// </summary>
		public DateTime   LastUsed;
		public bool       IsPublic;
		public bool       IsHidden;
		public bool       IsFavorite;
		public string     Notes;
    }
}
