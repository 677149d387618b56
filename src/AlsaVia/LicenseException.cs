/*
 * Exception type raised for licensing failures, carrying only a message.
 */
using System;


namespace AlsaVia
{
	internal class LicenseException : Exception
	{
		public LicenseException(string message) : base(message)
		{
		}
	}
}
