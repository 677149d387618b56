using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using AlsaVia.FileSystem;

namespace AlsaVia
{
	/// <summary>
	/// Components constants and routines.
	/// </summary>
	internal static class PlatformUtils
	{
		static char[] invalidFileNameChars;
		/// <summary>
		/// Forwslash and backslash characters.
		/// </summary>
		public static readonly char[] ForwardAndBackSlashes;
		/// <summary>
		/// Path separators.
		/// </summary>
        public static readonly char[] PathSeparators;
		/// <summary>
		/// Asterisk and question mark.
		/// </summary>
		public static readonly char[] WildcardChars;
		/// <summary>
		/// Path separators and volume separator.
		/// </summary>
        public static readonly char[] PathAndVolumeSeparators;
		static int monoMajorVersion;
		static Version runtimeVersion;
		/// <summary>
		/// Empty version.
		/// </summary>
		public static readonly Version EmptyVersion;
		static string runtimeLocation;

		/// <summary>
		/// Initializes the static members.
		/// </summary>
		static PlatformUtils()
		{
            ForwardAndBackSlashes = new char[] { '/', '\\' };
            WildcardChars = new char[] { '*', '?' };
			EmptyVersion = new Version(0, 0, 0, 0);

			// Cached once so HasNoInvalidFileNameChars does not fetch a new array on each call.
			invalidFileNameChars = GetInvalidFileNameChars();

			// On platforms where both separators are the same character, it is listed once so
			// split and trim sets hold no duplicate.
			if (DirectorySeparator == AltDirectorySeparator)
			{
                PathSeparators = new char[] { DirectorySeparator };
                PathAndVolumeSeparators = new char[] { DirectorySeparator, VolumeSeparator };
			}
			else
			{
                PathSeparators = new char[] { DirectorySeparator, AltDirectorySeparator };
                PathAndVolumeSeparators = new char[] { DirectorySeparator, AltDirectorySeparator, VolumeSeparator };
			}
		}

		/// <summary>
		/// Gets the invariant culture.
		/// </summary>
		/// <remarks>
		/// Current platform is guaranteed to know this culture info.
		/// </remarks>
		public static CultureInfo Culture { get { return CultureInfo.InvariantCulture; } }


		/// <summary>
		/// Converts to a regular expression case sensitive or case insensitive.
		/// Star and question mark are wildcards.
		/// </summary>
		/// <param name="pattern">Pattern to be converted.</param>
		/// <param name="caseSensitive">Pattern is case sensitive.</param>
		/// <returns></returns>
		/// <remarks>
		/// Pattern is surrounded by "^" and "$", pattern is escaped and wildcards "*" and "?"
		/// are transformed to ".*" and ".".
		/// </remarks>
		public static Regex WildcardToRegex(string pattern, bool caseSensitive)
		{
			return WildcardToRegexWithOptions(pattern, caseSensitive, true, true);
		}


		/// <summary>
		/// Converts to a regular expression case sensitive or case insensitive.
		/// Star and question mark are wildcards.
		/// </summary>
		/// <param name="pattern">Pattern to be converted.</param>
		/// <param name="caseSensitive">Pattern is case sensitive.</param>
		/// <param name="startOfInputSign">Pattern starts with "^".</param>
		/// <param name="endOfInputSign">Pattern ends with "$".</param>
		/// <returns></returns>
		/// <remarks>
		/// Pattern is escaped and wildcards "*" and "?" are transformed
		/// to ".*" and ".".
		/// </remarks>
		public static Regex WildcardToRegexWithOptions(
			string pattern, bool caseSensitive, bool startOfInputSign, bool endOfInputSign)
		{
			RegexOptions options;
			if (caseSensitive)
			{
				options = RegexOptions.None;
			}
			else
			{
				options = RegexOptions.IgnoreCase;
			}

			pattern = Regex.Escape(pattern);
			// Regex.Escape turns '*' and '?' into "\*" and "\?", so only the user's wildcards are
			// replaced and every other character stays literal. Example: "a*.txt" becomes
			// "a.*\.txt".
			pattern = pattern.Replace(@"\*", @".*").Replace(@"\?", @".");

			if (startOfInputSign)
			{
				pattern = "^" + pattern;
			}
			if (endOfInputSign)
			{
				pattern += "$";
			}

			return new Regex(pattern, options);
		}

		/// <summary>
		/// Normalizes a path, removes irrelevant trailing slash from the path.
		/// </summary>
		/// <param name="path">Path to be cleaned.</param>
		/// <returns>Normalized path.</returns>
		public static string TrimTrailingSeparators(string path)
		{
			// A path made only of separators trims to empty and is returned as a single directory
			// separator, so "///" becomes "/" on Unix. Null input throws.
			path = path.TrimEnd(PathSeparators);

			if (path.Length == 0)
			{
				path = DirectorySeparator.ToString();
			}

			return path;
		}


		/// <summary>
		/// Checks parameters of the Read method.
		/// </summary>
		/// <param name="buffer">Buffer to be checked.</param>
		/// <param name="offset">Offset in the buffer.</param>
		/// <param name="count">Number of the bytes requested.</param>
		public static void ValidateBufferRange(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}

			// An offset equal to buffer.Length is accepted, since a zero count there is a valid
			// empty range.
			if (offset < 0 || offset > buffer.Length)
			{
				throw new ArgumentOutOfRangeException("offset", "Buffer offset is out of range.");
			}

			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count", "Count is negative.");
			}

			int endOfBuffer = offset + count;
			// The negative check catches offset + count wrapping past Int32.MaxValue.
			if (endOfBuffer < 0 || endOfBuffer > buffer.Length)
			{
				throw new ArgumentOutOfRangeException("count", "Part of data is outside the buffer.");
			}
		}


		/// <summary>
		/// Gets product assembly version specified in the assembly info file.
		/// </summary>
		/// <param name="assembly">Assembly in which version is searched for.</param>
		/// <returns>Output version or null if version was not found.</returns>
		public static Version GetAssemblyVersion(Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}

			return assembly.GetName().Version;
		}


		/// <summary>
		/// Gets product assembly version specified in the assembly info file.
		/// </summary>
		/// <param name="type">Type in which version is searched for.</param>
		/// <returns>Output version or null if version was not found.</returns>
		public static Version GetTypeAssemblyVersion(System.Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}

			string typeFullDescription = type.AssemblyQualifiedName;
			int startOfVersion = typeFullDescription.IndexOf("ersion=");
			if (startOfVersion < 0)
			{
				return new Version(0, 0);
			}
			startOfVersion += 7;
			int endOfVersion = typeFullDescription.IndexOf(",", startOfVersion);
			if (startOfVersion < 0)
			{
				return new Version(0, 0);
			}
			string version = typeFullDescription.Substring(
				startOfVersion, endOfVersion - startOfVersion).Trim();
			return new Version(version);
		}


		/// <summary>
		/// Gets version of this library.
		/// </summary>
		/// <returns>Output version or null if version was not found.</returns>
		public static Version GetLibraryVersion()
		{
			return GetTypeAssemblyVersion(typeof(PlatformUtils));
		}


		/// <summary>
		/// Checks whether the project and current platform match.
		/// </summary>
		public static void ThrowIfUnsupportedPlatform()
		{
			// Text of the exception.
			string problemText = String.Format(
				Culture,
				"This component has been compiled for {0}. Please use assemblies compiled for your platform.",
				TargetFrameworkName);

			// Component cannot be run on current platform.
            PlatformID platform = Environment.OSVersion.Platform;
            bool isBrokenMono = platform == PlatformID.Unix
                && RuntimeVersion.ToString() == "2.0.5.0";
            if (platform == PlatformID.WinCE || isBrokenMono)
            {
                throw new NotSupportedException(problemText);
            }
		}


		/// <summary>
		/// String describing platform for which component was built.
		/// </summary>
		public static string TargetFrameworkName { get { return ".NET Framework 4.x and Mono"; } }

		/// <summary>
		/// Gets a string that represents a new line on the current platform.
		/// </summary>
		public static string NewLine { get { return Environment.NewLine; } }


		/// <summary>
		/// Character for separating directories in a path.
		/// </summary>
		public static char DirectorySeparator { get { return Path.DirectorySeparatorChar; } }
		
		/// <summary>
		/// Alternative character for separating directories in a path.
		/// </summary>
		public static char AltDirectorySeparator { get { return Path.AltDirectorySeparatorChar; } }


		/// <summary>
		/// Volume separator character.
		/// </summary>
		public static char VolumeSeparator { get { return Path.VolumeSeparatorChar; } }


		/// <summary>
		/// Gets the invalid file name characters for the current platform.
		/// </summary>
		/// <returns></returns>
		public static char[] GetInvalidFileNameChars()
		{
			return Path.GetInvalidFileNameChars();
		}


		/// <summary>
		/// Determines whether name does not contain invalid characters.
		/// </summary>
		/// <param name="name">Name to validate.</param>
		/// <returns>True if name is valid.</returns>
		public static bool HasNoInvalidFileNameChars(string name)
		{
			if (name == null)
			{
				// The argument name passed here differs from the parameter name.
				throw new ArgumentNullException("value");
			}

			return name.IndexOfAny(invalidFileNameChars) < 0;
		}

		/// <summary>
		/// Combines a path with relative or absolute path.
		/// </summary>
		/// <param name="path">Relative or absolute path.</param>
		/// <param name="currentPath">Current absolute path.</param>
		/// <param name="separators">Valid path separators for the currently processed path kind.</param>
		/// <returns>Newly calculated path.</returns>
		public static string CombinePath(string path, string currentPath, char[] separators)
		{
			return CombinePathWithBase(path, currentPath, separators, false, false);
		}


		/// <summary>
		/// Combines a path with relative or absolute path.
		/// </summary>
		/// <param name="path">Relative or absolute path.</param>
		/// <param name="currentPath">Current absolute path.</param>
		/// <param name="separators">Valid path separators for the currently processed path kind.</param>
		/// <param name="resolveDotSegments">True to resolve "." and ".." items of the path.</param>
		/// <param name="keepTrailingSeparator">True to keep a trailing separator of the path.</param>
		/// <returns>Newly calculated path.</returns>
		public static string CombinePathWithBase(
			string path, string currentPath, char[] separators,
			bool resolveDotSegments, bool keepTrailingSeparator)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			if (currentPath == null)
			{
				throw new ArgumentNullException("currentPath");
			}
			if (currentPath.Length == 0)
			{
				throw new ArgumentException("Path cannot be empty.", "currentPath");
			}
			if (separators == null)
			{
				throw new ArgumentNullException("separators");
			}
			if (separators.Length == 0)
			{
				throw new ArgumentException("Array cannot be empty.", "separators");
			}

			if (path.Length == 0)
			{
				return currentPath;
			}

			// A path beginning with any separator counts as absolute and ignores currentPath;
			// otherwise it is appended to currentPath with the first separator.
			if (Array.IndexOf<char>(separators, path[0]) >= 0)
			{
				return NormalizePath(path, separators, resolveDotSegments, keepTrailingSeparator);
			}
			else
			{
				return NormalizePath(currentPath + separators[0] + path,
					separators, resolveDotSegments, keepTrailingSeparator);
			}
		}


		/// <summary>
		/// Normalizes a path, removes irrelevant slashes, dots, ...
		/// </summary>
		/// <param name="path">Path to normalize.</param>
		/// <param name="separators">Valid path separators for the currently processed path kind.</param>
		/// <param name="resolveDotSegments">True to resolve "." and ".." items of the path.</param>
		/// <param name="keepTrailingSeparator">True to keep a trailing separator of the path.</param>
		/// <returns>Normalized path.</returns>
		public static string NormalizePath(
			string path, char[] separators,
			bool resolveDotSegments, bool keepTrailingSeparator)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			if (path.Length == 0)
			{
				throw new ArgumentException("Path cannot be empty.", "path");
			}
			if (separators == null)
			{
				throw new ArgumentNullException("separators");
			}
			if (separators.Length == 0)
			{
				throw new ArgumentException("Array cannot be empty.", "separators");
			}

			// The first separator is the one written out; other separators in the input are
			// rewritten to it.
			string rootPath = separators[0].ToString();

			bool startsWithSeparator = Array.IndexOf<char>(separators, path[0]) >= 0;
			int originalLength = path.Length;

			// Trailing separators are trimmed before splitting so they yield no empty final
			// segment; their presence is remembered only when keepTrailingSeparator is set.
			path = path.TrimEnd(separators);
			// Path is composed exclusively from slashes, return slash.
			if (path.Length == 0)
			{
				return rootPath;
			}

			bool rootPathTrailing = keepTrailingSeparator
				 && path.Length < originalLength;

			int skippedItems = 0;

			List<string> accumulator = new List<string>();
			string[] splitted = path.Split(separators);
			for (int i = 0; i < splitted.Length; i++)
			{
				switch (splitted[i])
				{
					// Empty segments come from repeated separators, so "a//b" collapses to "a/b".
					case "":
						break;

					case ".":
						if (!resolveDotSegments)
						{
							accumulator.Add(splitted[i]);
						}
						break;

					case "..":
						{
							if (!resolveDotSegments)
							{
								accumulator.Add(splitted[i]);
							}
							else
							{
								if (accumulator.Count > 0)
								{
									accumulator.RemoveAt(accumulator.Count - 1);
								}
								else
								{
									// A ".." with nothing left to remove is counted; for relative
									// paths these are restored at the front below, for absolute
									// paths they are dropped at the root. Example: "../../a" keeps
									// "../../a", "/../a" becomes "/a".
									skippedItems += 1;
								}
							}
						}
						break;

					default:
						accumulator.Add(splitted[i]);
						break;
				}
			}

			// Keep the skipped parent folders of a relative path.
			if (!startsWithSeparator)
			{
				for (int i = 0; i < skippedItems; i++)
				{
					accumulator.Insert(i, "..");
				}
			}


			if (accumulator.Count == 0)
			{
				if (startsWithSeparator)
				{
					return rootPath;
				}

				// A relative path that resolves to nothing, such as "a/..", becomes ".".
				path = ".";
			}
			else if (accumulator.Count == 1)
			{
				path = accumulator[0];
			}
			else
			{
				path = String.Join(rootPath, accumulator.ToArray());
			}

			if (startsWithSeparator)
			{
				path = rootPath + path;
			}

			// Re-add trailing slash, if it was there.
			if (rootPathTrailing)
			{
				path = path + rootPath;
			}

			return path;
		}


		/// <summary>
		/// Compares two timestamps.
		/// </summary>
		/// <param name="x">First timestamp.</param>
		/// <param name="y">Second timestamp.</param>
		/// <param name="timeComparisonGranularity">Time comparison granularity.</param>
		/// <returns>(-1) if x is before y, 0 if equals, 1 if x is after y, empty value if cannot be compared.</returns>
		public static int? CompareTimes(DateTime? x, DateTime? y, TimeComparisonType timeComparisonGranularity)
		{
			if ((x != null) && (y != null))
			{
				DateTime xx = x.Value;
				DateTime xy = y.Value;

				// Both values are converted to UTC only when both kinds are known and differ;
				// Unspecified values are compared as they stand.
				if (xx.Kind != DateTimeKind.Unspecified
				 && xy.Kind != DateTimeKind.Unspecified
				 && xx.Kind != xy.Kind)
				{
					xx = xx.ToUniversalTime();
					xy = xy.ToUniversalTime();
				}

				switch (timeComparisonGranularity)
				{
					case TimeComparisonType.Second:
						xx = new DateTime(xx.Year, xx.Month, xx.Day,
							xx.Hour, xx.Minute, xx.Second);
						xy = new DateTime(xy.Year, xy.Month, xy.Day,
							xy.Hour, xy.Minute, xy.Second);
						break;

					case TimeComparisonType.TwoSeconds:
						// Clearing bit 0 rounds seconds down to an even number, so 10:00:07 and
						// 10:00:06 compare equal. Rebuilding the DateTime also drops the Kind,
						// which is then Unspecified.
						xx = new DateTime(xx.Year, xx.Month, xx.Day,
							xx.Hour, xx.Minute, xx.Second & (~0x1));
						xy = new DateTime(xy.Year, xy.Month, xy.Day,
							xy.Hour, xy.Minute, xy.Second & (~0x1));
						break;

					case TimeComparisonType.Date:
						xx = xx.Date;
						xy = xy.Date;
						break;

					case TimeComparisonType.Exact:
						break;

					default:
						throw new ArgumentOutOfRangeException("granularity",
							timeComparisonGranularity, "Invalid enum value.");
				}

				return xx.CompareTo(xy);
			}

			// If either value is null the result is null, not an ordering.
			return null;
		}


		/// <summary>
		/// Determines whether the current platform supports UNIX features.
		/// </summary>
		/// <remarks>
		/// Permissions or symlinks can be supported even on platforms
		/// that operate on different principles.
		/// Instead of determining the actual platform, the caller
		/// determines features supported by the current platform.
		/// </remarks>
		public static bool IsUnixLike
		{
			get
			{

				switch (Environment.OSVersion.Platform)
				{

					case PlatformID.Unix:
					case PlatformID.MacOSX:
						return true;

					default:
						return false;
				}
			}
		}


		/// <summary>
		/// Gets major version of the Mono installation or empty value if current platform is not Mono.
		/// </summary>
		public static int? GetMonoMajorVersion()
		{
			// Cached as 0 for "not yet probed" and -1 for "not Mono", so the reflection probe runs
			// once even off Mono.
			int version = PlatformUtils.monoMajorVersion;
			if (version == 0)
			{
				version = -1;
				try
				{
					// Try to determine Mono.
					Type monoRuntime = Type.GetType("Mono.Runtime", false);
					if (monoRuntime != null)
					{
						MethodInfo monoRuntimeGetDisplayName = monoRuntime.GetMethod(
						    "GetDisplayName", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
						if (monoRuntimeGetDisplayName != null)
						{
						    // It is Mono, determine version.
						    string displayName = monoRuntimeGetDisplayName.Invoke(null, null) as string;
						    if (displayName != null)
						    {
						        int spacePos = displayName.IndexOf(' ');
						        // The display name is expected to begin with a version followed by
						        // a space; any parsing failure lands in the catch and leaves -1.
						        if (spacePos > 1)
						        {
						            Version monoVersion = new Version(displayName.Substring(0, spacePos));
						            version = monoVersion.Major;
						        }
						    }
						}
					}
				}
				catch
				{
					// Any error means version is unknown.
				}

				PlatformUtils.monoMajorVersion = version;
			}

			return version >= 0 ? (int?)version : null;
		}


		/// <summary>
		/// Returns version of the runtime library.
		/// </summary>
		public static System.Version RuntimeVersion
		{
			get
			{
				if (PlatformUtils.runtimeVersion == null)
				{
					// Use an empty version by default.
					PlatformUtils.runtimeVersion = PlatformUtils.EmptyVersion;

					try
					{
						PlatformUtils.runtimeVersion = typeof(int).GetType().Assembly.GetName().Version;
					}
					catch
					{
						// We don't crash if we are unsuccessful.
						// PlatformUtils.runtimeVersion remains as it was.
					}
				}

				return PlatformUtils.runtimeVersion;
			}
		}


		/// <summary>
		/// Gets full path to the runtime library or empty string if it cannot be determined.
		/// </summary>
		public static string RuntimeLocation
		{ 
			get
			{
				if (PlatformUtils.runtimeLocation == null)
				{
					// Use an empty string by default.
					PlatformUtils.runtimeLocation = "";

					try
					{
						PlatformUtils.runtimeLocation = typeof(int).GetType().Assembly.Location;
					}
					catch
					{
						// We don't crash if we are unsuccessful.
						// PlatformUtils.runtimeLocation remains as it was.
					}
				}

				return PlatformUtils.runtimeLocation;
			}
		}


		/// <summary>
		/// Parses an input to get an integer.
		/// </summary>
		/// <param name="input">Input convertible to an integer.</param>
		/// <param name="output">Output integer.</param>
		/// <returns>True if parsed, false if not valid.</returns>
		public static bool TryParseInt(string input, out int output)
		{
			return Int32.TryParse(input, out output);
		}


		/// <summary>
		/// Rejects a filesystem item if it contains more than one slash or backslash, or NUL characters.
		/// </summary>
		/// <param name="filename">Filename or path to reject.</param>
		/// <returns>True if the input was accepted.</returns>
		public static bool IsValidPath(string filename)
		{
			// Null and empty names are accepted.
			if (string.IsNullOrEmpty(filename))
			{
				return true;
			}

			if (filename.IndexOf('\0') >= 0)
			{
				// NUL is not allowed.
				return false;
			}

			// Splitting on '/' gives more than two parts once the name holds two or more slashes;
			// a single slash is allowed.
			if (filename.Split('/').Length > 2)
			{
				// Contains more than one slash.
				return false;
			}

			if (filename.Split('\\').Length > 2)
			{
				// Contains more than one backslash.
				return false;
			}

			return true;
		}


		/// <summary>
		/// Delay a call to work().
		/// </summary>
		/// <param name="work">Call this after a delay.</param>
		/// <param name="onError">Called with any exception thrown.</param>
		/// <param name="milliseconds">Delay this many milliseconds.</param>
		/// <remarks>
		/// Any exceptions are passed to onError.
		/// </remarks>
		public static void RunDelayed(Action work, Action<Exception> onError, int milliseconds)
		{
			System.Threading.Timer timer = null;
			// The timer is one-shot (period -1). It is captured by the lambda, which keeps it
			// referenced until the callback runs, and is disposed before work so the work runs
			// once.
			timer = new System.Threading.Timer((x) =>
				{
					try
					{
						timer.Dispose();
						work();
					}
					catch (Exception ex)
					{
						// Exceptions from work go to onError on a thread-pool thread; an exception
						// thrown by onError itself is not caught here.
						onError(ex);
					}
				}, null, -1, -1);
			timer.Change(milliseconds, -1);
		}


		/// <summary>
		/// Gets smallest value among one or more values. "CompareTo" method comparison is used.
		/// </summary>
		/// <param name="values">One or more values to compare.</param>
		/// <returns>Smallest value.</returns>
		public static T FindMinimum<T>(params T[] values) where T : IComparable
		{
			// At least one value is required; an empty array throws IndexOutOfRangeException. On
			// ties the earliest value is kept.
			T result = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (result.CompareTo(values[i]) > 0)
				{
					result = values[i];
				}
			}

			return result;
		}
	}
}
