using System;

namespace AlsaVia.Net
{
    /// <summary>
    /// Options how SMTP client works with email messages.
    /// </summary>
    [Flags]
    public enum SmtpOptions : int {
		/// <summary>
		/// Do not allow null sender address (milter.macro.auth_authen).
		/// </summary>
		None = 0,

		/// <summary>
		/// Allow bounce messages with no clear sender.
		/// </summary>
		AllowNullSender = 0x00000001,

		/// <summary>
		/// Disable buffered data and flush each byte immediately (MONO compatible).
		/// </summary>
		SendWithNoBuffer = 2
	}
}
