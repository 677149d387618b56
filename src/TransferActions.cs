/*
 * Transfer action bit flags whose combined members are bitwise unions, for example
 * SkipRenameOrRetry 0x61 is Skip 0x01, Rename 0x20 and Retry 0x40.
 */
using System;

[Flags]
internal enum TransferActions {
	Skip = 0x00000001,
	SkipAll = 0x00000002,
	Overwrite = 0x00000004,
	OverwriteIfOlder = 0x00000008,
	OverwriteIfDifferentSize = 0x00000010,
	Rename = 0x00000020,
	Retry = 0x00000040,
	FollowLink = 0x00000080,
	OverwriteAll = 0x00000100,
	Resume = 0x00000200,
	OverwriteIfNewer = 0x00000400,
	ThrowException = 0x00008000,
	SkipOrRename = 0x00000021,
	SkipOrRetry = 0x00000041,
	SkipRenameOrRetry = 0x00000061,
	SkipRetryOrFollowLink = 0x000000C1,
	/// <summary>
	/// Any overwrite variant can be detected with (value &amp; OverwriteOptions) != 0.
	/// </summary>
	OverwriteOptions = (TransferActions.Overwrite | TransferActions.OverwriteIfOlder | TransferActions.OverwriteIfDifferentSize | TransferActions.OverwriteIfNewer)
}
