/*
 * Holds one entry of a listing walk: the current TransferItem, the FileSelector that decides
 * whether it matches, and a pattern string whose trailing segments are checked for repeats.
 */
using System;
using AlsaVia.FileSystem;

namespace AlsaVia
{
	internal class ListingRequest
	{
		/// <summary>
		/// Sentinel that NormalizePattern appends once to the end of the pattern.
		/// </summary>
		private const char PreviousDirectoryMarker = '\uFFFF';
		private FileSelector matcher;
		private TransferItem fileItem;
		private string resolvedPattern;
		private string pattern;
		public bool IsIncluded;
		public bool IsExhausted;
		public bool IsDirectoryScan;
		public int Depth;
		
		public ListingRequest(TransferItem fileItem, FileSelector matcher, string pattern)
		{
			this.fileItem = fileItem;
			this.matcher = matcher;
			this.pattern = pattern;
		}

		public TransferItem FileItem
		{
			get
			{
				return this.fileItem;
			}
		}

		public FileSelector Matcher
		{
			get
			{
				return this.matcher;
			}
		}

		public string FilePath
		{
			get
			{
				return this.fileItem.Path;
			}
		}

		public string ResolvedPattern
		{
			get
			{
				return this.resolvedPattern;
			}
			set
			{
				this.resolvedPattern = value;
			}
		}

		public string Pattern
		{
			get
			{
				return this.pattern;
			}
		}

		public bool MatchesFilter(char[] separators, TransferFileListMatchMode matchMode)
		{
			return this.matcher.IsPathMatch(this.fileItem.Path, separators, matchMode);
		}

		/// <summary>
		/// A link item seeds the pattern with its own path only when no pattern exists yet.
		/// </summary>
		public void UpdateFileItem(TransferItem fileItem)
		{
			this.fileItem = fileItem;
			if (fileItem.IsLink && this.pattern == null)
			{
				this.pattern = fileItem.Path;
			}
		}

		public void NormalizePattern(char[] separators)
		{
			this.pattern = this.pattern.TrimEnd(separators);
			if (this.pattern.Length == 0 || this.pattern[this.pattern.Length - 1] != PreviousDirectoryMarker)
			{
				this.pattern += PreviousDirectoryMarker;
			}
		}

		/// <summary>
		/// True when the span from the second-to-last occurrence of the final segment to that
		/// occurrence is repeated just before it. Example: "/x/a/b/a/b/a/b" has last segment "/b",
		/// previous span "/b/a", earlier span "/b/a", so it returns true; a separator at index 0 or
		/// fewer than three occurrences gives false.
		/// </summary>
		public bool MatchesTrailingSegments(char[] separators)
		{
			int lastSeparator = PathSplitter.LastIndexOfAnyChar(this.pattern, separators);
			if (lastSeparator <= 0)
			{
				return false;
			}
			string lastSegment = this.pattern.Substring(lastSeparator);
			string head = this.pattern.Substring(0, lastSeparator);
			int previousIndex = head.LastIndexOf(lastSegment, StringComparison.Ordinal);
			if (previousIndex <= 0)
			{
				return false;
			}
			string previousSegment = head.Substring(previousIndex);
			string remainder = head.Substring(0, previousIndex);
			int earlierIndex = remainder.LastIndexOf(lastSegment, StringComparison.Ordinal);
			if (earlierIndex < 0)
			{
				return false;
			}
			string earlierSegment = remainder.Substring(earlierIndex);
			return previousSegment == earlierSegment;
		}

		public override string ToString()
		{
			return this.fileItem.Path;
		}
	}
}
