/*
 * Implements the file-system operations on top of Win32 calls in NativeMethods. Each public method
 * turns its path into a long-form native path with GetNativePath, then calls one or a few native
 * functions. Any failure becomes a FileSystemException built from the Win32 error through
 * GetErrorInfo. Directory listing uses FindHandle, which keeps the native search handle and the
 * current find record: OpenDirectory fetches the first entry, and ReadEntry hands it out before
 * advancing. File I/O uses FileStreamHandle, which wraps a SafeFileHandle made by
 * CreateFileHandle, and CloseFile releases either kind of handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using AlsaVia;
using Microsoft.Win32.SafeHandles;

namespace FileSystem {
    /// <summary>
    /// Declares no instance fields, so all per-listing and per-file native state lives in the
    /// handles it returns.
    /// </summary>
    class WindowsFileSystem : FileSystemBase, IFileSystem {
        public WindowsFileSystem() : base() {}

        [SecuritySafeCritical]
        public override IEntryEnumerator OpenDirectory(String path, String searchPattern) {
            if (path == null) throw new ArgumentNullException("path");
            path = GetNativePath(path);

            // A null or empty pattern becomes "*", so every entry matches; e.g. path C:\dir with a
            // null pattern is searched as \\?\C:\dir\*.
            if ((searchPattern == null) || (searchPattern.Length == 0)) searchPattern = "*";
            if (!path.EndsWith("\\")) path += '\\';
            path += searchPattern;

            // A new handle starts with IsStarted false, so the first ReadEntry returns the record
            // FindFirstFile has already filled in.
            FindHandle findHandle = new FindHandle();

            findHandle.Handle = NativeMethods.FindFirstFile(path, out findHandle.Data);
            if (findHandle.Handle == NativeMethods.InvalidHandleValue) {
                Int32 errorCode = Marshal.GetLastWin32Error();
                // Code2 and Code18 mean nothing matched, so no exception is thrown; the handle is
                // set to zero and the returned enumerator yields no entries.
                switch (errorCode) {
                    case (Int32)StatusCode.Code2:
                    case (Int32)StatusCode.Code18:
                        break;
                    default:
                        throw CreateException((StatusCode)errorCode);
                }
                findHandle.Handle = IntPtr.Zero;
            }
            return findHandle;
        }

        [SecuritySafeCritical]
        public override FileEntry ReadEntry(IEntryEnumerator handle) {
            if (handle == null) throw new ArgumentNullException("handle");
            FindHandle findHandle = handle as FindHandle;
            if (findHandle == null) throw CreateException(StatusCode.Code6);

            // A zero handle (empty listing) or one closed when an earlier enumeration ended makes
            // every further call return null.
            if (WindowsFileSystem.IsInvalidHandle(findHandle.Handle)) {
                return null;
            }
            // The first pass uses the record from FindFirstFile and later passes fetch the next
            // one; any record whose attributes have the 4096 bit set is skipped by looping again.
            do {
                if (!findHandle.IsStarted) {
                    findHandle.IsStarted = true;
                } else if (!NativeMethods.FindNextFile(findHandle.Handle, out findHandle.Data)) {
                    Int32 errorCode = Marshal.GetLastWin32Error();
                    // Code18 from FindNextFile ends the listing: the search is closed and null
                    // returned, so the next call stops at the invalid-handle check above.
                    if (errorCode != (Int32)StatusCode.Code18) {
                        throw CreateLastErrorException();
                    }
                    findHandle.Close();
                    return null;
                }
            } while ((findHandle.Data.FileAttributes & 4096u) != 0u);

            // The name is passed as null so CreateEntry takes it from the find record.
            return CreateEntry(ref findHandle.Data, null);
        }

        [SecuritySafeCritical]
        public override FileEntry GetItemInfo(String path) {
            if (path == null) throw new ArgumentNullException("path");
            path = GetNativePath(path);

            NativeMethods.FileAttributeData attributeData;
            if (!NativeMethods.GetFileAttributesEx(path, NativeMethods.InfoLevel.Standard, out attributeData)) {
                Int32 errorCode = Marshal.GetLastWin32Error();
                // Code2 and Code3 turn a missing item into a null result instead of an exception.
                switch (errorCode) {
                    case (Int32)StatusCode.Code2:
                    case (Int32)StatusCode.Code3:
                        return null;
                    default:
                        throw CreateLastErrorException();
                }
            }

            // The name is the text after the last backslash of the native path; e.g.
            // \\?\C:\dir\a.txt gives a.txt.
            Int32 num = path.LastIndexOf('\\');
            String name = path.Substring(num + 1);
            return CreateEntry(ref attributeData, name);
        }

        public override IEntryEnumerator OpenFile(String path, FileOpenMode mode, FileAccessMode access) {
            if (path == null) throw new ArgumentNullException("path");
            ValidateOpenMode(mode, access);

            path = GetNativePath(path);
            return CreateFileHandle(path, mode, access);
        }

        public override void CloseFile(IEntryEnumerator handle) {
            if (handle == null) throw new ArgumentNullException("handle");

            // File handles are disposed and find handles are closed; any other handle type is
            // rejected with Code6.
            FileStreamHandle fileStreamHandle = handle as FileStreamHandle;
            if (fileStreamHandle != null) {
                fileStreamHandle.Dispose();
                return;
            }

            FindHandle findHandle = handle as FindHandle;
            if (findHandle == null) throw CreateException(StatusCode.Code6);
            findHandle.Close();
        }

        [SecuritySafeCritical]
        private FileStreamHandle CreateFileHandle(String path, FileOpenMode mode, FileAccessMode access) {
            // The Read and Write flags each add one bit to the desired access, so access holding
            // both flags asks for both.
            UInt32 dwDesiredAccess = 0u;
            if ((access & FileAccessMode.Read) != 0) dwDesiredAccess |= 2147483648u;
            if ((access & FileAccessMode.Write) != 0) dwDesiredAccess |= 1073741824u;

            // The FileOpenMode value is passed unchanged as CreateFile's creation disposition, so
            // its numeric values must match the ones Win32 expects.
            SafeFileHandle fileHandle =
                NativeMethods.CreateFile(path, dwDesiredAccess, 1u, IntPtr.Zero, (UInt32)mode, 128u, IntPtr.Zero);
            // An invalid SafeFileHandle is never wrapped; the failure becomes an exception built
            // from the last error.
            if (fileHandle.IsInvalid) throw CreateLastErrorException();

            return new FileStreamHandle(fileHandle, access);
        }

        [SecuritySafeCritical]
        public override Int32 ReadBytes(IEntryEnumerator handle, Byte[] buffer, Int32 offset, Int32 count) {
            if (handle == null) throw new ArgumentNullException("handle");
            AssemblyVersionHelper.ValidateBufferArguments(buffer, offset, count);

            FileStreamHandle fileStreamHandle = handle as FileStreamHandle;
            if (fileStreamHandle == null) throw CreateException(StatusCode.Code6);
            UInt32 bytesToRead = (UInt32)count;

            fileStreamHandle.EnsureReadable();
            UInt32 lpNumberOfBytesRead;
            Boolean success;
            // The buffer is pinned so the GC cannot move it while ReadFile writes through the raw
            // pointer. The pointer starts offset bytes into the array, so offset 16 reads into
            // buffer[16] onward.
            GCHandle gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try {
                IntPtr lpBuffer = new IntPtr(gcHandle.AddrOfPinnedObject().ToInt64() + offset);
                success = NativeMethods.ReadFile(
                    fileStreamHandle.FileHandle, lpBuffer, bytesToRead, out lpNumberOfBytesRead, IntPtr.Zero);
            } finally {
                // Freed in finally so the pin is released even if the native call throws.
                gcHandle.Free();
            }
            if (!success) throw CreateLastErrorException();

            // The count can be smaller than requested, and is zero when the file pointer is
            // already at end of file.
            return (Int32)lpNumberOfBytesRead;
        }

        [SecuritySafeCritical]
        public override void WriteBytes(IEntryEnumerator handle, Byte[] buffer, Int32 offset, Int32 count) {
            if (handle == null) throw new ArgumentNullException("handle");
            AssemblyVersionHelper.ValidateBufferArguments(buffer, offset, count);

            FileStreamHandle fileStreamHandle = handle as FileStreamHandle;
            if (fileStreamHandle == null) throw CreateException(StatusCode.Code6);

            fileStreamHandle.EnsureWritable();
            UInt32 bytesToWrite = (UInt32)count;
            UInt32 nNumberOfBytesWritten;
            GCHandle gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            Boolean success;
            try {
                // Same pinning and offset arithmetic as ReadBytes, with the data flowing out of
                // the array instead of into it.
                IntPtr lpBuffer = new IntPtr(gcHandle.AddrOfPinnedObject().ToInt64() + offset);
                success = NativeMethods.WriteFile(fileStreamHandle.FileHandle,
                    lpBuffer, bytesToWrite, out nNumberOfBytesWritten, IntPtr.Zero);
            } finally {
                gcHandle.Free();
            }
            if (!success) throw CreateLastErrorException();
            // A call that succeeds but writes fewer bytes than asked is still raised as an error
            // (Code29), so callers never get a silent partial write.
            if ((bytesToWrite) != nNumberOfBytesWritten) throw CreateException(StatusCode.Code29);
        }

        [SecuritySafeCritical]
        public override Int64 Seek(IEntryEnumerator handle, SeekMode mode, Int64 offset) {
            if (handle == null) throw new ArgumentNullException("handle");
            FileStreamHandle fileStreamHandle = handle as FileStreamHandle;
            if (fileStreamHandle == null) throw CreateException(StatusCode.Code6);

            Int64 result;
            // SeekMode is passed directly as the move method, and the new absolute position comes
            // back in result; e.g. Current with offset 0 returns the present position.
            if (!NativeMethods.SetFilePointerEx(fileStreamHandle.FileHandle,
                offset, out result, mode)) throw CreateLastErrorException();
            return result;
        }

        [SecuritySafeCritical]
        public override void CreateDirectory(String path) {
            if (path == null) throw new ArgumentNullException("path");
            path = GetNativePath(path);
            // IntPtr.Zero requests the default security for the new directory.
            if (!NativeMethods.CreateDirectory(path, IntPtr.Zero)) throw CreateLastErrorException();
        }

        [SecuritySafeCritical]
        public override void RemoveDirectory(String path) {
            if (path == null) throw new ArgumentNullException("path");
            path = GetNativePath(path);

            // Win32 refuses to remove a directory that still has entries; that failure surfaces
            // here as an exception from the last error.
            if (!NativeMethods.RemoveDirectory(path)) throw CreateLastErrorException();
        }

        [SecuritySafeCritical]
        public override void DeleteFile(String path) {
            if (path == null) throw new ArgumentNullException("path");
            path = GetNativePath(path);

            if (!NativeMethods.DeleteFile(path)) throw CreateLastErrorException();
        }

        [SecuritySafeCritical]
        public override void SetPathItemInfo(String path, FileEntry info) {
            if (path == null) throw new ArgumentNullException("path");
            if (info == null) throw new ArgumentNullException("info");
            path = GetNativePath(path);

            // Returns without opening anything when none of the four fields this class applies are
            // set.
            if ((info.Fields &
                (ItemInfoFields.Modified | ItemInfoFields.Accessed | ItemInfoFields.Owner | ItemInfoFields.Permissions)) == 0) return;

            NativeMethods.FileAttributeData attributeData;
            if (!NativeMethods.GetFileAttributesEx(path, NativeMethods.InfoLevel.Standard, out attributeData)) {
                throw CreateLastErrorException();
            }
            // Items whose attributes have the 16 bit, which CreateEntry reports as directories,
            // are left unchanged without an error.
            if ((attributeData.FileAttributes & 16u) != 0) return;

            // The write handle lives only for SetHandleItemInfo, and using disposes it even if
            // that call throws.
            using (FileStreamHandle fileStreamHandle = CreateFileHandle(path, FileOpenMode.Open, FileAccessMode.Write)) {
                SetHandleItemInfo(fileStreamHandle, info);
            }
        }

        [SecuritySafeCritical]
        public override void SetHandleItemInfo(IEntryEnumerator handle, FileEntry info) {
            if (handle == null) throw new ArgumentNullException("handle");
            if (info == null) throw new ArgumentNullException("info");

            // A find handle has no open file to change, so it is accepted and ignored.
            if (handle is FindHandle) return;

            FileStreamHandle fileStreamHandle = handle as FileStreamHandle;
            if (fileStreamHandle == null) throw CreateException(StatusCode.Code6);

            // With Modified set, the file is cut or extended to info.Size while keeping the file
            // pointer sensible. The current position is read, the pointer is moved to info.Size,
            // and SetEndOfFile is applied. The pointer then goes back to the old position if it
            // still lies within the file, or to the new end otherwise. E.g. position 100 with size
            // 40 leaves the pointer at 40; position 10 with size 40 returns it to 10.
            if ((info.Fields & ItemInfoFields.Modified) != 0) {
                Int64 num;
                if (!NativeMethods.SetFilePointerEx(fileStreamHandle.FileHandle, 0L, out num, SeekMode.Current)) {
                    throw CreateLastErrorException();
                }

                Int64 num2 = info.Size;
                Int64 num3;
                if (num != num2 && !NativeMethods.SetFilePointerEx(fileStreamHandle.FileHandle, num2, out num3, SeekMode.Begin)) {
                    throw CreateLastErrorException();
                }
                if (!NativeMethods.SetEndOfFile(fileStreamHandle.FileHandle)) {
                    throw CreateLastErrorException();
                }
                if (num != num2) {
                    Boolean result;
                    if (num < num2) {
                        result = NativeMethods.SetFilePointerEx(fileStreamHandle.FileHandle, num, out num3, SeekMode.Begin);
                    } else {
                        result = NativeMethods.SetFilePointerEx(fileStreamHandle.FileHandle, 0L, out num3, SeekMode.End);
                    }
                    if (!result) throw CreateLastErrorException();
                }
            }
            // Accessed, Permissions and Owner each pick one SetFileTime slot, in that call's order
            // of creation, last access and last write. They fill it from CreationTime,
            // LastAccessTime and LastWriteTime respectively, and a null array leaves that time
            // unchanged.
            NativeMethods.FileTime[] times;
            if ((info.Fields & ItemInfoFields.Accessed) != 0) {
                times = new NativeMethods.FileTime[] {
					ToFileTime(info.CreationTime)
				};
            } else times = null;

            NativeMethods.FileTime[] times2;
            if ((info.Fields & ItemInfoFields.Permissions) != 0) {
                times2 = new NativeMethods.FileTime[] {
					ToFileTime(info.LastAccessTime)
				};
            } else times2 = null;

            NativeMethods.FileTime[] times3;
            if ((info.Fields & ItemInfoFields.Owner) != 0) {
                times3 = new NativeMethods.FileTime[] {
					ToFileTime(info.LastWriteTime)
				};
            } else times3 = null;

            // SetFileTime is skipped when no time was chosen, e.g. when only Modified is set.
            if (times != null || times2 != null || times3 != null) {
                if (!NativeMethods.SetFileTime(fileStreamHandle.FileHandle, times, times2, times3)) {
                    throw CreateLastErrorException();
                }
            }
        }

        [SecuritySafeCritical]
        public override void Rename(String sourcePath, String targetPath) {
            if (sourcePath == null) throw new ArgumentNullException("sourcePath");
            if (targetPath == null) throw new ArgumentNullException ("targetPath");
            sourcePath = GetNativePath(sourcePath);
            targetPath = GetNativePath(targetPath);

            NativeMethods.FileAttributeData attributeData;
            // If the target lookup succeeds, something already exists there, so the rename is
            // refused with Code183.
            if (NativeMethods.GetFileAttributesEx(targetPath, NativeMethods.InfoLevel.Standard, out attributeData)) {
                throw CreateException(StatusCode.Code183);
            }

            // The error is read right after the failed target lookup; only Code2 and Code3,
            // meaning the target is absent, let the rename continue.
            Int32 errorCode = Marshal.GetLastWin32Error();
            switch (errorCode) {
                case(Int32)StatusCode.Code2:
                case(Int32)StatusCode.Code3:
                    Int32 num = targetPath.LastIndexOf('\\');
                    String text = targetPath.Substring(0, num);
                    if (NativeMethods.GetFileAttributesEx(text, NativeMethods.InfoLevel.Standard, out attributeData)) {
                        if ((attributeData.FileAttributes & 16u) == 0) {
                            throw CreateException(StatusCode.Code3);
                        }
                        // No progress callback, context or flags are passed to the move.
                        if (!NativeMethods.MoveFileWithProgress(sourcePath, targetPath, IntPtr.Zero, IntPtr.Zero, 0)) {
                            throw CreateLastErrorException();
                        }
                        return;
                    }
                    // If the parent lookup fails, its own last error is reported.
                    throw CreateLastErrorException();
                default:
                    throw CreateLastErrorException();
            }
        }

        /// <summary>
        /// Both zero and -1 count as no handle: zero marks an empty or closed FindHandle, and -1 is
        /// the Win32 invalid handle value.
        /// </summary>
        private static Boolean IsInvalidHandle(IntPtr handle) {
            Int64 num = handle.ToInt64();
            if (num != 0L) {
                if (num != -1L) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A Win32 file time counts 100-nanosecond intervals from this UTC instant, the same unit
        /// as DateTime ticks, so conversion is a tick subtraction.
        /// </summary>
        private static readonly DateTime FileTimeEpoch = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static NativeMethods.FileTime ToFileTime(DateTime dateTime) {
            // The time is made UTC first, and instants before 1601 clamp to zero. The 64-bit count
            // is split into halves; e.g. 0x100000005 gives HighDateTime 1 and LowDateTime 5.
            DateTime utcTime = dateTime.ToUniversalTime();
            Int64 num = utcTime.Ticks - FileTimeEpoch.Ticks;
            if (num < 0L) num = 0L;

            return new NativeMethods.FileTime {
                HighDateTime = (UInt32)(num >> 32),
                LowDateTime = (UInt32)(num & 0xFFFFFFFFL),
            };
        }

        /// <summary>
        /// The reverse of ToFileTime: the halves are joined into one tick count and added to the
        /// epoch, giving a UTC DateTime.
        /// </summary>
        private static DateTime FromFileTime(NativeMethods.FileTime fileTime) {
            Int64 num = fileTime.HighDateTime;
            num = (num << 32) + fileTime.LowDateTime;
            return FileTimeEpoch.AddTicks(num);
        }

        /// <summary>
        /// Both CreateEntry overloads build the same FileEntry from the two native record types.
        /// The size joins the high and low halves; e.g. high 1 and low 10 give 4294967306.
        /// </summary>
        private static FileEntry CreateEntry(ref NativeMethods.FileAttributeData attributeData, String name) {
            DateTime creationTime = FromFileTime(attributeData.CreationTime);
            DateTime lastWriteTime = FromFileTime(attributeData.LastWriteTime);
            DateTime lastAccessTime = FromFileTime(attributeData.LastAccessTime);
            Int64 length = attributeData.FileSizeHigh;
            length = (length << 32) + attributeData.FileSizeLow;
            ItemKind type;
            // The 64 bit is tested before the 16 bit, so an item with both set is reported as a
            // Device.
            if ((attributeData.FileAttributes & 64u) != 0) {
                type = ItemKind.Device;
            } else if ((attributeData.FileAttributes & 16u) != 0) {
                type = ItemKind.Directory;
            } else {
                type = ItemKind.File;
            }
            // Only the bits in mask 1575 carry over into ItemAttributes; all other attribute bits
            // are dropped.
            ItemAttributes attributes = (ItemAttributes)(Int32)(attributeData.FileAttributes & 1575u);
            return new FileEntry(type, attributes,
                name, length, creationTime, lastWriteTime, lastAccessTime);
        }

        private static FileEntry CreateEntry(ref NativeMethods.FindData findData, String name) {
            DateTime creationTime = FromFileTime(findData.CreationTime);
            DateTime lastWriteTime = FromFileTime(findData.LastWriteTime);
            DateTime lastAccessTime = FromFileTime(findData.LastAccessTime);
            Int64 length = findData.FileSizeHigh;
            length = (length << 32) + findData.FileSizeLow;
            ItemKind type;
            if ((findData.FileAttributes & 64u) != 0) {
                type = ItemKind.Device;
            } else if ((findData.FileAttributes & 16u) != 0) {
                type = ItemKind.Directory;
            } else {
                type = ItemKind.File;
            }
            // A null name, which ReadEntry passes, is replaced by the name stored in the find
            // record.
            if (name == null) {
                name = findData.FileName;
            }
            ItemAttributes attributes = (ItemAttributes)(Int32)(findData.FileAttributes & 1575u);
            return new FileEntry(type, attributes,
                name, length, creationTime, lastWriteTime, lastAccessTime);
        }

        /// <summary>
        /// The path is resolved through ResolvePath and then given the \\?\ prefix, with UNC paths
        /// using \\?\UNC instead. E.g. \\server\share becomes \\?\UNC\server\share and C:\a becomes
        /// \\?\C:\a. A path already starting with \\?\ is returned unchanged.
        /// </summary>
        private String GetNativePath(String path) {
            if (path == null) {
                throw new ArgumentNullException("path");
            }
            path = ResolvePath(path);
            if (path.StartsWith("\\\\")) {
                if (path.StartsWith("\\\\?\\")) {
                    return path;
                }
                return "\\\\?\\UNC" + path.Substring(1);
            }
            return "\\\\?\\" + path;
        }

        [SecuritySafeCritical]
        private static Exception CreateLastErrorException() {
            return CreateException((StatusCode)Marshal.GetLastWin32Error());
        }

        private static Exception CreateException(StatusCode statusCode) {
            return CreateException(statusCode, null);
        }

        private static Exception CreateException(StatusCode statusCode, Exception innerException) {
            FileErrorCode errorCode;
            String message = GetErrorInfo(statusCode, out errorCode);
            return new FileSystemException(errorCode, (Int32)statusCode, message, innerException);
        }

        /// <summary>
        /// Maps a Win32 status to a FileErrorCode and a message. Most cases take the message from
        /// GetErrorMessage for the mapped code; Code145 and Code206 return fixed text instead.
        /// Unlisted codes map to None.
        /// </summary>
        private static String GetErrorInfo(StatusCode statusCode, out FileErrorCode errorCode) {
            switch (statusCode) {
                case StatusCode.Code2:
                    errorCode = FileErrorCode.NotFound;
                    break;
                case StatusCode.Code3:
                    errorCode = FileErrorCode.AlreadyExists;
                    break;
                case StatusCode.Code5:
                    errorCode = FileErrorCode.AccessDenied;
                    break;
                case StatusCode.Code6:
                    errorCode = FileErrorCode.InvalidHandle;
                    break;
                case StatusCode.Code25:
                    errorCode = FileErrorCode.NotEmpty;
                    break;
                case StatusCode.Code29:
                    errorCode = FileErrorCode.IsDirectory;
                    break;
                case StatusCode.Code30:
                    errorCode = FileErrorCode.NotDirectory;
                    break;
                case StatusCode.Code32:
                    errorCode = FileErrorCode.DiskFull;
                    break;
                case StatusCode.Code39:
                    errorCode = FileErrorCode.ReadOnly;
                    break;
                case StatusCode.Code80:
                    errorCode = FileErrorCode.NameTooLong;
                    break;
                case StatusCode.Code110:
                    errorCode = FileErrorCode.InvalidPath;
                    break;
                case StatusCode.Code112:
                    errorCode = FileErrorCode.ReadOnly;
                    break;
                case StatusCode.Code123:
                    errorCode = FileErrorCode.Unsupported;
                    break;
                case StatusCode.Code145:
                    errorCode = FileErrorCode.GenericFailure;
                    return "Directory is not empty.";
                case StatusCode.Code183:
                    errorCode = FileErrorCode.NameTooLong;
                    break;
                case StatusCode.Code206:
                    errorCode = FileErrorCode.Unsupported;
                    return "Path is too long.";
                case StatusCode.Code267:
                    errorCode = FileErrorCode.Unsupported;
                    break;
                default:
                    errorCode = FileErrorCode.None;
                    break;
            }
            return GetErrorMessage(errorCode);
        }

        protected override PathInfo GetPathOptions() {
            // Invalid characters come from System.IO.Path, so they follow the platform's own
            // rules.
            Char[] invalidPathChars = System.IO.Path.GetInvalidPathChars();
            return new PathInfo('\\', '/', ':', false, invalidPathChars);
        }

        /// <summary>
        /// Handle is zero when the search found nothing or has been closed. Data holds the current
        /// record, and IsStarted tells ReadEntry whether the FindFirstFile record has already been
        /// handed out.
        /// </summary>
        private class FindHandle : IEntryEnumerator {
            public IntPtr Handle;
            public NativeMethods.FindData Data;
            public Boolean IsStarted;

            public void Close() {
                ReleaseHandle(true);
            }

            [SecuritySafeCritical]
            private void ReleaseHandle(Boolean disposing) {
                if (!WindowsFileSystem.IsInvalidHandle(Handle)) {
                    NativeMethods.FindClose(Handle);
                }
                if (disposing) {
                    Handle = IntPtr.Zero;
                    GC.SuppressFinalize(this);
                }
            }

            ~FindHandle() {
                ReleaseHandle(false);
            }
        }


        /// <summary>
        /// Owns the SafeFileHandle until Dispose. The access mode goes to FileHandleBase, which
        /// ReadBytes and WriteBytes consult through EnsureReadable and EnsureWritable.
        /// </summary>
        private class FileStreamHandle : FileHandleBase, IDisposable {
            private readonly SafeFileHandle fileHandle;

            [SecuritySafeCritical]
            public FileStreamHandle(SafeFileHandle handle, FileAccessMode access) : base(access) {
                fileHandle = handle;
            } 

            public SafeFileHandle FileHandle {
                [SecuritySafeCritical]
                get { return fileHandle; }
            }

            [SecuritySafeCritical]
            public void Dispose() {
                fileHandle.Dispose();
            }
        }
    }
}
