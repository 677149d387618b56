using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using AlsaVia.FileSystem;

namespace AlsaVia
{
   /// <summary>
   /// Path, wildcard, version and platform helpers. Runtime lookups are cached in static fields
   /// after the first call.
   /// </summary>
   internal static class TimeoutRunner
   {
      private static char[] invalidFileNameChars;
		private static int monoMajorVersion;
		private static Version runtimeVersion;
		private static string runtimeLocation;

      public static readonly char[] PathSeparators;
      /// <summary>
		/// Characters used as path separators around or inside a MS-DOS style path.
		/// </summary>
		public static readonly char[] PathSeparatorsWithVolume;
		/// <summary>
		/// Path separators used in MS-DOS style absolute paths.
		/// </summary>
		public static readonly char[] SlashAndBackslash = new char[2]
		{
			'/',
			'\\'
		};
		/// <summary>
		/// Characters recognized as MS-DOS style wildcards.
		/// </summary>
		public static readonly char[] WildcardChars = new char[2]
		{
			'*',
			'?'
		};
		/// <summary>
		/// Represents version 0.0.0.0. This field is read-only.
		/// </summary>
		public static readonly Version EmptyVersion = new Version(0, 0, 0, 0);
      /// <summary>
      /// When both separator characters are the same, as on Unix where both are '/', each array
      /// lists it once. On Windows PathSeparators is { '\\', '/' } and PathSeparatorsWithVolume
      /// also holds ':'.
      /// </summary>
      static TimeoutRunner()
      {
         invalidFileNameChars = Path.GetInvalidFileNameChars();
         if (TimeoutRunner.DirectorySeparator == TimeoutRunner.AltDirectorySeparator)
         {
            TimeoutRunner.PathSeparators = new char[1]
            {
               TimeoutRunner.DirectorySeparator
            };
            TimeoutRunner.PathSeparatorsWithVolume = new char[2]
            {
               TimeoutRunner.DirectorySeparator,
               TimeoutRunner.VolumeSeparator
            };
            return;
         }
         TimeoutRunner.PathSeparators = new char[2]
         {
            TimeoutRunner.DirectorySeparator,
            TimeoutRunner.AltDirectorySeparator
         };
         TimeoutRunner.PathSeparatorsWithVolume = new char[3]
         {
            TimeoutRunner.DirectorySeparator,
            TimeoutRunner.AltDirectorySeparator,
            TimeoutRunner.VolumeSeparator
         };
      }

         /// <summary>
		/// Gets an instance equivalent to System.Globalization.CultureInfo.InvariantCulture.
		/// </summary>
		/// <value>The invariant System.Globalization.CultureInfo instance.</value>
		public static System.Globalization.CultureInfo InvariantCultureInfo
		{
			get
			{
				return System.Globalization.CultureInfo.InvariantCulture;
			}
		}

		/// <summary>
		/// Converts the specified MS-DOS style wildcard to an equivalent regular expression.
		/// </summary>
		/// <param name="pattern">MS-DOS style wildcard pattern.</param>
		/// <param name="caseSensitive">Indicates whether the wildcard comparison is case-sensitive (true) or case-insensitive (false).</param>
		/// <returns>The System.Text.RegularExpressions.Regex instance corresponding to the specified wildcard pattern.</returns>
		public static Regex WildcardToRegex (string pattern, bool caseSensitive)
		{
			return TimeoutRunner.WildcardToRegexWithOptions(pattern, caseSensitive, true, true);
		}

		/// <summary>
		/// Converts the specified MS-DOS style wildcard to an equivalent regular expression.
		/// </summary>
		/// <param name="pattern">MS-DOS style wildcard pattern.</param>
		/// <param name="caseSensitive">Indicates whether the wildcard comparison is case-sensitive (true) or case-insensitive (false).</param>
		/// <param name="beginLine">Indicates whether to add ˆ char to the beginning of the regex.</param>
		/// <param name="endLine">Indicates whether to add $ char to the end of the regex.</param>
		/// <returns>The System.Text.RegularExpressions.Regex instance corresponding to the specified wildcard pattern.</returns>
		public static Regex WildcardToRegexWithOptions (string pattern, bool caseSensitive, bool beginLine, bool endLine)
		{
			RegexOptions regexOptions;
			if (caseSensitive)
				regexOptions = RegexOptions.None;
			else
				regexOptions = RegexOptions.IgnoreCase;
         // Escaping first makes every other regex metacharacter literal. Only the escaped forms of
         // '*' and '?' are then turned into wildcards. Example: "a*.txt" becomes "a\*\.txt", then
         // "a.*\.txt", then "^a.*\.txt$" with both anchors.
         pattern = Regex.Escape(pattern);
			pattern = pattern.Replace("\\*", ".*").Replace("\\?", ".");
			if (beginLine)
				pattern = "^" + pattern;
			if (endLine)
				pattern += "$";
			return new Regex(pattern, regexOptions);
		}

		/// <summary>
		/// Removes trailing path separators from the specified path.
		/// </summary>
		/// <param name="path">Input path.</param>
		/// <returns>Path with no trailing path separator.</returns>
		public static string TrimTrailingSeparator (string path)
		{
			// A path made only of separators, such as "/" or "//", trims to empty and is returned
			// as a single DirectorySeparator, so a root stays a root. "a//" becomes "a".
			path = path.TrimEnd(TimeoutRunner.PathSeparators);
			if (path.Length == 0)
				path = TimeoutRunner.DirectorySeparator.ToString();
			return path;
		}

		/// <summary>
		/// Checks the specified buffer, offset, and count arguments and throws an exception if anything is incorrect.
		/// </summary>
		/// <param name="buffer">Buffer.</param>
		/// <param name="offset">Buffer offset.</param>
		/// <param name="count">Data length.</param>
		/// <exception cref="System.ArgumentNullException">buffer is null.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// offset is outside the range of valid indexes for buffer.
		/// -or-
		/// count is outside the range of valid values (0 to buffer.Length - offset).
		/// </exception>
		public static void ValidateBufferRange (byte[] buffer, int offset, int count)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			// offset may equal buffer.Length, which is valid only together with count 0.
			if ((offset < 0) || (offset > buffer.Length))
			{
				throw new ArgumentOutOfRangeException("offset", "Buffer offset is out of range.");
			}
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count", "Count is negative.");
			}
			// The sum can overflow past int.MaxValue and wrap negative, so the i < 0 test rejects
			// that case too.
			int i = offset + count;
			if ((i < 0) || (i > buffer.Length))
			{
				throw new ArgumentOutOfRangeException("count", "Part of data is outside the buffer.");
			}
		}

		/// <summary>
		/// Determines the version of an assembly.
		/// </summary>
		/// <param name="assembly">Assembly containing version resource.</param>
		/// <returns>Version number of the specified.NET assembly.</returns>
		/// <exception cref="System.ArgumentNullException">
		/// assembly is null.
		/// </exception>
		public static Version GetAssemblyVersion (Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}
			return assembly.GetName().Version;
		}

		/// <summary>
		/// Determines the version of a type.
		/// </summary>
		/// <param name="type">Type containing version resource.</param>
		/// <returns>Version number of the specified.NET type.</returns>
		/// <exception cref="System.ArgumentNullException">
		/// type is null.
		/// </exception>
		public static Version GetTypeAssemblyVersion (Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			string s = type.AssemblyQualifiedName;
			int i = s.IndexOf("ersion=");
			if (i < 0)
				return new Version(0, 0);
			i += 7;
			int j = s.IndexOf(",", i);
			if (i < 0)
				return new Version(0, 0);
			string s1 = s.Substring(i, j - i).Trim();
			return new Version(s1);
		}

		/// <summary>
		/// Determines the version of this library.
		/// </summary>
		/// <returns>Version number of this library.</returns>
		public static Version GetLibraryVersion()
      {
         return TimeoutRunner.GetTypeAssemblyVersion (typeof(TimeoutRunner));
      }

		/// <summary>
		/// Determines whether the .NET platform is supported.
		/// </summary>
		/// <exception cref="System.NotSupportedException">Mobile devices are not supported. .NET Framework 4.x and .NET Core, Mono are supported.</exception>
		public static void CheckPlatformSupport()
		{
			System.Globalization.CultureInfo cultureInfo = InvariantCultureInfo;
			string message = string.Format(cultureInfo, "This component has been compiled for {0}. Please use assemblies compiled for your platform.", TargetFrameworkName);
			PlatformID platformId = Environment.OSVersion.Platform;
         // Rejects WinCE, and Unix hosts whose core library reports the version compared here.
         // Every other platform returns without throwing.
         bool isSilverLight = (platformId == PlatformID.Unix) && (RuntimeVersion.ToString() == "2.0.5.0");
			if ((platformId == PlatformID.WinCE) || isSilverLight)
			{
				throw new System.NotSupportedException(message);
			}
		}

		/// <summary>
		/// Gets the version of .NET Framework used.
		/// </summary>
		public static string TargetFrameworkName
      {
			get
			{
            return ".NET Framework 4.x and Mono";
			}
		}

		/// <summary>
		/// Gets the newline character(s) used by the system.
		/// </summary>
		/// <value>Environment.NewLine value.</value>
		/// <seealso cref="System.Environment.NewLine"/>
		public static string NewLine
      {
			get
			{
				return Environment.NewLine;
			}
		}

		/// <summary>
		/// Gets the default path separator character.
		/// </summary>
		/// <value>IO.Path.DirectorySeparatorChar value.</value>
		/// <seealso cref="System.IO.Path.DirectorySeparatorChar"/>
		public static char DirectorySeparator
      {
			get
			{
				return Path.DirectorySeparatorChar;
			}
		}

		/// <summary>
		/// Gets the alternate path separator.
		/// </summary>
		/// <value>IO.Path.AltDirectorySeparatorChar value.</value>
		/// <seealso cref="System.IO.Path.AltDirectorySeparatorChar"/>
		public static char AltDirectorySeparator
		{
			get
			{
				return Path.AltDirectorySeparatorChar;
			}
		}

		/// <summary>
		/// Gets the volume separator character used in fully qualified MS-DOS absolute paths.
		/// </summary>
		/// <value>IO.Path.VolumeSeparatorChar value.</value>
		/// <seealso cref="System.IO.Path.VolumeSeparatorChar"/>
		public static char VolumeSeparator
		{
			get
			{
				return Path.VolumeSeparatorChar;
			}
		}

		/// <summary>
		/// Gets the array of characters that are not allowed in file names.
		/// </summary>
		/// <value>Array containing characters invalid in file names.</value>
		public static char[] GetInvalidFileNameChars()
      {
         return Path.GetInvalidFileNameChars ();
      }

		/// <summary>
		/// Determines whether the specified filename or filename part does not contain any characters invalid in file names.
		/// </summary>
		/// <param name="value">Input value.</param>
		/// <returns>Returns true if the specified value does not contain any characters invalid in file names.</returns>
		public static bool IsValidFileName(string value)
      {
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			// Uses the array cached by the static constructor rather than asking Path each time.
			return (value.IndexOfAny(TimeoutRunner.invalidFileNameChars) < 0);
		}

		/// <summary>
		/// Combines a base path and an MS-DOS style path.
		/// </summary>
		/// <param name="path">Input path.</param>
		/// <param name="currentPath">Current path.</param>
		/// <param name="separators">List of path separators used in the output path.</param>
		/// <returns>The new path.</returns>
		public static string CombinePath(string path, string currentPath, char[] separators)
		{
			return CombinePathWithBase(path, currentPath, separators, false, false);
		}

		/// <summary>
		/// Combines a base path and an MS-DOS style path.
		/// </summary>
		/// <param name="path">Input path.</param>
		/// <param name="currentPath">Current path.</param>
		/// <param name="separators">List of path separators used in the output path.</param>
		/// <param name="simplify">Indicates whether the result should be simplified and contain no '.' or '..' references.</param>
      /// <param name="keepTrailingSeparator">Indicates whether the output path should end with a path separator if the specified path ends with such a separator.</param>
		/// <returns>The new path.</returns>
		public static string CombinePathWithBase(string path, string currentPath, char[] separators, bool simplify, bool keepTrailingSeparator)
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
			// An empty path returns currentPath exactly as given, without normalizing it.
			if (path.Length == 0)
			{
				return currentPath;
			}
			// A leading separator marks path as absolute, so currentPath is ignored. Otherwise the
			// two are joined with separators[0]. Example: "b" with "/a" and { '/' } gives "/a/b".
			if (Array.IndexOf(separators, path[0]) >= 0)
			{
				return TimeoutRunner.NormalizePath(path, separators, simplify, keepTrailingSeparator);
			}
			return TimeoutRunner.NormalizePath(currentPath + separators[0] + path, separators, simplify, keepTrailingSeparator);
		}

		/// <summary>
		/// Simplifies an MS-DOS style path.
		/// </summary>
		/// <param name="path">Input path.</param>
		/// <param name="separators">List of path separators used in the output path.</param>
		/// <param name="force">Indicates whether '.' references should be removed and '..' references resolved.</param>
      /// <param name="keepTrailingSeparator">Indicates whether the output path should end with a path separator if the specified path ends with such a separator.</param>
		/// <returns>The new path.</returns>
		public static string NormalizePath(string path, char[] separators, bool force, bool keepTrailingSeparator)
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
         string initialString;
         switch (separators.Length)
         {
            case 1:
               initialString = separators[0].ToString();
               break;
            case 2:
               initialString = separators[0].ToString();
               break;
            default:
               initialString = separators[0].ToString();
               break;
         }
			// Whether the path is absolute is decided before trimming, so "/" and "///" both count
			// as absolute and come back as the single first separator.
			bool absolutePath = (Array.IndexOf(separators, path[0]) >= 0);
			int n = path.Length;
         path = path.TrimEnd(separators);
			if (path.Length == 0)
			{
				return initialString;
			}
			// A trailing separator is restored only if one was actually trimmed and the caller
			// asked to keep it.
			bool trailingSeparator = keepTrailingSeparator && (path.Length < n);
			int upwardReferences = 0;
			List<string> parts = new List<string>();
         string[] array = path.Split(separators);
         for (int index1 = 0; index1 < array.Length; ++index1)
         {
            string s = array[index1];
            // Empty segments from doubled separators are dropped, so "a//b" becomes "a/b".
            if (s == "")
            {
               continue;
            }
            if (s == ".")
            {
               if (!force)
               {
                  parts.Add(array[index1]);
               }
            }
            else if (s == "..")
            {
               // With force, ".." removes the previous part. Unmatched ones are counted. Example:
               // "../a/./b/../c" becomes "../a/c".
               if (force)
               {
                  if (parts.Count > 0)
                     parts.RemoveAt(parts.Count - 1);
                  else
                     ++upwardReferences;
               }
               else
                  parts.Add(array[index1]);
            }
            else
               parts.Add(array[index1]);
         }
			// Unmatched ".." parts are put back in front only for relative paths. An absolute path
			// cannot go above its root, so "/../a" becomes "/a".
			if (!absolutePath)
			{
            for (int index = 0; index < upwardReferences; ++index)
					parts.Insert(index, "..");
			}
			if (parts.Count == 0)
			{
				// Everything cancelled out: an absolute path gives the root, a relative one gives
				// ".".
				if (absolutePath)
					return initialString;
				else
					path = ".";
			}
			else if (parts.Count == 1)
				path = parts[0];
			else
				path = string.Join(initialString, parts.ToArray());
			// The output always uses separators[0], whatever separators appeared in the input.
			if (absolutePath)
				path = initialString + path;
			if (trailingSeparator)
				return path + initialString;
			return path;
		}

		/// <summary>
		/// Compares two instances of System.DateTime with the specified granularity.
		/// </summary>
		/// <param name="value1">First value.</param>
		/// <param name="value2">Second value.</param>
		/// <param name="granularity">Comparison granularity.</param>
		/// <returns>Value of the System.DateTime.Compare(DateTime,DateTime) method.</returns>
		public static int? CompareTimes(DateTime? value1, DateTime? value2, TimeComparisonType granularity)
		{
			// Returns null if either value is missing.
			if (value1.HasValue && value2.HasValue)
			{
				DateTime time1 = value1.Value;
				DateTime time2 = value2.Value;
				// Converts to UTC only when both kinds are known and differ. An Unspecified value
				// is compared as it stands.
				if ((time1.Kind != DateTimeKind.Unspecified) && (time2.Kind != DateTimeKind.Unspecified) && (time1.Kind != time2.Kind))
				{
					time1 = time1.ToUniversalTime();
					time2 = time2.ToUniversalTime();
				}
				TimeComparisonType cmpGranInf = granularity;
				switch (cmpGranInf)
				{
               case TimeComparisonType.Date:
                  time1 = time1.Date;
                  time2 = time2.Date;
                  break;
               // Keeps whole seconds and drops only the fractional part of a second.
               case TimeComparisonType.Second:
                  time1 = new DateTime (time1.Year, time1.Month, time1.Day, time1.Hour, time1.Minute, time1.Second);
                  time2 = new DateTime (time2.Year, time2.Month, time2.Day, time2.Hour, time2.Minute, time2.Second);
                  break;
               case TimeComparisonType.TwoSeconds:
                  // Clearing bit 0 rounds the second down to an even number, so 37 and 36 compare
                  // equal.
                  time1 = new DateTime (time1.Year, time1.Month, time1.Day, time1.Hour, time1.Minute, time1.Second & ~1);
                  time2 = new DateTime (time2.Year, time2.Month, time2.Day, time2.Hour, time2.Minute, time2.Second & ~1);
                  break;
               case TimeComparisonType.Exact:
                  break;
               default:
                  throw ArgumentErrors.ArgumentOutOfRange ("granularity", granularity, "Invalid enum value.");
				}
				return time1.CompareTo(time2);
			}
			return null;
		}

		/// <summary>
		/// Determines whether the library is running on Unix-based operating systems.
      /// </summary>
		/// <returns>Returns true if Unix-based operating system is detected.</returns>
		public static bool IsUnixOrMac
      {
			get
			{
				switch (Environment.OSVersion.Platform)
				{
					case PlatformID.Xbox:
                  break;
					case PlatformID.Unix:
					case PlatformID.MacOSX:
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets the major version of the Mono runtime.
		/// </summary>
		/// <returns>Major version of Mono, or null if Mono is not detected.</returns>
		public static int? GetMonoMajorVersion()
		{
			// 0 means not yet probed, and -1 means probed with no Mono version found. The result
			// is cached so reflection runs once.
			int result = TimeoutRunner.monoMajorVersion;
			if (result == 0)
			{
				result = -1;
				try
				{
					Type type = Type.GetType("Mono.Runtime");
					if (type != null)
					{
						MethodInfo method = type.GetMethod("GetDisplayName", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
						if (method != null)
						{
							string name = method.Invoke (null, null) as string;
							if (name != null)
							{
								// The text before the first space is parsed as a version. At least
								// two characters are required before that space.
								int index1 = name.IndexOf(' ');
								if (index1 > 1)
								{
									Version version1 = new Version(name.Substring(0, index1));
									result = version1.Major;
								}
							}
						}
					}
				}
				catch
				{
				}
				TimeoutRunner.monoMajorVersion = result;
			}
			if (result < 0)
			{
				return null;
			}
			return result;
		}

		/// <summary>
		/// Gets version of the runtime core library.
		/// </summary>
		public static Version RuntimeVersion
      {
			get
			{
				if (runtimeVersion == null)
				{
               runtimeVersion = TimeoutRunner.EmptyVersion;
               // The type of a Type object is declared in the core library, so this reads the core
               // library's assembly rather than this one.
               Type type = typeof (int).GetType ();
               try
               {
						runtimeVersion = type.Assembly.GetName().Version;
					}
               catch
               {
					}
				}
				return runtimeVersion;
			}
		}

		/// <summary>
		/// Gets path of the runtime core library.
		/// </summary>
      /// <value>Path of the runtime core library. Empty string if there is no file associated with the library.</value>
		public static string RuntimeLocation
      {
         get
			{
				if (runtimeLocation == null)
				{
               // An empty string is cached on failure. Location itself can also be empty when the
               // library has no file.
               runtimeLocation = "";
               Type type = typeof(int).GetType();
               try
               {
                  runtimeLocation = type.Assembly.Location;
               }
               catch
               {
               }
				}
				return runtimeLocation;
			}
		}

		/// <summary>
		/// Tries to convert function parameter to integer32 number.
		/// </summary>
		/// <param name="value">Input value.</param>
		/// <param name="result">Value converted to conventional 32-bit integer value.</param>
      /// <returns>Return true if value has been converted.</returns>
		public static bool TryParseInt(string value, out int result)
		{
			return int.TryParse(value, out result);
		}

      /// <summary>
      /// Determines whether the particular string value is a valid path string.
      /// </summary>
      /// <param name="value">Input path value.</param>
      /// <returns>Returns true if the specified value is a valid path string.</returns>
      public static bool IsValidPath (string value)
      {
         // Null or empty counts as valid. A value containing NUL, more than one '/', or more than
         // one '\\' is rejected, so "a/b" passes and "a/b/c" does not.
         if (string.IsNullOrEmpty (value))
            return true;
         if (value.IndexOf ('\0') >= 0)
            return false;
         if (value.Split (new char [] {'/'}).Length > 2)
            return false;
         if (value.Split (new char [] {'\\'}).Length > 2)
            return false;
         return true;
      }

		/// <summary>
		/// Runs callback once after dueTime milliseconds on a thread-pool thread. Exceptions from
		/// the callback go to errorCallback rather than the timer thread.
		/// </summary>
		public static void RunDelayed(Action callback, Action<Exception> errorCallback, int dueTime)
		{
         System.Threading.Timer timer = null;
         timer = new System.Threading.Timer ((object state) =>
         {
            try
				{
               // The period is Infinite, so the timer fires once. It is disposed before the
               // callback runs, so it is released even if the callback throws.
               timer.Dispose();
					callback();
				}
				catch (Exception ex)
				{
               errorCallback(ex);
				}
         }, null, Timeout.Infinite, Timeout.Infinite);
         timer.Change (dueTime, Timeout.Infinite);
		}

		#region Min
		/// <summary>
		/// Returns the minimum value of a one-dimensional array of comparable values.
		/// </summary>
		/// <typeparam name="T"> Actual type of items used in the array.</typeparam>
		public static T Minimum<T>(params T[] elements) where T : IComparable
		{
			// elements must contain at least one item. On ties the earliest item is kept, because
			// only a strictly smaller value replaces it.
			T min = elements[0];
			for (int ii = 1; ii < elements.Length; ii++)
			{
				if (min.CompareTo(elements[ii]) > 0)
					min = elements[ii];
			}
			return min;
		}
		#endregion
	}
}
