/*
 * Message-only exception, thrown when applying the license key fails.
 */
using System;

namespace AlsaVia
{
	internal class LicensingException:Exception
	{
		public LicensingException(string message):base(message)
		{
		}
	}
}
