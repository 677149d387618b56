/*
 * Turns a user path pattern, a search mode and a transfer action into a TransferFileList with a
 * base directory and an include mask, and then tests candidate paths against that list.
 * ParsePattern normalizes the pattern with PathUtilities2.NormalizePath, splits it at the last
 * separator into base path and mask, and sets IncludeChildren and IsRootOnly depending on the mode
 * and action. IsPathMatch later cuts BasePath off a full path and asks the file list whether the
 * rest matches. Subclasses supply the separators and root directory for non-upload actions;
 * uploads use the local directory separators.
 */
using System;
using System.IO;
using AlsaVia.FileSystem;

namespace AlsaVia
{
	internal abstract class FileSelector
	{
		/// <summary>
		/// Built by ParsePattern or passed to the constructor; the bool constructor leaves it null
		/// until ParsePattern assigns it, so BasePath and IsPathMatch must not run before then.
		/// </summary>
		private TransferFileList fileSet;
		/// <summary>
		/// Optional override for BasePath; while null, BasePath reads the file list's own base
		/// path.
		/// </summary>
		private string baseDir;

		/// <summary>
		/// Set by ParsePattern only for wildcard-free patterns in Single or Backward mode that end
		/// in neither a separator nor a dot segment.
		/// </summary>
		public bool IncludeChildren;
		/// <summary>
		/// Set for wildcard-free Single or Backward patterns when the base path is not a root (and,
		/// for most actions, not a dot segment), or for every Backward List under the new API.
		/// </summary>
		public bool IsRootOnly;
		public string OriginalPattern;

		private bool fromOldApi;

		protected abstract char[] SeparatorChars { get; }
		protected abstract string RootDirectory { get; }

		protected FileSelector(TransferFileList fileSet)
		{
			this.fileSet = fileSet;
		}

		protected FileSelector(bool fromOldApi)
		{
			this.FromOldApi = fromOldApi;
		}

		public bool FromOldApi
		{
			get
			{
				return this.fromOldApi;
			}
			private set
			{
				this.fromOldApi = value;
			}
		}

		public string BasePath
		{
			get
			{
				return this.baseDir ?? this.fileSet.BasePath;
			}
			set
			{
				this.baseDir = value;
			}
		}

		public TransferFileList FileSet
		{
			get { return this.fileSet; }
		}

		/// <summary>
		/// A file no longer than BasePath counts as the base itself: IgnoreOutOfChain accepts it,
		/// RelativePath tests ".", any other mode throws. Otherwise the prefix is cut by length,
		/// not compared, and leading separators are trimmed, so BasePath "/data" and
		/// "/data/logs/a.txt" test "logs/a.txt".
		/// </summary>
		public bool IsPathMatch(string file, char[] separators, TransferFileListMatchMode matchMode)
		{
			if (file.Length <= this.BasePath.Length)
			{
				switch (matchMode)
				{
					case TransferFileListMatchMode.IgnoreOutOfChain:
						return true;

					case TransferFileListMatchMode.RelativePath:
						return this.fileSet.IsMatch(".", matchMode);

					default:
						throw ArgumentChecks.CreateArgumentOutOfRange("mode", matchMode, "Invalid enum value.");
				}
			}
			string relativeFile = file.Substring(this.BasePath.Length).TrimStart(separators);
			return this.fileSet.IsMatch(relativeFile, matchMode);
		}

		/// <summary>
		/// Recursive modes reject a pattern ending in a separator or dot segment (the throw at the
		/// end). With a wildcard, only the last segment may hold it and becomes the include mask;
		/// without one, Single and Backward keep the whole path as base, while the recursive modes
		/// use the last segment as mask.
		/// </summary>
		protected void ParsePattern(string pattern, SearchMode traversalMode, FileTransferType transferAction)
		{
			string includePattern;
			bool endsWithDot;
			bool endsWithSeparator;
			char[] separators = this.GetSeparatorChars(transferAction);
			string basePath = PathUtilities2.NormalizePath(pattern, separators, transferAction == FileTransferType.Upload, out endsWithSeparator, out endsWithDot);
			if ((traversalMode != SearchMode.RecurseBackward && traversalMode != SearchMode.Recurse) || (!endsWithSeparator && !endsWithDot))
			{
				basePath = PathUtilities2.ReplaceAll(basePath, "**", "*");
				this.fileSet = new TransferFileList(basePath, separators);
				int wildcardIndex = pattern.IndexOfAny(PathUtilities.WildcardChars);
				if (wildcardIndex >= 0)
				{
					int separatorIndex = basePath.LastIndexOf(separators[0]);
					if (separatorIndex < 0)
					{
						includePattern = basePath;
						basePath = ".";
					}
					else
					{
						if (wildcardIndex < separatorIndex)
						{
							throw new ArgumentException("Illegal use of wildcards in path.", "pattern");
						}
						includePattern = basePath.Substring(separatorIndex + 1);
						if (separatorIndex == 0)
						{
							basePath = basePath.Substring(0, 1);
						}
						else
						{
							basePath = basePath.Substring(0, separatorIndex);
						}
					}
					this.fileSet.BasePath = basePath;
					this.fileSet.Include(includePattern, traversalMode);
					// Old-API Backward uploads and downloads skip empty directories and return
					// here.
					if (traversalMode == SearchMode.Backward && this.FromOldApi && (transferAction == FileTransferType.Upload || transferAction == FileTransferType.Download))
					{
						this.fileSet.EmptyDirectoriesIncluded = false;
						return;
					}
				}
				else
				{
					switch (traversalMode)
					{
						case SearchMode.Single:
							// No wildcard: the normalized pattern, given to the TransferFileList
							// constructor above, is the base, and every entry under it is
							// included.
							this.fileSet.Include("*", SearchMode.Single);
							switch (transferAction)
							{
								case FileTransferType.Upload:
								case FileTransferType.Download:
									if (!endsWithDot && !endsWithSeparator)
									{
										this.IncludeChildren = true;
									}
									if (!endsWithDot)
									{
										// The return also skips the break that follows; a pattern
										// ending in a dot segment leaves IsRootOnly false.
										this.IsRootOnly = !this.IsRootPath(basePath, transferAction);
										return;
									}
									break;
								case FileTransferType.Delete:
									this.IsRootOnly = (!this.IsRootPath(basePath, transferAction) && !endsWithDot);
									if (!endsWithDot && !endsWithSeparator)
									{
										this.IncludeChildren = true;
										return;
									}
									break;
								case FileTransferType.List:
									if (!endsWithDot && !endsWithSeparator)
									{
										this.IncludeChildren = true;
										return;
									}
									break;
								default:
									throw ArgumentChecks.CreateArgumentOutOfRange("action", transferAction, "Invalid enum value.");
							}
							break;
						case SearchMode.Backward:
							switch (transferAction)
							{
								case FileTransferType.Upload:
								case FileTransferType.Download:
									if (this.FromOldApi)
									{
										this.fileSet.Include("*", SearchMode.Backward);
										this.fileSet.EmptyDirectoriesIncluded = false;
									}
									if (!endsWithDot && !endsWithSeparator)
									{
										this.IncludeChildren = true;
									}
									if (!endsWithDot)
									{
										this.IsRootOnly = !this.IsRootPath(basePath, transferAction);
										return;
									}
									break;
								case FileTransferType.Delete:
									this.IsRootOnly = (!this.IsRootPath(basePath, transferAction) && !endsWithDot);
									if (!endsWithDot && !endsWithSeparator)
									{
										this.IncludeChildren = true;
										return;
									}
									break;
								case FileTransferType.List:
									if (this.FromOldApi)
									{
										this.fileSet.Include("*", SearchMode.Backward);
									}
									else
									{
										this.IsRootOnly = true;
									}
									if (!endsWithDot && !endsWithSeparator)
									{
										this.IncludeChildren = true;
										return;
									}
									break;
								default:
									throw ArgumentChecks.CreateArgumentOutOfRange("action", transferAction, "Invalid enum value.");
							}
							break;
						case SearchMode.Recurse:
						case SearchMode.RecurseBackward:
						{
							// Recursion example: "/a/b" gives base "/a" and mask "b"; "/b" gives
							// base "/" and mask "b"; "b" gives base "." and mask "b".
							int lastSeparatorIndex = basePath.LastIndexOf(separators[0]);
							if (lastSeparatorIndex < 0)
							{
								this.fileSet.BasePath = ".";
								this.fileSet.Include(basePath, traversalMode);
								return;
							}
							if (lastSeparatorIndex == 0)
							{
								this.fileSet.BasePath = basePath.Substring(0, 1);
								this.fileSet.Include(basePath.Substring(lastSeparatorIndex + 1), traversalMode);
								return;
							}
							this.fileSet.BasePath = basePath.Substring(0, lastSeparatorIndex);
							this.fileSet.Include(basePath.Substring(lastSeparatorIndex + 1), traversalMode);
							break;
						}
						default:
							throw ArgumentChecks.CreateArgumentOutOfRange("mode", traversalMode, "Invalid enum value.");
					}
				}
				return;
			}
			throw new ArgumentException("Ambiguous usage of path and mode.", "pattern");
		}

		/// <summary>
		/// For uploads a lone directory separator or a full local path equal to its own volume
		/// root, such as "C:\", counts as root; other actions compare exactly with the subclass's
		/// RootDirectory.
		/// </summary>
		private bool IsRootPath(string path, FileTransferType transferAction)
		{
			if (transferAction == FileTransferType.Upload)
			{
				if (path.Length == 1 && path[0] == PathUtilities.DirectorySeparator)
				{
					return true;
				}
				path = LocalFileHelper.ToFullPath(path);
				return path == Path.GetPathRoot(path);
			}
			else
			{
				return path == this.RootDirectory;
			}
		}

		/// <summary>
		/// Uploads work on local paths, so they use the local directory separators; other actions
		/// use the subclass's separators.
		/// </summary>
		protected char[] GetSeparatorChars(FileTransferType transferAction)
		{
			if (transferAction != FileTransferType.Upload)
			{
				return this.SeparatorChars;
			}
			return PathUtilities.DirectorySeparators;
		}
	}
}
