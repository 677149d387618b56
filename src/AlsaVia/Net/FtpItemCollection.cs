/*
 * Serializable FtpList whose constructors pass raw listing lines and a listing type to the base,
 * defaulting to List.
 */
using System;

namespace AlsaVia.Net
{
	[Serializable]
	public class FtpItemCollection : FtpList
	{
		/// <summary>
		/// The cast to object selects the base constructor that takes an object, passing null.
		/// </summary>
		public FtpItemCollection() : base((object)null)
		{
		}

		public FtpItemCollection(string[] rawList) : base(rawList, FtpListingType.List, null)
		{
		}

		public FtpItemCollection(string[] rawList, FtpListingType listingType) : base(rawList, listingType, null)
		{
		}
	}
}
