using System;

namespace AlsaVia.Net
{
    /// <summary>
    /// Describes SMTP extensions supported by the SMTP server.
    /// </summary>
    [Flags]
    public enum SmtpExtensions : long {
		/// <summary>
		/// Describes that SMTP server supports command pipelining.
		/// </summary>
		Pipelining = 0x0000000000000001,
		/// <summary>
		/// Chunking, BinaryMime and EightBitMime fill bits 1 to 3 next to Pipelining in the low
		/// group.
		/// </summary>
		Chunking = 0x0000000000000002,
		BinaryMime = 0x0000000000000004,
		EightBitMime = 0x0000000000000008,

		/// <summary>
		/// Describes that SMTP server supports the original TURN verb (inaccessible in SMTP).
		/// </summary>
		EnhancedTurn = 0x0000000000010000,
		/// <summary>
		/// The server-feature flags start at bit 16 (0x10000), leaving a gap after the low group of
		/// four bits.
		/// </summary>
		EnhancedStatusCodes = 0x0000000000020000,

		/// <summary>
		/// Describes that SMTP server supports generating delivery status notifications.
		/// </summary>
		DeliveryStatusNotifications = 0x0000000000040000,

		/// <summary>
		/// When sending a message, before starting the transmission,
		/// the size of the message can be declared to the server.
		/// </summary>
		MessageSizeDeclaration = 0x0000000000080000,
		/// <summary>
		/// SMTP server supports AUTH command requires for explicit relaying and authentication.
		/// </summary>
		ExplicitSecurity = 0x0000000000100000,

		/// <summary>
		/// All has to be kept in step by hand; a new flag added without being listed here is
		/// missing from All.
		/// </summary>
		All = Pipelining | Chunking | BinaryMime | EightBitMime | EnhancedTurn |
		      EnhancedStatusCodes | DeliveryStatusNotifications | MessageSizeDeclaration | ExplicitSecurity
	}
}
