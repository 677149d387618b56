/*
 * Exception that carries only a message, thrown when setting the license key fails.
 */
using System;

namespace AlsaVia
{
	internal class LicensingException : System.Exception
	{ 
		public LicensingException(String message)
			: base(message)
		{ } 
	}
}
