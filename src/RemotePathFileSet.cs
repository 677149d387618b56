/*
 * A ___ddEAC subclass: one constructor passes a TransferFileList to the base; the other passes
 * flag, calls ___ddLW, then clears ___ddZ3.IsCaseSensitive.
 */
using AlsaVia.FileSystem;
using AlsaVia.IO;

internal class RemotePathFileSet : ___ddEAC {
    public RemotePathFileSet(TransferFileList set)
        : base(set) {
    }

    public RemotePathFileSet(string path, SearchMode mode, TransferAction action, bool flag)
        : base(flag) {
        ___ddLW(path, mode, action);
        ___ddZ3.IsCaseSensitive = false;
    }

    protected override char[] ___ddYDC
    {
        get {
            // A new array is built on each read, so no shared instance is exposed.
            return new char[] { '/', '\\' };
        }
    }

    protected override string ___ddXDC
    {
        get {
            return "/";
        }
    }
}
