using System;

namespace AlsaVia.FileSystem
{
	/// <summary>
	/// The answers a FileTransferIssue handler can give.
	/// </summary>
	[Flags]
	public enum FileTransferIssueReaction
	{
		/// <summary>Stop the operation with an exception.</summary>
		Fail = 1,

		/// <summary>Stop the operation; items done so far stay done.</summary>
		Cancel = 2,

		/// <summary>Leave the item out and go on.</summary>
		Skip = 4,

		/// <summary>Try the item again.</summary>
		Retry = 8,

		/// <summary>Overwrite the existing file (as OverwriteCondition says).</summary>
		Overwrite = 16,

		/// <summary>Write the item under NewName.</summary>
		Rename = 32,

		/// <summary>Go on from where an earlier transfer of the file stopped.</summary>
		Resume = 64,

		Append = 128,

		/// <summary>Process the link as the item it points to.</summary>
		FollowLink = 256
	}
}
