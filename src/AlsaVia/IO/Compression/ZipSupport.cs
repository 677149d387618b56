using AlsaVia.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlsaVia.IO.Compression
{
	/// <summary>Which optional archive features a ZipArchiveOptions allows.</summary>
	[Flags]
	internal enum ZipArchiveOptionsFlags
	{
		None = 0,
		Deflate64Allowed = 1,
		LzmaAllowed = 2,
		AlternateStreamAllowed = 4,
		AlternateBackSlashAllowed = 8,
	}

	/// <summary>The name characters of NTFS alternate stream names ("file:stream").</summary>
	internal static class NTFSAlternateStreamName
	{
		/// <summary>A stream name cannot begin with the separator of its file name.</summary>
		public static readonly char[] DirectoryNameCharInvalidAsFirstCharOfAlternateStreamName = new char[] { ':' };

		public static readonly char[] InvalidNameChars = new char[] { '/', '\\', '\0' };
	}

	/// <summary>Marks a public entry point of the API.</summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
	internal sealed class ApiEntryAttribute : Attribute
	{
		public bool Tracked { get; set; }
	}

	/// <summary>Process-wide crypto choices of the archive.</summary>
	internal static class CryptoSettings
	{
		public static bool ForceManagedAes { get; set; }

		/// <summary>True when the system enforces FIPS-approved algorithms only.</summary>
		public static bool FipsMode
		{
			get { return false; }
		}
	}

	/// <summary>The times (and kind) a new item takes from the local file it comes from.</summary>
	internal class ItemMetadata
	{
		public ItemMetadata()
		{
		}

		public ItemMetadata(string localPath, bool isFile)
		{
			if (localPath == null)
			{
				LastWriteTime = DateTime.Now;
				return;
			}
			FileSystemInfo info = isFile ? (FileSystemInfo)new FileInfo(localPath) : new DirectoryInfo(localPath);
			if (!info.Exists)
			{
				LastWriteTime = DateTime.Now;
				return;
			}
			LastWriteTime = info.LastWriteTime;
			LastAccessTime = info.LastAccessTime;
			CreationTime = info.CreationTime;
		}

		public DateTime? LastWriteTime { get; set; }
		public DateTime? LastAccessTime { get; set; }
		public DateTime? CreationTime { get; set; }
	}

	internal static class EnumHelper
	{
		public static SearchMode ToSearchMode(ArchiveTraversalMode mode)
		{
			switch (mode)
			{
				case ArchiveTraversalMode.Recursive: return SearchMode.Recurse;
				case ArchiveTraversalMode.NonRecursive: return SearchMode.Single;
				case ArchiveTraversalMode.DeepMatch: return SearchMode.RecurseBackward;
				default: throw new ArgumentOutOfRangeException("mode", mode, "Argument value is not valid.");
			}
		}

		public static OverwriteMode ToOverwriteMode(ArchiveActionOnExistingFile action)
		{
			switch (action)
			{
				case ArchiveActionOnExistingFile.ThrowException: return OverwriteMode.ThrowException;
				case ArchiveActionOnExistingFile.SkipAll: return OverwriteMode.Skip;
				case ArchiveActionOnExistingFile.OverwriteAll: return OverwriteMode.Overwrite;
				case ArchiveActionOnExistingFile.OverwriteOlder: return OverwriteMode.OverwriteIfOlder;
				case ArchiveActionOnExistingFile.OverwriteDifferentSize: return OverwriteMode.OverwriteIfDifferentSize;
				default: throw new ArgumentOutOfRangeException("action", action, "Argument value is not valid.");
			}
		}
	}

	/// <summary>Sorts archive items with a comparer of a derived item type.</summary>
	internal class ComparerAdapter<T> : IComparer<ArchiveItem> where T : ArchiveItem
	{
		private readonly IComparer<T> _comparer;

		public ComparerAdapter(IComparer<T> comparer)
		{
			_comparer = comparer;
		}

		public int Compare(ArchiveItem x, ArchiveItem y)
		{
			return _comparer.Compare((T)x, (T)y);
		}
	}

	/// <summary>Messages of the event argument checks.</summary>
	internal static class Res
	{
		public const string Global_InvalidActionForState = "Action '{0}' is not possible in the current state.";
		public const string Global_PathNull = "Path cannot be null.";
		public const string Global_PathEmpty = "Path cannot be empty.";
		public const string Global_PathContainsInvalidChar = "Path contains invalid character ('{0}').";
	}

	internal static class StreamHelper
	{
		public static void CopyAll(Stream source, Stream destination)
		{
			source.CopyTo(destination);
		}

		/// <summary>Copies exactly count bytes.</summary>
		public static void Copy(Stream source, Stream destination, long count)
		{
			byte[] buffer = new byte[65536];
			while (count > 0)
			{
				int n = source.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
				if (n <= 0)
					throw new ZipException("Invalid or corrupted ZIP archive.", new ZipException("Unexpected end of the archive.", ArchiveProblemType.CorruptedArchive));
				destination.Write(buffer, 0, n);
				count -= n;
			}
		}
	}

	internal static class PathHelper
	{
		public static readonly char[] InvalidPathChars = Path.GetInvalidPathChars();

		public static string GetFullPath(string path)
		{
			return Path.GetFullPath(path);
		}

		/// <summary>The file behind a stream, when it is a file stream.</summary>
		public static string GetStreamPath(Stream stream)
		{
			FileStream fs = stream as FileStream;
			return fs == null ? null : fs.Name;
		}

		public static void SetFileTimes(string filePath, ZipItem item, FileItemDateTimeType times)
		{
			// The creation time goes first: where a system cannot keep it, setting it moves the
			// last write time.
			if ((times & FileItemDateTimeType.CreationTime) != 0 && item.CreationTime != null)
				File.SetCreationTime(filePath, item.CreationTime.Value);
			if ((times & FileItemDateTimeType.LastWriteTime) != 0 && item.LastWriteTime != null)
				File.SetLastWriteTime(filePath, item.LastWriteTime.Value);
			if ((times & FileItemDateTimeType.LastAccessTime) != 0 && item.LastAccessTime != null)
				File.SetLastAccessTime(filePath, item.LastAccessTime.Value);
		}
	}

	/// <summary>Archive paths: '/' separated, rooted at "/".</summary>
	internal static class ArchivePath
	{
		public static readonly char[] LocalSeparators = Path.DirectorySeparatorChar == Path.AltDirectorySeparatorChar
			? new char[] { Path.DirectorySeparatorChar }
			: new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

		/// <summary>The path without root or trailing separator, "." and ".." resolved, joined by separator.</summary>
		public static string Canonicalize(ZipArchiveOptions options, string path, char separator, bool keepSpecialChars)
		{
			List<string> parts = new List<string>();
			foreach (string part in path.Split(options.dirChars))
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
			return string.Join(separator.ToString(), parts);
		}

		/// <summary>The rooted form in which the directory keeps its items ("/a/b").</summary>
		public static string Normalize(ZipArchiveOptions options, string path, bool keepSpecialChars)
		{
			return "/" + Canonicalize(options, path, '/', keepSpecialChars);
		}

		public static string ReplaceName(string path, string newName)
		{
			int i = path.LastIndexOf('/');
			return (i < 0 ? "" : path.Substring(0, i + 1)) + newName;
		}

		/// <summary>The directory part (before the last separator) and the name part of a path.</summary>
		internal static void Split(string path, char[] separators, out string directory, out string name)
		{
			string trimmed = path.Length > 1 ? path.TrimEnd(separators) : path;
			int i = trimmed.LastIndexOfAny(separators);
			if (i < 0)
			{
				directory = ".";
				name = trimmed;
				return;
			}
			directory = i == 0 ? trimmed.Substring(0, 1) : trimmed.Substring(0, i);
			name = trimmed.Substring(i + 1);
		}
	}

	internal static class WildcardHelper
	{
		private static readonly char[] Wildcards = new char[] { '*', '?' };

		/// <summary>Wildcards may stand only in the last part of a path.</summary>
		public static bool HasIllegalWildcards(string path, char[] separators)
		{
			int lastSeparator = path.LastIndexOfAny(separators);
			return lastSeparator >= 0 && path.IndexOfAny(Wildcards, 0, lastSeparator) >= 0;
		}

		/// <summary>A backward match needs a name to look for: a path ending in a separator has none.</summary>
		public static bool IsAmbiguous(string path, char[] separators)
		{
			return path.Length > 0 && Array.IndexOf(separators, path[path.Length - 1]) >= 0;
		}
	}

	/// <summary>One selection of a multi-file operation: a TransferFileList.</summary>
	internal class FileSetSource
	{
		public FileSetSource(TransferFileList list)
		{
			List = list;
		}

		public TransferFileList List { get; protected set; }
	}

	/// <summary>
	/// A selection from a path with a mask in its last part ("dir/*.txt") and a search mode: the
	/// base directory is the part before the mask.
	/// </summary>
	internal class TransferFileSetEnumerator : FileSetSource
	{
		public TransferFileSetEnumerator(TransferFileList list)
			: base(list)
		{
		}

		public TransferFileSetEnumerator(ZipArchiveOptions options, string path, SearchMode mode, ArchiveOperation operation, bool fromOldApi)
			: base(null)
		{
			char[] separators;
			string basePath, mask;
			if (operation == ArchiveOperation.Add)
			{
				separators = ArchivePath.LocalSeparators;
				ArchivePath.Split(Path.GetFullPath(path), separators, out basePath, out mask);
			}
			else
			{
				separators = new char[] { '/' };
				string canonical = ArchivePath.Normalize(options, path, false);
				ArchivePath.Split(canonical, separators, out basePath, out mask);
				// The root itself selects what is in it.
				if (mask.Length == 0)
					mask = "*";
			}
			TransferFileList list = new TransferFileList(basePath, separators);
			list.Include(mask, mode);
			List = list;
		}
	}

	/// <summary>The selections of one operation.</summary>
	internal class FileSetEnumerator : List<FileSetSource>
	{
		public FileSetEnumerator()
		{
		}

		public FileSetEnumerator(FileSetSource source)
		{
			Add(source);
		}
	}
}

namespace AlsaVia.IO.Compression.Legacy
{
	/// <summary>The paths (or masks) of the older multi-file methods, with one traversal mode for all.</summary>
	public class FileSet : IEnumerable<string>
	{
		private readonly List<string> _items = new List<string>();

		public FileSet()
		{
		}

		public FileSet(string path, ArchiveTraversalMode mode)
		{
			_items.Add(path);
			TraversalMode = mode;
		}

		public IList<string> Items { get { return _items; } }

		public ArchiveTraversalMode TraversalMode { get; set; }

		public IEnumerator<string> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}
}
