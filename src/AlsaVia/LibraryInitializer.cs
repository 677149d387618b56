using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace AlsaVia
{
	/// <summary>
	/// Library-wide constants and path helpers of the SFTP and SCP clients. Written from its callers
	/// (Sftp, Scp, SftpItem, SftpItemCollection, the path validators); it stands nowhere in the parts.
	/// </summary>
	internal static class LibraryInitializer
	{
		public static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

		public static readonly char DirectorySeparatorChar = Path.DirectorySeparatorChar;
		public static readonly char AltDirectorySeparatorChar = Path.AltDirectorySeparatorChar;
		public static readonly char DirectorySeparator = Path.DirectorySeparatorChar;
		public static readonly char VolumeSeparator = Path.VolumeSeparatorChar;

		/// <summary>The separators of local paths.</summary>
		public static readonly char[] PathSeparators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

		/// <summary>The separators of remote paths (Unix and Windows servers).</summary>
		public static readonly char[] PathDelimiterChars = new char[] { '/', '\\' };

		public static readonly char[] WildcardChars = new char[] { '*', '?' };

		private static int initialized;

		/// <summary>Runs once per process; later calls return at once.</summary>
		public static void Initialize()
		{
			System.Threading.Interlocked.Exchange(ref initialized, 1);
		}

		public static Version GetVersion(Type type)
		{
			return type.Assembly.GetName().Version;
		}

		public static string GetNotActivatedTrialMessage(string product)
		{
			return string.Format(Culture, "The trial version of the {0} component has not been activated or has expired.", product);
		}

		public static bool TryParseInt(string value, out int result)
		{
			return int.TryParse(value, NumberStyles.Integer, Culture, out result);
		}

		/// <summary>Long local paths need no prefix on this platform; the path is returned as given.</summary>
		public static string GetPathForLongAccess(string path)
		{
			return path;
		}

		/// <summary>
		/// A wildcard pattern ('*' any run of characters, '?' one character) as an anchored regular
		/// expression.
		/// </summary>
		public static Regex GlobToRegex(string pattern, bool ignoreCase)
		{
			StringBuilder sb = new StringBuilder("^");
			foreach (char c in pattern)
			{
				if (c == '*')
					sb.Append(".*");
				else if (c == '?')
					sb.Append('.');
				else
					sb.Append(Regex.Escape(c.ToString()));
			}
			sb.Append('$');
			RegexOptions options = RegexOptions.Singleline | RegexOptions.CultureInvariant;
			if (ignoreCase)
				options |= RegexOptions.IgnoreCase;
			return new Regex(sb.ToString(), options);
		}

		/// <summary>
		/// Turns both separators into separator, folds repeated separators and, when asked, drops
		/// a trailing one (the root stays) and makes the path absolute.
		/// </summary>
		public static string PreparePath(string path, char separator, bool trimTrailing, bool rooted)
		{
			if (string.IsNullOrEmpty(path))
				return rooted ? separator.ToString() : path;
			StringBuilder sb = new StringBuilder(path.Length + 1);
			if (rooted && path[0] != '/' && path[0] != '\\')
				sb.Append(separator);
			foreach (char c in path)
			{
				char d = (c == '/' || c == '\\') ? separator : c;
				if (d == separator && sb.Length > 0 && sb[sb.Length - 1] == separator)
					continue;
				sb.Append(d);
			}
			if (trimTrailing && sb.Length > 1 && sb[sb.Length - 1] == separator)
				sb.Length--;
			return sb.ToString();
		}
	}
}
