/*
 * Static helpers for separators, wildcard patterns, path normalization, buffer-argument checks,
 * version lookup, time comparison and delayed work. The static constructor fills the separator
 * arrays from the platform's Path characters once. Mono version, corlib version and corlib
 * location are computed on first use and cached in static fields, with 0 or null meaning not yet
 * computed. A failed lookup caches a fallback value, so later calls do not retry. CombinePath and
 * CombinePathWithBase both do their work through NormalizePath, which splits, filters and rejoins
 * segments.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using ThreadTimer = System.Threading.Timer;

namespace AlsaVia
{
	internal static class PathUtils
	{
		/// <summary>
		/// Filled once by the static constructor and read by IsValidFileName, so the platform's
		/// list is fetched only once.
		/// </summary>
		static char[] invalidFileNameChars;
		public static readonly char[] PathSeparators;
		public static readonly char[] PathSeparatorsAndVolume;
		public static readonly char[] UnixAndWindowsSeparators = new char[] { '/', '\\' };
		public static readonly char[] WildcardChars = new char[] { '*', '?' };

		/// <summary>
		/// 0 means not yet probed and -1 means probed but no usable Mono version was found;
		/// GetMonoMajorVersion turns -1 into null.
		/// </summary>
		static int monoMajorVersion;
		static Version corlibVersion;
		public static readonly Version ZeroVersion = new Version(0, 0, 0, 0);
		static string corlibLocation;

		static PathUtils()
		{
			invalidFileNameChars = GetInvalidFileNameChars();
			// When the platform reports the same character for both separators, only one is
			// stored, so TrimEnd and Split get no duplicate.
			if (DirectorySeparator == AltDirectorySeparator)
			{
				PathSeparators = new char[] { DirectorySeparator };
				PathSeparatorsAndVolume = new char[] { DirectorySeparator, VolumeSeparator };
			}
			else
			{
				PathSeparators = new char[] { DirectorySeparator, AltDirectorySeparator };
				PathSeparatorsAndVolume = new char[] { DirectorySeparator, AltDirectorySeparator, VolumeSeparator };
			}
		} // static constructor

		public static CultureInfo InvariantCulture { get { return CultureInfo.InvariantCulture; } }

		public static Regex WildcardToRegex(string pattern, bool caseSensitive)
		{
			return WildcardToRegexWithOptions(pattern, caseSensitive, true, true);
		} // WildcardToRegex

		public static Regex WildcardToRegexWithOptions(string pattern, bool caseSensitive, bool matchStart, bool matchEnd)
		{
			RegexOptions regexOptions;
			if (caseSensitive) regexOptions = RegexOptions.None;
			else regexOptions = RegexOptions.IgnoreCase;
			// Escaping first makes regex metacharacters literal, so only the escaped wildcards are
			// rewritten. For example, "a*.txt" escapes to "a\*\.txt", becomes "a.*\.txt", and with
			// both anchors gives "^a.*\.txt$".
			pattern = Regex.Escape(pattern);
			pattern = pattern.Replace(@"\*", ".*").Replace(@"\?", ".");
			if (matchStart) pattern = "^" + pattern;
			if (matchEnd) pattern += "$";
			return new Regex(pattern, regexOptions);
		} // WildcardToRegexWithOptions

		public static string TrimTrailingSeparators(string path)
		{
			// If a path made only of separators trims to nothing, the root separator is returned
			// instead, so "/" and "//" both give the platform separator rather than an empty
			// string.
			path = path.TrimEnd(PathSeparators);
			if (path.Length == 0)
				path = DirectorySeparator.ToString();
			return path;
		} // TrimTrailingSeparators

		public static void ValidateBufferArgs(byte[] buffer, int offset, int count)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			// An offset equal to buffer.Length is allowed, so an empty range at the very end
			// passes when count is 0.
			if (offset < 0 || offset > buffer.Length)
				throw new ArgumentOutOfRangeException("offset", "Buffer offset is out of range.");
			if (count < 0)
				throw new ArgumentOutOfRangeException("count", "Count is negative.");
			var end = offset + count;
			// The end < 0 test catches int overflow when offset + count passes int.MaxValue and
			// wraps negative.
			if (end < 0 || end > buffer.Length)
				throw new ArgumentOutOfRangeException("count", "Part of data is outside the buffer.");
		} // ValidateBufferArgs

		public static Version GetAssemblyVersion(Assembly assembly)
		{
			if (assembly == null) throw new ArgumentNullException("assembly");
			return assembly.GetName().Version;
		} // GetAssemblyVersion

		public static Version GetTypeVersion(Type type)
		{
			if (type == null) throw new ArgumentNullException("type");
			var name = type.AssemblyQualifiedName;
			var start = name.IndexOf("ersion=");
			if (start < 0)
				return new Version(0, 0);
			start += 7;
			var end = name.IndexOf(",", start);
			if (start < 0)
				return new Version(0, 0);
			var version = name.Substring(start, end - start).Trim();
			return new Version(version);
		} // GetTypeVersion

		public static Version GetLibraryVersion()
		{
			return GetTypeVersion(typeof(PathUtils));
		} // GetLibraryVersion

		public static void CheckPlatformSupport()
		{
			var message = string.Format(InvariantCulture, "This component has been compiled for {0}. Please use assemblies compiled for your platform.", FrameworkDescription);
			var platform = System.Environment.OSVersion.Platform;
			var isUnsupportedRuntime = platform == PlatformID.Unix && CorlibVersion.ToString() == "2.0.5.0";
			if (platform == PlatformID.WinCE || isUnsupportedRuntime)
				throw new NotSupportedException(message);
		} // CheckPlatformSupport

		public static string FrameworkDescription
		{
			get { return ".NET Framework 4.x and Mono"; }
		} // FrameworkDescription

		public static string NewLine
		{
			get { return System.Environment.NewLine; }
		} // NewLine

		public static char DirectorySeparator
		{
			get { return Path.DirectorySeparatorChar; }
		} // DirectorySeparator

		public static char AltDirectorySeparator
		{
			get { return Path.AltDirectorySeparatorChar; }
		} // AltDirectorySeparator

		public static char VolumeSeparator
		{
			get { return Path.VolumeSeparatorChar; }
		} // VolumeSeparator

		public static char[] GetInvalidFileNameChars()
		{
			return Path.GetInvalidFileNameChars();
		} // GetInvalidFileNameChars

		public static bool IsValidFileName(string value)
		{
			if (value == null) throw new ArgumentNullException("value");
			// Returns true only when the value has no character from the platform's invalid
			// file-name set, which is cached at type load.
			return value.IndexOfAny(invalidFileNameChars) < 0;
		} // IsValidFileName

		public static string CombinePath(string path, string currentPath, char[] separators)
		{
			return CombinePathWithBase(path, currentPath, separators, false, false);
		} // CombinePath

		/// <summary>
		/// An empty path returns currentPath unchanged, without normalizing it. A path that starts
		/// with any separator is rooted, and currentPath is ignored. Otherwise both are joined with
		/// separators[0] and normalized. Example: "b/../c" on "/a" with '/' and resolveDots gives
		/// "/a/b/../c", then "/a/c".
		/// </summary>
		public static string CombinePathWithBase(string path, string currentPath, char[] separators, bool resolveDots, bool keepTrailingSeparator)
		{
			if (path == null) throw new ArgumentNullException("path");
			if (currentPath == null) throw new ArgumentNullException("currentPath");
			if (currentPath.Length == 0) throw new ArgumentException("Path cannot be empty.", "currentPath");
			if (separators == null) throw new ArgumentNullException("separators");
			if (separators.Length == 0) throw new ArgumentException("Array cannot be empty.", "separators");
			if (path.Length == 0) return currentPath;
			if (Array.IndexOf(separators, path[0]) >= 0) return NormalizePath(path, separators, resolveDots, keepTrailingSeparator);
			return NormalizePath(currentPath + separators[0] + path, separators, resolveDots, keepTrailingSeparator);
		} // CombinePathWithBase

		public static string NormalizePath(string path, char[] separators, bool resolveDots, bool keepTrailingSeparator)
		{
			if (path == null) throw new ArgumentNullException("path");
			if (path.Length == 0) throw new ArgumentException("Path cannot be empty.", "path");
			if (separators == null) throw new ArgumentNullException("separators");
			if (separators.Length == 0) throw new ArgumentException("Array cannot be empty.", "separators");
			// Output always uses separators[0], so with separators {'/', '\\'} the input "a\\b"
			// comes out as "a/b".
			var realSeparator = separators[0].ToString();
			var isRoot = Array.IndexOf(separators, path[0]) >= 0;
			var tot = path.Length;
			// Trailing separators are cut before splitting; tot keeps the original length so
			// slashAtEnd can tell whether any were removed.
			path = path.TrimEnd(separators);
			if (path.Length == 0)
				return realSeparator;
			var slashAtEnd = keepTrailingSeparator && path.Length < tot;
			// sub counts ".." segments that climb above the start. They are put back at the front
			// of relative paths and dropped for rooted ones: "../../x" stays "../../x", while
			// "/../x" becomes "/x".
			var sub = 0;
			var list = new List<string>();
			var ps = path.Split(separators);
			int i;
			for (i = 0; i < ps.Length; i++)
			{
				switch (ps[i])
				{
					// Empty segments come from the leading separator or from doubled separators;
					// skipping them turns "a//b" into "a/b".
					case "":
						continue;
					case ".": // this dir - remove
						if (!resolveDots)
							list.Add(ps[i]);
						continue;
					case "..": // go up
						if (!resolveDots)
						{
							list.Add(ps[i]);
							continue;
						}
						if (list.Count > 0)
							list.RemoveAt(list.Count - 1);
						else
							sub++;
						continue;
				} // switch
				list.Add(ps[i]);
			} // for i
			if (!isRoot)
			for (i=0;i<sub;i++)
				list.Insert (i, "..");
			// When every segment cancels out, a rooted path gives the separator and a relative one
			// gives ".". For example, "a/.." with resolveDots gives ".".
			if (list.Count == 0)
			{
				if (isRoot) return realSeparator;
				path = ".";
			}
			else if (list.Count == 1)
				path = list[0];
			else
				path = string.Join(realSeparator, list.ToArray());
			if (isRoot) path = realSeparator + path;
			if (slashAtEnd) return path + realSeparator;
			return path;
		} // NormalizePath

		public static int? CompareTimesByGranularity(DateTime? time0, DateTime? time1, TimeComparisonType granularity)
		{
			if (time0.HasValue && time1.HasValue)
			{
				var dateTime0 = time0.Value;
				var dateTime1 = time1.Value;
				// Times are converted to UTC only when both kinds are set and they differ; an
				// Unspecified time is compared as it stands.
				if (dateTime0.Kind != DateTimeKind.Unspecified && dateTime1.Kind != DateTimeKind.Unspecified && dateTime0.Kind != dateTime1.Kind)
				{
					dateTime0 = dateTime0.ToUniversalTime();
					dateTime1 = dateTime1.ToUniversalTime();
				}
				switch (granularity)
				{
					// Truncates both times to whole seconds, so values that differ only below one
					// second compare equal.
					case TimeComparisonType.Milliseconds:
						dateTime0 = new DateTime(dateTime0.Year, dateTime0.Month, dateTime0.Day, dateTime0.Hour, dateTime0.Minute, dateTime0.Second);
						dateTime1 = new DateTime(dateTime1.Year, dateTime1.Month, dateTime1.Day, dateTime1.Hour, dateTime1.Minute, dateTime1.Second);
						break;
					case TimeComparisonType.Seconds:
						// Clearing the lowest bit of the seconds rounds down to even seconds, so
						// 10:00:07 and 10:00:06 both become 10:00:06 and compare equal.
						dateTime0 = new DateTime(dateTime0.Year, dateTime0.Month, dateTime0.Day, dateTime0.Hour, dateTime0.Minute, dateTime0.Second & ~1);
						dateTime1 = new DateTime(dateTime1.Year, dateTime1.Month, dateTime1.Day, dateTime1.Hour, dateTime1.Minute, dateTime1.Second & ~1);
						break;
					case TimeComparisonType.Day:
						dateTime0 = dateTime0.Date;
						dateTime1 = dateTime1.Date;
						break;
					case TimeComparisonType.None:
						break;
					default:
						throw Class3031.smethod_1("granularity", granularity, "Invalid enum value.");
				} // switch
				// Returns CompareTo's sign result; a null on either side skips all of this and
				// returns null.
				return dateTime0.CompareTo(dateTime1);
			} // if
			return null;
		} // CompareTimesByGranularity


		// Static properties

		public static bool IsUnixOrMacOS
		{
			get
			{
				// True for the Unix and MacOSX platform IDs; every other platform value gives
				// false.
				switch (System.Environment.OSVersion.Platform)
				{
					case PlatformID.Unix:
					case PlatformID.MacOSX:
						return true;
				} // switch
				return false;
			}
		} // IsUnixOrMacOS

		public static int? GetMonoMajorVersion()
		{
			// Works on a local copy and stores the result once at the end, so an exception
			// anywhere in the probe leaves -1 cached.
			var monoVersion = monoMajorVersion;
			if (monoVersion == 0)
			{
				monoVersion = -1;
				try
				{
					var monoType = Type.GetType("Mono.Runtime", false);
					if (monoType != null)
					{
						var mi = monoType.GetMethod("GetDisplayName",
							BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
						if (mi != null)
						{
							// The display text up to its first space is parsed as a Version and
							// its Major is kept. A text like "6.12.0 (...)" would give 6. idx > 1
							// requires at least two characters before the space.
							var name = mi.Invoke(null, null) as string;
							if (name != null)
							{
								int idx = name.IndexOf(' ');
								if (idx > 1)
								{
									var v = new Version(name.Substring(0, idx));
									monoVersion = v.Major;
								} // if
							} // if
						} // if
					} // if
				}
				catch
				{
				} // try
				monoMajorVersion = monoVersion;
			} // if
			if (monoVersion < 0)
				return null;
			return monoVersion;
		} // GetMonoMajorVersion

		public static Version CorlibVersion
		{
			get
			{
				if (corlibVersion == null)
				{
					corlibVersion = ZeroVersion;
					try
					{
						// typeof(int).GetType() is the runtime class of the Type object itself, so
						// this reads the version of the assembly that defines that class.
						corlibVersion = typeof(int).GetType().Assembly.GetName().Version;
					}
					catch
					{
					} // try
				} // if
				return corlibVersion;
			}
		} // CorlibVersion

		public static string CorlibLocation
		{
			get
			{
				if (corlibLocation == null)
				{
					// Stored before the attempt, so a failure keeps this value cached and the
					// lookup is not retried.
					corlibLocation = "";
					try
					{
						corlibLocation = typeof(int).GetType().Assembly.Location;
					}
					catch
					{
					} // try
				} // if
				return corlibLocation;
			}
		} // CorlibLocation

		public static bool TryParseInt(string value, out int result)
		{
			// int.TryParse uses the current culture and sets result to 0 when parsing fails.
			return int.TryParse(value, out result);
		} // TryParseInt

		public static bool IsValidPath(string value)
		{
			// Null or empty counts as valid. More than one '/' or more than one '\\' is rejected,
			// because Split returns more than two parts: "a/b" passes but "a/b/c" fails.
			if (string.IsNullOrEmpty(value))
				return true;
			if (value.IndexOf('\0') >= 0)
				return false;
			if (value.Split('/').Length > 2)
				return false;
			if (value.Split('\\').Length > 2)
				return false;
			return true;
		} // IsValidPath

		public static void RunDelayed(Action action, Action<Exception> errorHandler, int delay)
		{
			ThreadTimer timer = null;
			// The timer is created stopped with Infinite times so the callback cannot run before
			// timer is assigned. Change then starts a single run after delay milliseconds. The
			// callback disposes the timer before calling action, and any exception from action
			// goes to errorHandler on a thread-pool thread.
			timer = new ThreadTimer(delegate(object state)
			{
				try
				{
					timer.Dispose();
					action();
				}
				catch (Exception ex)
				{
					errorHandler(ex);
				} // try-catch
			}, null, Timeout.Infinite, Timeout.Infinite);
			timer.Change(delay, Timeout.Infinite);
		} // RunDelayed

		public static T Minimum<T>(params T[] values) where T : IComparable
		{
			// An empty argument list makes values[0] throw. On ties the earliest value is kept,
			// because only a strictly greater current minimum is replaced.
			var min = values[0];
			for (int n = 1; n < values.Length; n++)
				if (min.CompareTo(values[n]) > 0)
					min = values[n];
			return min;
		} // Minimum
	} // PathUtils
}
