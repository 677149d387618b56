/*
 * Carries a license key error message; LicenseActivator throws it.
 */
using System;

namespace AlsaVia
{
	internal class LicenseKeyException : Exception
	{
		public LicenseKeyException(string message)
			: base(message)
		{
		}
	}
}
