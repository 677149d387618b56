/*
 * Exception type that carries only a message, passed straight to Exception.
 */
using System;

namespace AlsaVia
{
	class AppException : Exception
	{
		public AppException(string message) : base(message)
		{
		}
	}
}
