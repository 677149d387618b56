/*
 * Exception type whose constructor only passes its message to the base Exception.
 */
using System;

namespace AlsaVia
{
	/// <exclude/>
	class LibraryException : Exception
	{
		public LibraryException(string message)
			: base(message)
		{
		}
	}
}
