/*
 * Bit flags for opening SFTP files; SftpStream tests Read, Write and Append to answer its
 * capability checks.
 */
using System;
using System.Security.Principal;

#region Open instruction flag (internal enum SftpOpenFlags {...})
[Flags]
internal enum SftpOpenFlags {
	None = 0,
    Read = 0x00000001,
    Write = 0x00000002,
    Append = 0x00000004,
    Create = 0x00000008,
    Truncate = 0x00000010,
    Exclusive = 0x00000020,
	Text = 0x00000040,
}
#endregion
