/*
 * Describes which entries a transfer, listing or deletion acts on. ParsePattern turns a user path
 * pattern into a TransferFileList with a base path and include rules, and sets MatchesAllEntries
 * and ExcludesRoot. MatchesPath then tests candidate paths against that list, relative to the base
 * path. Subclasses supply the separator characters and default base path, except that uploads use
 * the library-wide separators. BasePath and MatchesPath read through the file list unless a base
 * path is set explicitly.
 */
using System;
using AlsaVia.FileSystem;
using System.IO;

namespace AlsaVia {
	abstract class FileTransferSpecification {
		TransferFileList fileSet;
		string basePath;
		public bool MatchesAllEntries;
		public bool ExcludesRoot;
		public string Label;
		bool fromOldApi;

		protected FileTransferSpecification(TransferFileList fileSet) {
			this.fileSet = fileSet;
		}

		protected FileTransferSpecification(bool fromOldApi) {
			FromOldApi = fromOldApi;
		}

		public bool FromOldApi {
			get { return fromOldApi; }
			private set { fromOldApi = value; }
		}

		public string BasePath {
			// A base path set here takes precedence over the file list's own base path.
			get { return basePath ?? fileSet.BasePath; }
			set { basePath = value; }
		}

		public TransferFileList FileSet {
			get { return fileSet; }
		}

		public bool MatchesPath(string path, char[] separators, TransferFileListMatchMode matchMode) {
			// Only lengths are compared. A path no longer than the base path counts as a match in
			// the FullPath and IgnoreOutOfChain modes, while RelativePath asks the list about ".".
			// A longer path has the base prefix and leading separators removed, so base "/home"
			// and path "/home/a/b" give "a/b".
			if (path.Length <= BasePath.Length) {
				switch (matchMode) {
					case TransferFileListMatchMode.FullPath:
						return true;
					case TransferFileListMatchMode.IgnoreOutOfChain:
						return true;
					case TransferFileListMatchMode.RelativePath:
						return fileSet.IsMatch(".", matchMode);
					default:
						throw ArgumentErrors.ArgumentOutOfRange("mode", matchMode, "Invalid enum value.");
				}
			}
			else {
				string relativePath = path.Substring(BasePath.Length).TrimStart(separators);
				return fileSet.IsMatch(relativePath, matchMode);
			}
		}

		protected void ParsePattern(string pattern, SearchMode searchMode, FileTransferType transferType) {
			bool endsWithDot;
			bool endsWithSeparator;
			string path = FileSystemHelpers.NormalizePath(pattern, GetSeparators(transferType), transferType == FileTransferType.Upload,
				out endsWithSeparator, out endsWithDot);
			// Backward modes need a named final entry, so a path ending in a separator or dot is
			// rejected.
			if ((searchMode == SearchMode.Backward || searchMode == SearchMode.RecurseBackward) &&
				(endsWithSeparator || endsWithDot))
				throw new ArgumentException("Ambiguous usage of path and mode.", "pattern");

			path = FileSystemHelpers.ReplaceAll(path, "**", "*");
			fileSet = new TransferFileList(path, GetSeparators(transferType));
			int wildcardIndex = pattern.IndexOfAny(LibraryInitializer.WildcardChars);
			int separatorIndex;
			// With no wildcard, the whole path names one entry, and the search mode and transfer
			// type decide the include rules and flags. In each branch, MatchesAllEntries is set
			// only when the path ends in neither a separator nor a dot.
			if (wildcardIndex < 0) {
				switch (searchMode) {
					case SearchMode.Single:
						fileSet.Include("*", SearchMode.Single);
						switch (transferType) {
							case FileTransferType.Download:
							case FileTransferType.Upload:
								if (!endsWithDot && !endsWithSeparator)
									MatchesAllEntries = true;
								if (!endsWithDot)
									ExcludesRoot = !IsRootPath(path, transferType);
								break;
							case FileTransferType.List:
								ExcludesRoot = (!IsRootPath(path, transferType) && !endsWithDot);
								if (!endsWithDot && !endsWithSeparator)
									MatchesAllEntries = true;
								break;
							case FileTransferType.Delete:
								if (!endsWithDot && !endsWithSeparator)
									MatchesAllEntries = true;
								break;
							default:
								throw ArgumentErrors.ArgumentOutOfRange("action", transferType, "Invalid enum value.");
						}
						break;
					case SearchMode.Recurse:
						switch (transferType) {
							case FileTransferType.Download:
							case FileTransferType.Upload:
								if (FromOldApi) {
									fileSet.Include("*", SearchMode.Recurse);
									fileSet.EmptyDirectoriesIncluded = false;
								}
								if (!endsWithDot && !endsWithSeparator)
									MatchesAllEntries = true;
								if (!endsWithDot)
									ExcludesRoot = !IsRootPath(path, transferType);
								break;
							case FileTransferType.List:
								ExcludesRoot = (!IsRootPath(path, transferType) && !endsWithDot);
								if (!endsWithDot && !endsWithSeparator)
									MatchesAllEntries = true;
								break;
							case FileTransferType.Delete:
								// With the old API everything below is included; otherwise the
								// root itself is excluded.
								if (FromOldApi)
									fileSet.Include("*", SearchMode.Recurse);
								else
									ExcludesRoot = true;
								if (!endsWithDot && !endsWithSeparator)
									MatchesAllEntries = true;
								break;
							default:
								throw ArgumentErrors.ArgumentOutOfRange("action", transferType, "Invalid enum value.");
						}
						// The named entry is taken from its parent with all below it; the root or a
						// path ending in a separator or dot gives what is below it.
						if (!FromOldApi) {
							// A named non-root entry jumps to the splitting code below. It keeps
							// searchMode Recurse, so Include receives Recurse with the parent as
							// base.
							if (MatchesAllEntries && !IsRootPath(path, transferType))
								goto case SearchMode.Backward;
							fileSet.Include("*", SearchMode.Recurse);
						}
						break;
					case SearchMode.Backward:
					case SearchMode.RecurseBackward:
						// The path is split at the last canonical separator. "/a/b" gives base
						// "/a" and entry "b", "/b" gives base "/" and entry "b", and "b" gives
						// base "." and entry "b".
						if ((separatorIndex = path.LastIndexOf(GetSeparators(transferType)[0])) >= 0) {
							if (separatorIndex == 0) {
								fileSet.BasePath = path.Substring(0, 1);
								fileSet.Include(path.Substring(separatorIndex + 1), searchMode);
							}
							else {
								fileSet.BasePath = path.Substring(0, separatorIndex);
								fileSet.Include(path.Substring(separatorIndex + 1), searchMode);
							}
						}
						else {
							fileSet.BasePath = ".";
							fileSet.Include(path, searchMode);
						}
						break;
					default:
						throw ArgumentErrors.ArgumentOutOfRange("mode", searchMode, "Invalid enum value.");
				}
				return;
			}
			separatorIndex = path.LastIndexOf(GetSeparators(transferType)[0]);
			if (separatorIndex < 0) {
				fileSet.BasePath = ".";
			}
			else {
				if (wildcardIndex < separatorIndex)
					throw new ArgumentException("Illegal use of wildcards in path.", "pattern");
				if (separatorIndex == 0)
					fileSet.BasePath = path.Substring(0, 1);
				else
					fileSet.BasePath = path.Substring(0, separatorIndex);
				path = path.Substring(separatorIndex + 1);
			}
			fileSet.Include(path, searchMode);
			// For old-API recursive uploads and downloads, empty directories are left out.
			if (searchMode == SearchMode.Recurse && FromOldApi && (transferType == FileTransferType.Upload ||
				transferType == FileTransferType.Download))
				fileSet.EmptyDirectoriesIncluded = false;
		}

		bool IsRootPath(string path, FileTransferType transferType) {
			// An upload path is local. It is the root if it is a lone separator or if its full
			// path equals its own root. Other types compare with the subclass's default base path.
			if (transferType == FileTransferType.Upload) {
				if (path.Length == 1 && path[0] == LibraryInitializer.DirectorySeparator)
					return true;
				path = FileHelper.GetFullPathSafe(path);
				return path == Path.GetPathRoot(path);
			}
			return path == DefaultBasePath;
		}

		protected char[] GetSeparators(FileTransferType transferType) {
			if (transferType == FileTransferType.Upload)
				return LibraryInitializer.PathSeparators;
			return SeparatorChars;
		}

		protected abstract char[] SeparatorChars {
			get;
		}

		protected abstract string DefaultBasePath {
			get;
		}
	}
}
