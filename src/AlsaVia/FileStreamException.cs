/*
 * Exception that carries only a message, with no inner exception.
 */
using System;

namespace AlsaVia
{
	class FileStreamException : Exception
	{
		public FileStreamException(string message) : base(message)
		{
		}
	}
}
