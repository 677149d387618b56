/*
 * Exception raised with a caller-supplied message, adding nothing else to Exception.
 */
using System;

namespace AlsaVia
{
	class LibraryException : Exception
	{
		public LibraryException(string message) : base(message)
		{
		}
	}
}
