using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FileSystem
{
	/// <summary>An open file or directory listing handed out by an IFileSystem.</summary>
	internal interface IEntryEnumerator
	{
	}

	/// <summary>
	/// One item's information. Each value passed as null is left out of Fields, so a FileEntry can
	/// also carry only the values to change (SetPathItemInfo).
	/// </summary>
	internal class FileEntry
	{
		private readonly ItemInfoFields fields;
		private readonly ItemKind kind;
		private readonly ItemAttributes attributes;
		private readonly string name;
		private readonly long size;
		private readonly DateTime creationTime;
		private readonly DateTime lastWriteTime;
		private readonly DateTime lastAccessTime;

		public FileEntry(ItemKind? kind, ItemAttributes? attributes, string name, long? size, DateTime? creationTime, DateTime? lastWriteTime, DateTime? lastAccessTime)
		{
			// The field bits follow the argument order: kind 1, attributes 2, name 4, size 8,
			// creation 0x10, last write 0x20, last access 0x40.
			if (kind.HasValue) { this.kind = kind.Value; fields |= ItemInfoFields.Name; }
			if (attributes.HasValue) { this.attributes = attributes.Value; fields |= ItemInfoFields.Size; }
			if (name != null) { this.name = name; fields |= ItemInfoFields.Created; }
			if (size.HasValue) { this.size = size.Value; fields |= ItemInfoFields.Modified; }
			if (creationTime.HasValue) { this.creationTime = creationTime.Value; fields |= ItemInfoFields.Accessed; }
			if (lastWriteTime.HasValue) { this.lastWriteTime = lastWriteTime.Value; fields |= ItemInfoFields.Owner; }
			if (lastAccessTime.HasValue) { this.lastAccessTime = lastAccessTime.Value; fields |= ItemInfoFields.Permissions; }
		}

		public ItemInfoFields Fields { get { return fields; } }
		public ItemKind Kind { get { return kind; } }
		public ItemAttributes Attributes { get { return attributes; } }
		public string Name { get { return name; } }
		public long Size { get { return size; } }
		public DateTime CreationTime { get { return creationTime; } }
		public DateTime LastWriteTime { get { return lastWriteTime; } }
		public DateTime LastAccessTime { get { return lastAccessTime; } }
		public DateTime ModifiedTime { get { return lastWriteTime; } }
		public DateTime AccessedTime { get { return lastAccessTime; } }
	}

	/// <summary>How a file system spells its paths.</summary>
	internal class PathInfo
	{
		private readonly char[] invalidPathChars;

		public PathInfo(char directorySeparatorChar, char altDirectorySeparatorChar, char volumeSeparatorChar, bool isCaseSensitive, char[] invalidPathChars)
		{
			DirectorySeparatorChar = directorySeparatorChar;
			AltDirectorySeparatorChar = altDirectorySeparatorChar;
			VolumeSeparatorChar = volumeSeparatorChar;
			IsCaseSensitive = isCaseSensitive;
			this.invalidPathChars = invalidPathChars ?? new char[0];
		}

		public char DirectorySeparatorChar { get; private set; }
		public char AltDirectorySeparatorChar { get; private set; }
		public char VolumeSeparatorChar { get; private set; }
		public bool IsCaseSensitive { get; private set; }

		public char[] GetInvalidPathChars()
		{
			return (char[])invalidPathChars.Clone();
		}
	}

	internal class FileSystemException : IOException
	{
		private readonly FileErrorCode status;
		private readonly int nativeErrorCode;

		public FileSystemException(FileErrorCode status, string message) : this(status, 0, message, null)
		{
		}

		public FileSystemException(FileErrorCode status, int nativeErrorCode, string message, Exception innerException) : base(message, innerException)
		{
			this.status = status;
			this.nativeErrorCode = nativeErrorCode;
		}

		public FileErrorCode Status { get { return status; } }
		public int NativeErrorCode { get { return nativeErrorCode; } }
	}

	/// <summary>An open file handle that remembers the access it was opened with.</summary>
	internal abstract class FileHandleBase : IEntryEnumerator
	{
		private readonly FileAccessMode access;

		protected FileHandleBase(FileAccessMode access)
		{
			this.access = access;
		}

		public FileAccessMode Access { get { return access; } }

		public void EnsureReadable()
		{
			if ((access & FileAccessMode.Read) == 0)
				throw new FileSystemException(FileErrorCode.AccessDenied, "File not opened for reading.");
		}

		public void EnsureWritable()
		{
			if ((access & FileAccessMode.Write) == 0)
				throw new FileSystemException(FileErrorCode.AccessDenied, "File not opened for writing.");
		}
	}

	/// <summary>
	/// Shared part of the file systems: virtual paths ("/a/b") are resolved against the root folder
	/// and can never climb above it ("/.." is "/").
	/// </summary>
	internal abstract class FileSystemBase
	{
		private string rootPath;

		protected FileSystemBase()
		{
		}

		/// <summary>The physical folder that the virtual root "/" stands for.</summary>
		public string RootPath
		{
			get { return rootPath; }
			set { rootPath = value; }
		}

		public abstract IEntryEnumerator OpenDirectory(string path, string searchPattern);
		public abstract FileEntry ReadEntry(IEntryEnumerator handle);
		public abstract FileEntry GetItemInfo(string path);
		public abstract IEntryEnumerator OpenFile(string path, FileOpenMode mode, FileAccessMode access);
		public abstract void CloseFile(IEntryEnumerator handle);
		public abstract int ReadBytes(IEntryEnumerator handle, byte[] buffer, int offset, int count);
		public abstract void WriteBytes(IEntryEnumerator handle, byte[] buffer, int offset, int count);
		public abstract long Seek(IEntryEnumerator handle, SeekMode mode, long offset);
		public abstract void CreateDirectory(string path);
		public abstract void RemoveDirectory(string path);
		public abstract void DeleteFile(string path);
		public abstract void SetPathItemInfo(string path, FileEntry info);
		public abstract void SetHandleItemInfo(IEntryEnumerator handle, FileEntry info);
		public abstract void Rename(string sourcePath, string targetPath);

		protected abstract PathInfo GetPathOptions();

		public PathInfo GetVolumeInfo()
		{
			return GetPathOptions();
		}

		/// <summary>Normalizes a virtual path: "/a/./b/../c" gives "/a/c"; ".." at the root stays at the root.</summary>
		private static string Normalize(string path)
		{
			List<string> parts = new List<string>();
			foreach (string part in path.Replace('\\', '/').Split('/'))
			{
				if (part.Length == 0 || part == ".")
					continue;
				if (part == "..")
				{
					if (parts.Count > 0)
						parts.RemoveAt(parts.Count - 1);
					continue;
				}
				parts.Add(part);
			}
			return "/" + string.Join("/", parts.ToArray());
		}

		/// <summary>Joins a path to a base virtual path; a path starting with '/' ignores the base.</summary>
		public string GetRelativePath(string basePath, string path)
		{
			if (path == null)
				throw new ArgumentNullException("path");
			if (path.IndexOf('\0') >= 0)
				throw new ArgumentException("Invalid path.", "path");
			if (!path.StartsWith("/") && !path.StartsWith("\\"))
				path = (basePath ?? "/") + "/" + path;
			return Normalize(path);
		}

		/// <summary>Maps a virtual path to the physical path under the root folder.</summary>
		public string ResolvePath(string path)
		{
			if (path == null)
				throw new ArgumentNullException("path");
			if (rootPath == null)
				throw new FileSystemException(FileErrorCode.AccessDenied, "No root folder.");
			string relative = Normalize(path).Substring(1);
			if (relative.Length == 0)
				return Path.GetFullPath(rootPath);
			return Path.Combine(Path.GetFullPath(rootPath), relative.Replace('/', Path.DirectorySeparatorChar));
		}

		protected static void ValidateOpenMode(FileOpenMode mode, FileAccessMode access)
		{
			if (mode < FileOpenMode.CreateNew || mode > FileOpenMode.Truncate)
				throw new ArgumentOutOfRangeException("mode");
			if ((access & FileAccessMode.ReadWrite) == 0 || (access & ~FileAccessMode.ReadWrite) != 0)
				throw new ArgumentOutOfRangeException("access");
		}

		protected static string GetErrorMessage(FileErrorCode errorCode)
		{
			switch (errorCode)
			{
				case FileErrorCode.NotFound: return "File not found.";
				case FileErrorCode.AlreadyExists: return "File already exists.";
				case FileErrorCode.AccessDenied: return "Access denied.";
				case FileErrorCode.InvalidHandle: return "Invalid handle.";
				case FileErrorCode.NotEmpty: return "Directory is not empty.";
				case FileErrorCode.IsDirectory: return "Is a directory.";
				case FileErrorCode.NotDirectory: return "Not a directory.";
				case FileErrorCode.DiskFull: return "Disk full.";
				case FileErrorCode.ReadOnly: return "Read-only file system.";
				case FileErrorCode.NameTooLong: return "Name too long.";
				case FileErrorCode.InvalidPath: return "Invalid path.";
				case FileErrorCode.Unsupported: return "Operation not supported.";
				default: return "Filesystem error.";
			}
		}
	}

	/// <summary>The file system over System.IO, used where the native one is not.</summary>
	internal class ManagedFileSystem : FileSystemBase, IFileSystem
	{
		private class DirectoryHandle : IEntryEnumerator
		{
			public IEnumerator<FileSystemInfo> Items;
		}

		private class StreamHandle : FileHandleBase
		{
			public readonly FileStream Stream;

			public StreamHandle(FileStream stream, FileAccessMode access) : base(access)
			{
				Stream = stream;
			}
		}

		/// <summary>Runs an operation and turns .NET I/O errors into FileSystemException.</summary>
		private static T Run<T>(Func<T> action)
		{
			try
			{
				return action();
			}
			catch (FileSystemException)
			{
				throw;
			}
			catch (FileNotFoundException x) { throw Error(FileErrorCode.NotFound, x); }
			catch (DirectoryNotFoundException x) { throw Error(FileErrorCode.NotFound, x); }
			catch (UnauthorizedAccessException x) { throw Error(FileErrorCode.AccessDenied, x); }
			catch (PathTooLongException x) { throw Error(FileErrorCode.NameTooLong, x); }
			catch (IOException x) { throw Error(FileErrorCode.GenericFailure, x); }
		}

		private static void Run(Action action)
		{
			Run<object>(() => { action(); return null; });
		}

		private static FileSystemException Error(FileErrorCode code, Exception inner)
		{
			return new FileSystemException(code, inner == null ? 0 : inner.HResult, inner == null ? GetErrorMessage(code) : inner.Message, inner);
		}

		private static FileEntry CreateEntry(FileSystemInfo info, string name)
		{
			bool isDirectory = (info.Attributes & FileAttributes.Directory) != 0;
			ItemAttributes attributes = (ItemAttributes)((int)info.Attributes & (int)ItemAttributes.Special);
			return new FileEntry(isDirectory ? ItemKind.Directory : ItemKind.File, attributes, name ?? info.Name,
				isDirectory ? 0L : ((FileInfo)info).Length, info.CreationTime, info.LastWriteTime, info.LastAccessTime);
		}

		public override IEntryEnumerator OpenDirectory(string path, string searchPattern)
		{
			if (path == null) throw new ArgumentNullException("path");
			string native = ResolvePath(path);
			if (string.IsNullOrEmpty(searchPattern)) searchPattern = "*";
			return Run(() =>
			{
				if (!Directory.Exists(native))
					throw Error(File.Exists(native) ? FileErrorCode.NotDirectory : FileErrorCode.NotFound, null);
				return (IEntryEnumerator)new DirectoryHandle { Items = new DirectoryInfo(native).EnumerateFileSystemInfos(searchPattern).GetEnumerator() };
			});
		}

		public override FileEntry ReadEntry(IEntryEnumerator handle)
		{
			DirectoryHandle directory = handle as DirectoryHandle;
			if (directory == null) throw Error(FileErrorCode.InvalidHandle, null);
			if (directory.Items == null) return null;
			return Run(() =>
			{
				if (!directory.Items.MoveNext())
				{
					directory.Items.Dispose();
					directory.Items = null;
					return null;
				}
				return CreateEntry(directory.Items.Current, null);
			});
		}

		public override FileEntry GetItemInfo(string path)
		{
			if (path == null) throw new ArgumentNullException("path");
			string native = ResolvePath(path);
			// A missing item gives null, so callers can test for existence.
			return Run(() =>
			{
				FileSystemInfo info;
				if (Directory.Exists(native)) info = new DirectoryInfo(native);
				else if (File.Exists(native)) info = new FileInfo(native);
				else return null;
				string name = path.TrimEnd('/');
				name = name.Substring(name.LastIndexOf('/') + 1);
				return CreateEntry(info, name);
			});
		}

		public override IEntryEnumerator OpenFile(string path, FileOpenMode mode, FileAccessMode access)
		{
			if (path == null) throw new ArgumentNullException("path");
			ValidateOpenMode(mode, access);
			string native = ResolvePath(path);
			// FileOpenMode numbers match FileMode's CreateNew..Truncate.
			FileAccess fileAccess = access == FileAccessMode.Read ? FileAccess.Read : access == FileAccessMode.Write ? FileAccess.Write : FileAccess.ReadWrite;
			return Run(() =>
			{
				if (Directory.Exists(native)) throw Error(FileErrorCode.IsDirectory, null);
				if (mode == FileOpenMode.CreateNew && File.Exists(native)) throw Error(FileErrorCode.AlreadyExists, null);
				return (IEntryEnumerator)new StreamHandle(new FileStream(native, (FileMode)mode, fileAccess, FileShare.Read), access);
			});
		}

		public override void CloseFile(IEntryEnumerator handle)
		{
			if (handle == null) throw new ArgumentNullException("handle");
			StreamHandle file = handle as StreamHandle;
			if (file != null)
			{
				Run(() => file.Stream.Dispose());
				return;
			}
			DirectoryHandle directory = handle as DirectoryHandle;
			if (directory == null) throw Error(FileErrorCode.InvalidHandle, null);
			if (directory.Items != null)
			{
				directory.Items.Dispose();
				directory.Items = null;
			}
		}

		private static StreamHandle GetFile(IEntryEnumerator handle)
		{
			if (handle == null) throw new ArgumentNullException("handle");
			StreamHandle file = handle as StreamHandle;
			if (file == null) throw Error(FileErrorCode.InvalidHandle, null);
			return file;
		}

		public override int ReadBytes(IEntryEnumerator handle, byte[] buffer, int offset, int count)
		{
			StreamHandle file = GetFile(handle);
			file.EnsureReadable();
			return Run(() => file.Stream.Read(buffer, offset, count));
		}

		public override void WriteBytes(IEntryEnumerator handle, byte[] buffer, int offset, int count)
		{
			StreamHandle file = GetFile(handle);
			file.EnsureWritable();
			Run(() => file.Stream.Write(buffer, offset, count));
		}

		public override long Seek(IEntryEnumerator handle, SeekMode mode, long offset)
		{
			StreamHandle file = GetFile(handle);
			return Run(() => file.Stream.Seek(offset, (SeekOrigin)mode));
		}

		public override void CreateDirectory(string path)
		{
			string native = ResolvePath(path);
			Run(() =>
			{
				if (Directory.Exists(native) || File.Exists(native)) throw Error(FileErrorCode.AlreadyExists, null);
				Directory.CreateDirectory(native);
			});
		}

		public override void RemoveDirectory(string path)
		{
			string native = ResolvePath(path);
			Run(() =>
			{
				if (!Directory.Exists(native)) throw Error(FileErrorCode.NotFound, null);
				if (Directory.EnumerateFileSystemEntries(native).GetEnumerator().MoveNext()) throw Error(FileErrorCode.NotEmpty, null);
				Directory.Delete(native);
			});
		}

		public override void DeleteFile(string path)
		{
			string native = ResolvePath(path);
			Run(() =>
			{
				if (!File.Exists(native)) throw Error(Directory.Exists(native) ? FileErrorCode.IsDirectory : FileErrorCode.NotFound, null);
				File.Delete(native);
			});
		}

		public override void SetPathItemInfo(string path, FileEntry info)
		{
			if (info == null) throw new ArgumentNullException("info");
			string native = ResolvePath(path);
			Run(() =>
			{
				if (!File.Exists(native)) return;
				if ((info.Fields & ItemInfoFields.Modified) != 0)
					using (FileStream stream = new FileStream(native, FileMode.Open, FileAccess.Write)) stream.SetLength(info.Size);
				if ((info.Fields & ItemInfoFields.Accessed) != 0) File.SetCreationTime(native, info.CreationTime);
				if ((info.Fields & ItemInfoFields.Owner) != 0) File.SetLastWriteTime(native, info.LastWriteTime);
				if ((info.Fields & ItemInfoFields.Permissions) != 0) File.SetLastAccessTime(native, info.LastAccessTime);
			});
		}

		public override void SetHandleItemInfo(IEntryEnumerator handle, FileEntry info)
		{
			if (info == null) throw new ArgumentNullException("info");
			if (handle is DirectoryHandle) return;
			StreamHandle file = GetFile(handle);
			Run(() =>
			{
				if ((info.Fields & ItemInfoFields.Modified) != 0) file.Stream.SetLength(info.Size);
				if ((info.Fields & ItemInfoFields.Owner) != 0) File.SetLastWriteTime(file.Stream.SafeFileHandle, info.LastWriteTime);
				if ((info.Fields & ItemInfoFields.Permissions) != 0) File.SetLastAccessTime(file.Stream.SafeFileHandle, info.LastAccessTime);
			});
		}

		public override void Rename(string sourcePath, string targetPath)
		{
			string source = ResolvePath(sourcePath);
			string target = ResolvePath(targetPath);
			Run(() =>
			{
				// A rename never replaces an existing item.
				if (File.Exists(target) || Directory.Exists(target)) throw Error(FileErrorCode.AlreadyExists, null);
				if (Directory.Exists(source)) Directory.Move(source, target);
				else File.Move(source, target);
			});
		}

		protected override PathInfo GetPathOptions()
		{
			return new PathInfo('/', '/', '/', true, Path.GetInvalidPathChars());
		}
	}
}
