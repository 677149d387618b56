/*
 * Unix-style permission bits for a listed item, laid out like the octal file mode.
 */
using System;

namespace AlsaVia.Net
{
    [Flags]
    public enum FtpItemPermissions
    {
        None = 0,
        /// <summary>
        /// Each group of three bits is read 4, write 2 and execute 1, so owner rwx is 256 + 128 +
        /// 64 = 448, which is octal 700.
        /// </summary>
        OthersExecute = 1,
        OthersWrite = 2,
        OthersRead = 4,
        GroupExecute = 8,
        GroupWrite = 16,
        GroupRead = 32,
        OwnerExecute = 64,
        OwnerWrite = 128,
        OwnerRead = 256,
        Sticky = 512,
        SetGid = 1024,
        SetUid = 2048
    }
}
