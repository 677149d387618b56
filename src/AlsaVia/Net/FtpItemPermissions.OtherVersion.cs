/*
 * Unix-style mode bits: read, write and execute for owner, group and others, plus sticky, setgid
 * and setuid. For example, rwxr-xr-x is 0x1C0 + 0x28 + 0x5 = 0x1ED.
 */
namespace AlsaVia.Net
{
    using System;

    [Flags]
    public enum FtpItemPermissions
    {
        None = 0,
        OthersExecute = 1,
        OthersWrite = 2,
        OthersRead = 4,
        GroupExecute = 8,
        GroupWrite = 0x10,
        GroupRead = 0x20,
        OwnerExecute = 0x40,
        OwnerWrite = 0x80,
        OwnerRead = 0x100,
        Sticky = 0x200,
        SetGid = 0x400,
        SetUid = 0x800
    }
}
