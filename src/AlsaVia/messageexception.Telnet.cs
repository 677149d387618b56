using System;

namespace AlsaVia
{
	/// <summary>
	/// Exception object carrying a text description of the error.
	/// </summary>
	internal class MessageException : Exception
	{
		/// <summary>
		/// Creates a new instance of the Exception using the
		/// specified description of the error.
		/// </summary>
		/// <param name="Description">A text description of the exception.</param>
		public MessageException(String Description) : base(Description)
		{
		}
	}
}
