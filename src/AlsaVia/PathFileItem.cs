/*
 * Describes a file or directory known only by its path, name and length. It reports no timestamps
 * and is never a link. The kind is fixed when CreateFile or CreateDirectory builds it, and
 * afterwards only the length can change, through SetLength.
 */
using System;
using System.IO;
using AlsaVia.FileSystem;

namespace AlsaVia
{
	class PathFileItem : FileItem
	{
		string path;
		string name;
		long length;
		bool isFile;

		PathFileItem(bool isFile, string path, string name, long length)
		{
			this.path = path;
			this.name = name;
			this.length = length;
			this.isFile = isFile;
		}

		public static PathFileItem CreateFile(string path, string name, long length)
		{
			return new PathFileItem(true, path, name, length);
		}

		public static PathFileItem CreateDirectory(string path, string name)
		{
			// Directories always report a length of zero.
			return new PathFileItem(false, path, name, 0L);
		}

		/// <summary>
		/// Lets a length that was unknown at creation, such as -1, be filled in later.
		/// </summary>
		public void SetLength(long length)
		{
			this.length = length;
		}

		public override string Name
		{
			get
			{
				return this.name;
			}
		}

		public override string Path
		{
			get
			{
				return this.path;
			}
		}

		public override long Length
		{
			get
			{
				return this.length;
			}
		}

		/// <summary>
		/// All three timestamps are reported as absent rather than guessed.
		/// </summary>
		protected override DateTime? GetLastWriteTime()
		{
			return null;
		}

		protected override DateTime? GetLastAccessTime()
		{
			return null;
		}

		protected override DateTime? GetCreationTime()
		{
			return null;
		}

		public override bool IsFile
		{
			get
			{
				return this.isFile;
			}
		}

		public override bool IsDirectory
		{
			get
			{
				return !this.isFile;
			}
		}

		public override bool IsLink
		{
			get
			{
				return false;
			}
		}
	}
}
