/*
 * Exception type with only a parameterless constructor and no added state.
 */
using System;

namespace AlsaVia
{
	/// <exclude/>
	class ProtocolException : Exception
	{
		public ProtocolException()
		{
		}
	}
}
