using System;

namespace AlsaVia
{
	/// <exclude/>
	class TransferException : Exception
	{
		/// <summary>
		/// Carries no message, so the base exception's default text is reported.
		/// </summary>
		public TransferException()
		{
		}
	}
}
