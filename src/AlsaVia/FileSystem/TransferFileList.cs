using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace AlsaVia.FileSystem
{
	/// <summary>
	/// A set of files for a multi-file operation: a base path and include rules, each a mask
	/// ('*' within a segment, '?' one character, '**' any number of directories) with a search mode.
	/// Paths given to IsMatch are relative to the base path.
	/// </summary>
	public class TransferFileList
	{
		private readonly List<Rule> rules = new List<Rule>();
		private readonly char[] separators;
		private string basePath;
		private bool emptyDirectoriesIncluded = true;
		private bool isCaseSensitive = true;

		public TransferFileList(string basePath)
			: this(basePath, new char[] { '/', '\\' })
		{
		}

		/// <summary>The set of items under basePath matching mask at any depth ("*.txt", "**/*.txt").</summary>
		public TransferFileList(string basePath, string mask)
			: this(basePath)
		{
			Include(mask, SearchMode.RecurseBackward);
		}

		public TransferFileList(string basePath, char[] separators)
		{
			if (separators == null || separators.Length == 0)
				throw new ArgumentException("At least one separator is needed.", "separators");
			this.basePath = basePath;
			this.separators = separators;
		}

		public string BasePath
		{
			get { return basePath; }
			set { basePath = value; }
		}

		/// <summary>When false, directories are not selected as items of their own, only the files in them.</summary>
		public bool EmptyDirectoriesIncluded
		{
			get { return emptyDirectoriesIncluded; }
			set { emptyDirectoriesIncluded = value; }
		}

		public bool IsCaseSensitive
		{
			get { return isCaseSensitive; }
			set
			{
				isCaseSensitive = value;
				foreach (Rule rule in rules)
					rule.Compile(this);
			}
		}

		/// <summary>Adds a rule: mask (relative to the base path) selected as mode says.</summary>
		public void Include(string mask, SearchMode mode)
		{
			if (mask == null)
				throw new ArgumentNullException("mask");
			Rule rule = new Rule(Unify(mask).Trim(separators[0]), mode);
			rule.Compile(this);
			rules.Add(rule);
		}

		/// <summary>Whether the relative path is selected (or, with IgnoreOutOfChain, may lead to a selected item).</summary>
		public bool IsMatch(string path, TransferFileListMatchMode mode)
		{
			path = Unify(path).Trim(separators[0]);
			foreach (Rule rule in rules)
			{
				if (rule.Matches(path))
					return true;
				if (mode == TransferFileListMatchMode.IgnoreOutOfChain && rule.MayLeadTo(path))
					return true;
			}
			return false;
		}

		private string Unify(string path)
		{
			for (int i = 1; i < separators.Length; i++)
				path = path.Replace(separators[i], separators[0]);
			return path;
		}

		private sealed class Rule
		{
			private readonly string mask;
			private readonly SearchMode mode;
			private Regex whole;
			private Regex[] prefixes;

			public Rule(string mask, SearchMode mode)
			{
				this.mask = mask;
				this.mode = mode;
			}

			public void Compile(TransferFileList owner)
			{
				string sep = Regex.Escape(owner.separators[0].ToString());
				RegexOptions options = RegexOptions.CultureInvariant | (owner.isCaseSensitive ? 0 : RegexOptions.IgnoreCase);
				string body = ToRegex(mask, sep);
				switch (mode)
				{
					case SearchMode.Single:
					case SearchMode.Backward:
						whole = new Regex("^" + body + "$", options);
						break;
					case SearchMode.Recurse:
						// The item and everything below it.
						whole = new Regex("^" + body + "(" + sep + ".*)?$", options);
						break;
					case SearchMode.RecurseBackward:
						// The mask in the base directory or in any directory below it.
						whole = new Regex("^(.*" + sep + ")?" + body + "$", options);
						break;
					default:
						throw new ArgumentOutOfRangeException("mode", mode, "Invalid enum value.");
				}
				// The directories on the way to a match of a mask with several segments.
				string[] segments = mask.Split(owner.separators[0]);
				prefixes = new Regex[segments.Length - 1];
				for (int i = 0; i < prefixes.Length; i++)
					prefixes[i] = new Regex("^" + ToRegex(string.Join(owner.separators[0].ToString(), segments, 0, i + 1), sep) + "$", options);
			}

			public bool Matches(string path)
			{
				return whole.IsMatch(path);
			}

			public bool MayLeadTo(string path)
			{
				if (mode == SearchMode.RecurseBackward || mask.Contains("**"))
					return true;
				foreach (Regex prefix in prefixes)
					if (prefix.IsMatch(path))
						return true;
				return false;
			}

			private static string ToRegex(string mask, string sep)
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < mask.Length; i++)
				{
					char c = mask[i];
					if (c == '*' && i + 1 < mask.Length && mask[i + 1] == '*')
					{
						i++;
						// "**/" stands for any number of directories, a lone "**" for any text.
						if (i + 1 < mask.Length && Regex.Escape(mask[i + 1].ToString()) == sep)
						{
							i++;
							sb.Append("(.*" + sep + ")?");
						}
						else
							sb.Append(".*");
					}
					else if (c == '*')
						sb.Append("[^" + sep + "]*");
					else if (c == '?')
						sb.Append("[^" + sep + "]");
					else
						sb.Append(Regex.Escape(c.ToString()));
				}
				return sb.ToString();
			}
		}
	}
}
