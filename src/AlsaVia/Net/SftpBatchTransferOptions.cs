using System;
namespace AlsaVia.Net
{
	/// <summary>
	/// Specifies batch file transfer options.
	/// </summary>
	[Flags]
	public enum SftpBatchTransferOptions : int
	{
		/// <summary>
		/// Default options - non recursive and do not skip links.
		/// </summary>
		Default = 0x00000000,

		/// <summary>
		/// Determines if the operation should be recursive.
		/// </summary>
        Recursive = 0x00000001,

		/// <summary>
		/// Determines if links should be skipped.
		/// </summary>
        SkipLinks = 0x00000002,

		/// <summary>
		/// XCopy-like options.
		/// </summary>
        XCopy = 0x00000009,

		/// <summary>
		/// Indicates that operation should fail if a link is detected.
		/// </summary>
        ThrowExceptionOnLinks = 0x00000004
	}
}
