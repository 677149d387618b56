/*
 * Stands in as a file system that exposes nothing but its root. Every path operation except an
 * information query on "/" throws an access-denied FileSystemException. Both open methods throw
 * too, so this object never hands out a handle, and every operation that takes a handle throws an
 * invalid-handle error. The volume and path queries return fixed values that all point at "/".
 */
using System;
using System.IO;
using global::FileSystem;

namespace AlsaVia.Net.Servers
{
    internal class AccessDeniedFileSystem : IFileSystem
    {
        public AccessDeniedFileSystem()
        {
        }

        /// <summary>
        /// New exception on each call, so every throw carries a fresh stack trace.
        /// </summary>
        private static Exception CreateAccessDeniedError()
        {
            return new FileSystemException(FileErrorCode.AccessDenied, "Access denied.");
        }

        private static Exception CreateInvalidHandleError()
        {
            return new FileSystemException(FileErrorCode.InvalidHandle, "Invalid handle.");
        }

        IEntryEnumerator IFileSystem.OpenDirectory(string path, string filter)
        {
            throw CreateAccessDeniedError();
        }

        /// <summary>
        /// Because this always throws, no IEntryEnumerator can come from this instance, which is
        /// why the handle-based members below report an invalid handle rather than access denied.
        /// </summary>
        IEntryEnumerator IFileSystem.OpenFile(string path, FileOpenMode mode, FileAccessMode access)
        {
            throw CreateAccessDeniedError();
        }

        void IFileSystem.CloseFile(IEntryEnumerator handle)
        {
            throw CreateInvalidHandleError();
        }

        FileEntry IFileSystem.ReadEntry(IEntryEnumerator handle)
        {
            throw CreateInvalidHandleError();
        }

        int IFileSystem.ReadBytes(IEntryEnumerator handle, byte[] buffer, int offset, int count)
        {
            throw CreateInvalidHandleError();
        }

        void IFileSystem.WriteBytes(IEntryEnumerator handle, byte[] buffer, int offset, int count)
        {
            throw CreateInvalidHandleError();
        }

        long IFileSystem.Seek(IEntryEnumerator handle, SeekMode origin, long offset)
        {
            throw CreateInvalidHandleError();
        }

        void IFileSystem.CreateDirectory(string path)
        {
            throw CreateAccessDeniedError();
        }

        void IFileSystem.RemoveDirectory(string path)
        {
            throw CreateAccessDeniedError();
        }

        void IFileSystem.DeleteFile(string path)
        {
            throw CreateAccessDeniedError();
        }

        /// <summary>
        /// The single path that succeeds is exactly "/"; anything else, including "" or "/." or a
        /// trailing-slash variant, is refused.
        /// </summary>
        FileEntry IFileSystem.GetItemInfo(string path)
        {
            if (path != "/")
            {
                throw CreateAccessDeniedError();
            }
            // Describes the root as a directory named "." and leaves every other field of the
            // entry null.
            return new FileEntry(new System.Nullable<ItemKind>(ItemKind.Directory), null, ".", null, null, null, null);
        }

        void IFileSystem.SetHandleItemInfo(IEntryEnumerator handle, FileEntry info)
        {
            throw CreateInvalidHandleError();
        }

        void IFileSystem.SetPathItemInfo(string path, FileEntry info)
        {
            throw CreateAccessDeniedError();
        }

        void IFileSystem.Rename(string oldPath, string newPath)
        {
            throw CreateAccessDeniedError();
        }

        PathInfo IFileSystem.GetVolumeInfo()
        {
            return new PathInfo('/', '/', '/', true, new char[0]);
        }

        /// <summary>
        /// Maps any input, including null, to "/", so callers can never resolve a path outside the
        /// root.
        /// </summary>
        string IFileSystem.ResolvePath(string path)
        {
            return "/";
        }

        string IFileSystem.GetRelativePath(string basePath, string path)
        {
            return "/";
        }
    }
}
