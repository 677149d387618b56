/*
 * Pairs a transfer item with the specification that selected it. It also holds a pattern string
 * and flags (selected, pending, completed, depth) that callers set and read. Matching hands the
 * item's path to the specification's MatchesPath. The pattern can be given a single end marker and
 * can be checked for a path cycle that repeats at its tail.
 */
using System;
using AlsaVia.FileSystem;

namespace AlsaVia {
	class FileMatchEntry {
		const char Terminator = '\uffff';
		FileTransferSpecification specification;
		TransferItem item;
		string cachedPath;
		string pattern;
		public bool IsSelected;
		public bool IsPending;
		public bool IsCompleted;
		public int Depth;

		public FileMatchEntry(TransferItem item, FileTransferSpecification specification, string pattern) {
			this.item = item;
			this.specification = specification;
			this.pattern = pattern;
		}

		public TransferItem Item {
			get { return item; }
		}

		public FileTransferSpecification Specification {
			get { return specification; }
		}

		public string ItemPath {
			get { return item.Path; }
		}

		public string CachedPath {
			get { return cachedPath; }
			set { cachedPath = value; }
		}

		public string Pattern {
			get { return pattern; }
		}

		public bool Matches(char[] separators, TransferFileListMatchMode matchMode) {
			return specification.MatchesPath(item.Path, separators, matchMode);
		}

		public void UpdateItem(TransferItem newItem) {
			this.item = newItem;
			// Only a link entry that has no pattern yet takes the new item's path as its pattern;
			// an existing pattern is kept.
			if (newItem.IsLink && pattern == null)
				pattern = newItem.Path;
		}

		public void AppendTerminator(char[] separators) {
			// Trailing separators are trimmed before the marker is added. Because the marker is
			// then the last character, a second call adds nothing more.
			pattern = pattern.TrimEnd(separators);
			if (pattern.Length == 0 || pattern[pattern.Length - 1] != Terminator)
				pattern += Terminator;
		}

		public bool HasRepeatedSegment(char[] separators) {
			// Returns true when the stretch from the previous copy of the last segment matches the
			// stretch before it. For "/x/a/x/a/x" the last segment is "/x" and the head is
			// "/x/a/x/a". The middle stretch is "/x/a" and the earlier one is also "/x/a", so the
			// result is true. No separator, or a separator only at index 0, gives false.
			int lastSeparator = pattern.LastIndexOfAny(separators);
			if (lastSeparator <= 0)
				return false;
			string lastSegment = pattern.Substring(lastSeparator);
			string head = pattern.Substring(0, lastSeparator);
			int previousIndex = head.LastIndexOf(lastSegment, StringComparison.Ordinal);
			if (previousIndex <= 0)
				return false;
			string middle = head.Substring(previousIndex);
			string rest = head.Substring(0, previousIndex);
			int earlierIndex = rest.LastIndexOf(lastSegment, StringComparison.Ordinal);
			if (earlierIndex < 0)
				return false;
			string earlier = rest.Substring(earlierIndex);
			return middle == earlier;
		}

		public override string ToString() {
			return item.Path;
		}
	}
}
