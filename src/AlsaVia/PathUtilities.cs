/*
 * Collects static helpers for paths, wildcard patterns, buffer arguments, time comparison and
 * runtime detection. The static constructor builds the separator arrays from the host's Path
 * settings. The path-combining and normalizing methods take their separators as arguments instead,
 * so any separator set can use the same logic. Runtime version, Mono version and assembly location
 * are computed on first read and cached in static fields. Any failure during those probes is
 * swallowed and leaves a fallback value that is not retried.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Reflection;
using System.Threading;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    internal static class PathUtilities
    {
        /// <summary>
        /// Filled once during type initialization; IsValidFileName checks names against it.
        /// </summary>
        private static char[] invalidFileNameChars;
        public static readonly char[] DirectorySeparators;
        /// <summary>
        /// Holds the same characters as DirectorySeparators plus the volume separator.
        /// </summary>
        public static readonly char[] SeparatorsWithVolume;
        public static readonly char[] Slashes;
        public static readonly char[] WildcardChars;
        /// <summary>
        /// Zero means not yet probed. -1 means probed and no usable Mono version was found; see
        /// GetMonoMajorVersion.
        /// </summary>
        private static int monoMajorVersion;
        private static Version runtimeVersion;
        public static readonly Version ZeroVersion;
        private static string assemblyLocation;

        static PathUtilities()
        {
            PathUtilities.Slashes = new char[] { '/', '\\' };
            PathUtilities.WildcardChars = new char[] { '*', '?' };
            PathUtilities.ZeroVersion = new Version(0, 0, 0, 0);
            PathUtilities.invalidFileNameChars = GetInvalidFileNameChars();
            // When the host's two separators are the same character, each array lists it only
            // once.
            if (PathUtilities.DirectorySeparator == PathUtilities.AltDirectorySeparator)
            {
                PathUtilities.DirectorySeparators = new char[] { PathUtilities.DirectorySeparator };
                PathUtilities.SeparatorsWithVolume = new char[] { PathUtilities.DirectorySeparator, PathUtilities.VolumeSeparator };
            }
            else
            {
                PathUtilities.DirectorySeparators = new char[] { PathUtilities.DirectorySeparator, PathUtilities.AltDirectorySeparator };
                PathUtilities.SeparatorsWithVolume = new char[] { PathUtilities.DirectorySeparator, PathUtilities.AltDirectorySeparator, PathUtilities.VolumeSeparator };
            }
        }

        public static CultureInfo InvariantCulture
        {
            get
            {
                return CultureInfo.InvariantCulture;
            }
        }

        public static Regex WildcardToRegex(string pattern, bool caseSensitive)
        {
            return WildcardToRegex(pattern, caseSensitive, true, true);
        }

        /// <summary>
        /// Escapes the pattern first, so only * and ? become regex constructs: * matches any run of
        /// characters and ? matches one. For example, a*.txt becomes ^a.*\.txt$ when both anchors
        /// are on. Without matchStart or matchEnd, the regex can also match inside a longer string.
        /// </summary>
        public static Regex WildcardToRegex(string pattern, bool caseSensitive, bool matchStart, bool matchEnd)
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
            pattern = pattern.Replace("\\*", ".*").Replace("\\?", ".");
            if (matchStart)
            {
                pattern = "^" + pattern;
            }
            if (matchEnd)
            {
                pattern += "$";
            }
            return new Regex(pattern, options);
        }

        /// <summary>
        /// Strips only the host's separators. When the path consisted of separators alone, it
        /// returns a single main separator instead of an empty string.
        /// </summary>
        public static string TrimTrailingSeparators(string path)
        {
            path = path.TrimEnd(PathUtilities.DirectorySeparators);
            if (path.Length == 0)
            {
                path = PathUtilities.DirectorySeparator.ToString();
            }
            return path;
        }

        /// <summary>
        /// Offset may equal the buffer length, which is valid with a count of zero.
        /// </summary>
        public static void ValidateBuffer(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (offset < 0 || offset > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("offset", "Buffer offset is out of range.");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Count is negative.");
            }
            // The sum is also checked for being negative, because offset plus a very large count
            // can overflow int and wrap below zero, as with offset 10 and count int.MaxValue.
            int num = offset + count;
            if (num < 0 || num > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("count", "Part of data is outside the buffer.");
            }
        }

        public static Version GetAssemblyVersion(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }
            return assembly.GetName().Version;
        }

        public static Version GetTypeVersion(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            string assemblyQualifiedName = type.AssemblyQualifiedName;
            int num = assemblyQualifiedName.IndexOf("ersion=");
            if (num < 0)
            {
                return new Version(0, 0);
            }
            num += 7;
            int num2 = assemblyQualifiedName.IndexOf(",", num);
            if (num < 0)
            {
                return new Version(0, 0);
            }
            string versionText = assemblyQualifiedName.Substring(num, num2 - num).Trim();
            return new Version(versionText);
        }

        public static Version GetLibraryVersion()
        {
            return GetTypeVersion(typeof(PathUtilities));
        }

        /// <summary>
        /// Throws NotSupportedException on Windows CE, or on Unix when RuntimeVersion reads as
        /// 2.0.5.0. The message names SupportedRuntimeName.
        /// </summary>
        public static void CheckPlatformSupport()
        {
            string message = string.Format(PathUtilities.InvariantCulture, "This component has been compiled for {0}. Please use assemblies compiled for your platform.", PathUtilities.SupportedRuntimeName);
            PlatformID platform = Environment.OSVersion.Platform;
            bool flag = platform == PlatformID.Unix && PathUtilities.RuntimeVersion.ToString() == "2.0.5.0";
            if (platform == PlatformID.WinCE || flag)
            {
                throw new NotSupportedException(message);
            }
        }

        public static string SupportedRuntimeName
        {
            get
            {
                return ".NET Framework 4.x and Mono";
            }
        }

        public static string NewLine
        {
            get
            {
                return Environment.NewLine;
            }
        }

        public static char DirectorySeparator
        {
            get
            {
                return Path.DirectorySeparatorChar;
            }
        }

        public static char AltDirectorySeparator
        {
            get
            {
                return Path.AltDirectorySeparatorChar;
            }
        }

        public static char VolumeSeparator
        {
            get
            {
                return Path.VolumeSeparatorChar;
            }
        }

        public static char[] GetInvalidFileNameChars()
        {
            return Path.GetInvalidFileNameChars();
        }

        public static bool IsValidFileName(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            return value.IndexOfAny(PathUtilities.invalidFileNameChars) < 0;
        }

        /// <summary>
        /// Does not resolve relative segments and drops any trailing separator.
        /// </summary>
        public static string CombinePath(string path, string currentPath, char[] separators)
        {
            return CombinePath(path, currentPath, separators, false, false);
        }

        /// <summary>
        /// An empty path returns currentPath unchanged and not normalized. A path starting with any
        /// of the separators is treated as absolute and is only normalized. Any other path is
        /// joined to currentPath with the first separator. For example, "b/../c" against "/a" with
        /// resolveRelative gives "/a/c".
        /// </summary>
        public static string CombinePath(string path, string currentPath, char[] separators, bool resolveRelative, bool keepTrailingSeparator)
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
            if (Array.IndexOf<char>(separators, path[0]) >= 0)
            {
                return NormalizePath(path, separators, resolveRelative, keepTrailingSeparator);
            }
            return NormalizePath(currentPath + separators[0] + path, separators, resolveRelative, keepTrailingSeparator);
        }

        /// <summary>
        /// Splits on any of the separators and rejoins with the first one, so mixed separators are
        /// unified and the empty segments left by repeated separators disappear.
        /// </summary>
        public static string NormalizePath(string path, char[] separators, bool resolveRelative, bool keepTrailingSeparator)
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
            string text = separators[0].ToString();
            // Decides whether the path is rooted before trimming; the root separator is put back
            // at the end.
            bool flag = Array.IndexOf<char>(separators, path[0]) >= 0;
            int length = path.Length;
            // A path made only of separators trims to empty and comes back as the single root
            // separator.
            path = path.TrimEnd(separators);
            if (path.Length == 0)
            {
                return text;
            }
            // The trailing separator is restored only when the input had one and
            // keepTrailingSeparator is set.
            bool flag2 = keepTrailingSeparator && path.Length < length;
            int num = 0;
            List<string> list = new List<string>();
            string[] array = path.Split(separators);
            for (int i = 0; i < array.Length; i++)
            {
                switch (array[i])
                {
                    case "":
                        break;
                    case ".":
                        if (!resolveRelative)
                        {
                            list.Add(array[i]);
                        }
                        break;
                    // With resolution on, ".." removes the previous segment. When there is none,
                    // it is counted so it can be put back at the front of a relative path. For
                    // example, "a/../../b" gives "../b".
                    case "..":
                        if (!resolveRelative)
                        {
                            list.Add(array[i]);
                        }
                        else if (list.Count > 0)
                        {
                            list.RemoveAt(list.Count - 1);
                        }
                        else
                        {
                            num++;
                        }
                        break;
                    default:
                        list.Add(array[i]);
                        break;
                }
            }
            // On a rooted path, extra ".." segments are dropped because nothing lies above the
            // root, so "/../a" gives "/a".
            if (!flag)
            {
                for (int j = 0; j < num; j++)
                {
                    list.Insert(j, "..");
                }
            }
            // An empty result means the current directory for a relative path, so "a/.." gives
            // ".", while a rooted path gives the bare root.
            if (list.Count == 0)
            {
                if (flag)
                {
                    return text;
                }
                path = ".";
            }
            else if (list.Count == 1)
            {
                path = list[0];
            }
            else
            {
                path = string.Join(text, list.ToArray());
            }
            if (flag)
            {
                path = text + path;
            }
            if (flag2)
            {
                return path + text;
            }
            return path;
        }

        /// <summary>
        /// Returns null when either time is missing. Otherwise it returns CompareTo on both times
        /// after truncating them to the chosen granularity.
        /// </summary>
        public static int? CompareTimes(DateTime? first, DateTime? second, TimeComparisonType granularity)
        {
            if (!first.HasValue || !second.HasValue)
            {
                return null;
            }
            DateTime value = first.Value;
            DateTime value2 = second.Value;
            // Converts to UTC only when both kinds are known and differ. An Unspecified time is
            // compared as it is, and two Local or two Utc times need no conversion.
            if (value.Kind != DateTimeKind.Unspecified && value2.Kind != DateTimeKind.Unspecified && value.Kind != value2.Kind)
            {
                value = value.ToUniversalTime();
                value2 = value2.ToUniversalTime();
            }
            switch (granularity)
            {
                case TimeComparisonType.Exact:
                    break;
                case TimeComparisonType.Date:
                    value = value.Date;
                    value2 = value2.Date;
                    break;
                case TimeComparisonType.Second:
                    // Rebuilding from components drops milliseconds and smaller ticks. The new
                    // values have Unspecified kind, which CompareTo ignores because it compares
                    // ticks only.
                    value = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second);
                    value2 = new DateTime(value2.Year, value2.Month, value2.Day, value2.Hour, value2.Minute, value2.Second);
                    break;
                case TimeComparisonType.TwoSeconds:
                    // Clearing the lowest bit rounds seconds down to an even number, so 10:00:03
                    // and 10:00:02 compare equal while 10:00:01 is earlier.
                    value = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second & -2);
                    value2 = new DateTime(value2.Year, value2.Month, value2.Day, value2.Hour, value2.Minute, value2.Second & -2);
                    break;
                default:
                    throw ArgumentChecks.CreateArgumentOutOfRange("granularity", granularity, "Invalid enum value.");
            }
            return new int?(value.CompareTo(value2));
        }

        public static bool IsUnixOrMac
        {
            get
            {
                PlatformID platform = Environment.OSVersion.Platform;
                return platform == PlatformID.Unix || platform == PlatformID.MacOSX;
            }
        }

        /// <summary>
        /// Probes the Mono.Runtime type by reflection and reads the major number from its display
        /// name, up to the first space. A missing type, missing method, unparsable text or
        /// exception leaves -1, which is cached and returned as null.
        /// </summary>
        public static int? GetMonoMajorVersion()
        {
            int num = PathUtilities.monoMajorVersion;
            if (num == 0)
            {
                num = -1;
                try
                {
                    Type type = Type.GetType("Mono.Runtime", false);
                    if (type != null)
                    {
                        MethodInfo method = type.GetMethod("GetDisplayName", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        if (method != null)
                        {
                            string text = method.Invoke(null, null) as string;
                            if (text != null)
                            {
                                int num2 = text.IndexOf(' ');
                                // A space at index 0 or 1 leaves too few characters for a version,
                                // so the probe keeps -1.
                                if (num2 > 1)
                                {
                                    Version version = new Version(text.Substring(0, num2));
                                    num = version.Major;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                // The cache is written without locking, so concurrent first calls may each run the
                // probe.
                PathUtilities.monoMajorVersion = num;
            }
            if (num < 0)
            {
                return null;
            }
            return num;
        }

        /// <summary>
        /// Reads the version of the core library assembly that defines the runtime's Type
        /// implementation. The cache is set to ZeroVersion before probing, so a failed probe is not
        /// retried and later reads return 0.0.0.0.
        /// </summary>
        public static Version RuntimeVersion
        {
            get
            {
                if (PathUtilities.runtimeVersion == null)
                {
                    PathUtilities.runtimeVersion = PathUtilities.ZeroVersion;
                    try
                    {
                        PathUtilities.runtimeVersion = typeof(int).GetType().Assembly.GetName().Version;
                    }
                    catch
                    {
                    }
                }
                return PathUtilities.runtimeVersion;
            }
        }

        /// <summary>
        /// Uses the same caching pattern for the location of that core library assembly, not this
        /// library. The cache starts as an empty string and is replaced only if the location can be
        /// read.
        /// </summary>
        public static string AssemblyLocation
        {
            get
            {
                if (PathUtilities.assemblyLocation == null)
                {
                    PathUtilities.assemblyLocation = "";
                    try
                    {
                        PathUtilities.assemblyLocation = typeof(int).GetType().Assembly.Location;
                    }
                    catch
                    {
                    }
                }
                return PathUtilities.assemblyLocation;
            }
        }

        public static bool TryParseInt(string value, out int result)
        {
            // Uses int.TryParse's default integer style and the current culture, and leaves result
            // at zero on failure.
            return int.TryParse(value, out result);
        }

        /// <summary>
        /// Null or empty counts as valid. Otherwise the path fails if it contains a NUL character,
        /// more than one forward slash or more than one backslash. For example, "a/b" passes and
        /// "a/b/c" fails.
        /// </summary>
        public static bool IsValidPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return true;
            }
            if (path.IndexOf('\0') >= 0)
            {
                return false;
            }
            string[] slashParts = path.Split(new char[]
			{
				'/'
			});
            if (slashParts.Length > 2)
            {
                return false;
            }
            string[] backslashParts = path.Split(new char[]
			{
				'\\'
			});
            return backslashParts.Length <= 2;
        }

        /// <summary>
        /// Creates the timer disarmed and only then arms it, so the callback cannot run before the
        /// timer variable is assigned. The callback disposes the timer and then runs the action
        /// once. An exception from either step goes to errorHandler, but an exception from
        /// errorHandler itself is not caught here. A delay of Timeout.Infinite never fires.
        /// </summary>
        public static void RunDelayed(Action action, Action<Exception> errorHandler, int delay)
        {
            Timer timer = null;
            timer = new Timer(delegate(object state)
            {
                try
                {
                    timer.Dispose();
                    action();
                }
                catch (Exception obj)
                {
                    errorHandler(obj);
                }
            }, null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(delay, Timeout.Infinite);
        }

        /// <summary>
        /// Keeps the first of several equal smallest values, because only a strictly smaller value
        /// replaces it. An empty array throws IndexOutOfRangeException. With more than one value, a
        /// null first value of a reference type throws when CompareTo is called on it.
        /// </summary>
        public static T FindMinimum<T>(params T[] values) where T : IComparable
        {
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
