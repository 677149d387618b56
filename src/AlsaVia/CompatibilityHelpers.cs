/*
 * Static helpers for paths, wildcards, buffer ranges, assembly versions, dates and tasks, with
 * fixed Windows-style conventions: backslash is the primary separator, slash the alternate and
 * colon the volume separator. ResolvePath joins a relative path onto a current path and passes the
 * result to NormalizePath. NormalizePath splits on the given separators, drops empty parts,
 * optionally folds "." and "..", and rejoins with the first separator. AwaitResult, AwaitTask and
 * ThrowIfFaulted block on a task and surface its own exception instead of an AggregateException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AlsaVia.FileSystem;

namespace AlsaVia
{
    static class CompatibilityHelpers
    {
        /// <summary>
        /// Filled once when the class initializes, from Path.GetInvalidFileNameChars;
        /// IsValidFileName reads it.
        /// </summary>
        private static char[] s_invalidPathChars = LoadInvalidFileNameChars();
        /// <summary>
        /// The primary and alternate separators differ, so this holds both with the backslash
        /// first; ResolvePath and NormalizePath write element 0 back as the separator.
        /// </summary>
        public static readonly char[] PathSeparators = (PrimarySeparator == AlternateSeparator) ?
            new[] { PrimarySeparator } : new[] { PrimarySeparator, AlternateSeparator };
        /// <summary>
        /// Same as PathSeparators plus the colon, for callers that also split off a volume such as
        /// "C:".
        /// </summary>
        public static readonly char[] PathSeparatorsWithVolume = (PrimarySeparator == AlternateSeparator) ?
            new[] { PrimarySeparator, VolumeSeparator } : new[] { PrimarySeparator, AlternateSeparator, VolumeSeparator };
        public static readonly char[] DirectorySeparators = new[] { '/', '\\' };
        public static readonly char[] WildcardChars = new[] { '*', '?' };

        public static CultureInfo InvariantCulture { get { return CultureInfo.InvariantCulture; } }


        /// <summary>
        /// Anchored at both ends, so the mask must match the whole input: "*.txt" matches "a.txt"
        /// but not "a.txt.bak".
        /// </summary>
        public static Regex WildcardToRegex(string wildcardMask, bool caseSensitive)
        {
            return WildcardToRegex(wildcardMask, caseSensitive, true, true);
        }

        public static Regex WildcardToRegex(string wildcardMask, bool caseSensitive,
            bool matchFromBeginning, bool matchToEnd)
        {
            RegexOptions regexOptions = caseSensitive ? RegexOptions.None :
                RegexOptions.IgnoreCase;

            // Escaping first makes every regex metacharacter literal, and "*" and "?" come out as
            // "\*" and "\?", which the next line turns into ".*" and ".". For example, "a?.log"
            // becomes "a\?\.log", then "a.\.log", and with both anchors "^a.\.log$".
            wildcardMask = Regex.Escape(wildcardMask);
            wildcardMask = wildcardMask.Replace("\\*", ".*").Replace("\\?", ".");
            if (matchFromBeginning)
                wildcardMask = "^" + wildcardMask;
            if (matchToEnd)
                wildcardMask = wildcardMask + "$";

            return new Regex(wildcardMask, regexOptions);
        }

        // Path must not be "", it is valid but cannot be "trimed" further.
        public static string TrimTrailingSeparators(string path)
        {
            // Trailing separators of both kinds are removed, so "dir\/" becomes "dir". A path made
            // only of separators, such as "\\", trims to nothing and is returned as a single
            // backslash.
            path = path.TrimEnd(PathSeparators);
            if (path.Length == 0)
                path = PrimarySeparator.ToString();
            return path;
        }

        public static void ValidateBufferRange(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            // An offset equal to buffer.Length is accepted, so a zero count at the very end
            // passes.
            if ((offset < 0) || (offset > buffer.Length))
                throw new ArgumentOutOfRangeException("offset", "Buffer offset is out of range.");
            if (count < 0)
                throw new ArgumentOutOfRangeException("count", "Count is negative.");
            // The sum can overflow int and turn negative, for example offset 5 with count
            // int.MaxValue, which the endOffset < 0 test catches. Otherwise the range must end
            // inside the buffer: length 10, offset 8, count 3 ends at 11 and throws.
            int endOffset = offset + count;
            if (endOffset < 0 || endOffset > buffer.Length)
                throw new ArgumentOutOfRangeException("count", "Part of data is outside the buffer.");
        }

        #region Assembly version

        // Assembly version of this library.
        public static Version GetLibraryVersion()
        {
            return GetTypeAssemblyVersion(typeof(CompatibilityHelpers));
        }

        // Assembly version.
        public static Version GetAssemblyVersion(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            AssemblyName assemblyName = assembly.GetName();
            return assemblyName.Version;
        }

        // Type's assembly version.
        // If the version is not found, returns 0.0.
        public static Version GetTypeAssemblyVersion(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            string asn = type.AssemblyQualifiedName;
            int startIndex = asn.IndexOf("ersion=");
            if (startIndex < 0)
                return new Version(0, 0);
            startIndex += 7;
            int endIndex = asn.IndexOf(",", startIndex);
            if (startIndex < 0)
                return new Version(0, 0);
            string versionString = asn.Substring(startIndex, endIndex - startIndex).Trim();
            // The Version constructor throws if the extracted text is not a dotted version number.
            return new Version(versionString);
        }

        #endregion // Assembly version

        public static void ReportUnsupportedPlatform()
        {
            string.Format(InvariantCulture,
                "This component has been compiled for {0}. Please use assemblies compiled for your platform.",
                PlatformName);
        }

        public static string PlatformName { get { return "Windows Store"; } }


        public static string NewLine { get { return Environment.NewLine; } }
        /// <summary>
        /// These separators stay fixed whatever Path.DirectorySeparatorChar is on the running
        /// platform.
        /// </summary>
        public static char PrimarySeparator { get { return '\\'; } }
        public static char AlternateSeparator { get { return '/'; } }
        public static char VolumeSeparator { get { return ':'; } }

        public static char[] LoadInvalidFileNameChars()
        {
            return Path.GetInvalidFileNameChars();
        }

        public static bool IsValidFileName(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            // Any character from the cached set makes the name invalid. The set includes both
            // slash kinds, so a name with a directory part, such as "a\b", is rejected.
            return value.IndexOfAny(s_invalidPathChars) < 0;
        }

        public static string ResolvePath(string path, string currentPath, char[] separators)
        {
            // Both flags are false, so "." and ".." stay as literal components.
            return ResolvePath(path, currentPath, separators, false, false);
        }

        // Concatenates paths.
        // path can be relative (based on currentPath) or absolute. Current path cannot be "".
        public static string ResolvePath(string path, string currentPath, char[] separators,
            bool allowLeadingParentDirectory, bool allowTrailingSeparator)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (currentPath == null)
                throw new ArgumentNullException("currentPath");
            if (currentPath.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "currentPath");
            if (separators == null)
                throw new ArgumentNullException("separators");
            if (separators.Length == 0)
                throw new ArgumentException("Array cannot be empty.", "separators");

            // An empty path means "stay here" and returns currentPath as given, without
            // normalization.
            if (path.Length == 0)
                return currentPath;

            // Only the first character decides. A leading separator of any given kind makes the
            // path absolute and currentPath is ignored; otherwise the two are joined with
            // separators[0] and normalized, so ResolvePath("b\\c", "\\a", PathSeparators) gives
            // "\a\b\c".
            if (Array.IndexOf(separators, path[0]) >= 0)
            {
                // absolute path
                return NormalizePath(path, separators, allowLeadingParentDirectory,
                    allowTrailingSeparator);
            }

            // Relative path
            return NormalizePath(currentPath + separators[0] + path, separators,
                allowLeadingParentDirectory, allowTrailingSeparator);
        }


        // Simplifies path, removes empty path components, "." and resolves "..".
        // Path must be valid. Returns the first separator for directory at root.
        // The "." and ".." components are simplified without knowing whether corresponding directory
        // exists. Simplification is done purely by analysis of given path. Non-simplified or
        // invalid path is returned unchanged. By setting allowLeadingParentDirectory to
        // true it is allowed to have path with leading ".." component.
        public static string NormalizePath(string path, char[] separators,
            bool allowLeadingParentDirectory, bool allowTrailingSeparator)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (path.Length == 0)
                throw new ArgumentException("Path cannot be empty.", "path");
            if (separators == null)
                throw new ArgumentNullException("separators");
            if (separators.Length == 0)
                throw new ArgumentException("Array cannot be empty.", "separators");

            // Output always uses separators[0], so with PathSeparators a path written with slashes
            // comes back with backslashes: "/a/b" becomes "\a\b".
            string directorySeparatorString = separators[0].ToString();


            // Read from the first character before trimming. It decides whether counted leading
            // ".." are kept and whether a separator is put back in front.
            bool startsWithSeparator = Array.IndexOf(separators, path[0]) >= 0;

            int originalPathLength = path.Length;
            path = path.TrimEnd(separators);
            if (path.Length == 0)
                return directorySeparatorString;

            // A trailing separator is added back only if one was present and the caller allows it:
            // "a\b\" stays "a\b\" when allowed and becomes "a\b" when not.
            bool addTrailingSeparator = allowTrailingSeparator && (path.Length < originalPathLength);

            int leadingParentDirectoryCount = 0;
            List<string> pathParts = new List<string>();
            // Split yields "" for the leading separator of a rooted path and for doubled
            // separators; the loop drops these.
            string[] parts = path.Split(separators);
            for (int i = 0; i < parts.Length; i++)
            {
                switch (parts[i])
                {
                    case "":
                        break;
                    case ".":
                        // With allowLeadingParentDirectory false, "." and ".." pass through
                        // unresolved, so "a\..\b" stays "a\..\b". With it true, "." is dropped and
                        // ".." removes the previously kept component.
                        if (allowLeadingParentDirectory == false)
                            pathParts.Add(parts[i]);
                        break;
                    case ".." :
                        if (allowLeadingParentDirectory == false)
                            pathParts.Add(parts[i]);
                        else
                        {
                            if (pathParts.Count > 0)
                            {
                                pathParts.RemoveAt(pathParts.Count - 1);
                            }
                            else
                            {
                                // A ".." with nothing left to remove is counted instead: for
                                // "..\..\x" the count reaches 2 and only "x" is kept.
                                leadingParentDirectoryCount++;
                            }
                        }
                        break;
                    default:
                        pathParts.Add(parts[i]);
                        break;
                }
            }
            // Counted leading ".." are restored only for relative paths, giving "..\..\x". For a
            // rooted path they are discarded, so "\..\x" normalizes to "\x".
            if (startsWithSeparator == false)
            {
                // Path is relative
                for (int i = 0; i < leadingParentDirectoryCount; i++)
                {
                    pathParts.Insert(i, "..");
                }
            }

            // With allowLeadingParentDirectory true, "\a\.\b\..\c" keeps a, keeps b, drops b on
            // "..", keeps c, and returns "\a\c". "a\.." keeps nothing and, being relative, becomes
            // ".".
            if (pathParts.Count == 0)
            {
                if (startsWithSeparator)
                {
                    return directorySeparatorString;
                }
                else
                {
                    // Path without leading parent directories is "", the path must be non-empty.
                    // This results in the shortest relative path - the current directory.
                    path = ".";
                }
            }
            else if (pathParts.Count == 1)
            {
                path = pathParts[0];
            }
            else
            {
                path = string.Join(directorySeparatorString, pathParts.ToArray());
            }
            if (startsWithSeparator)
                path = directorySeparatorString + path;
            if (addTrailingSeparator)
                return path + directorySeparatorString;
            return path;
        }


        // Compares two dates with specific granularity.
        // Returns null if any of dates is null.
        public static int? CompareTimes(DateTime? date1, DateTime? date2,
            TimeComparisonType timeComparisonGranularity)
        {
            // If any date is null return null.
            if (date1 == null)
                return null;
            if (date2 == null)
                return null;

            DateTime d1 = date1.Value;
            DateTime d2 = date2.Value;
            // Compare dates in UTC unless a date is DateTimeKind.Unspecified.
            if ((d1.Kind != DateTimeKind.Unspecified) &&
                (d2.Kind != DateTimeKind.Unspecified) &&
                (d1.Kind != d2.Kind))
            {
                // Values of the same kind are left as stored, because their tick counts are
                // already comparable.
                d1 = d1.ToUniversalTime();
                d2 = d2.ToUniversalTime();
            }

            switch (timeComparisonGranularity)
            {
                case TimeComparisonType.Date:
                    d1 = d1.Date;
                    d2 = d2.Date;
                    break;
                // Rebuilding from year down to second drops fractions of a second, so 10:00:05.100
                // and 10:00:05.900 compare equal.
                case TimeComparisonType.Second:
                    d1 = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, d1.Minute, d1.Second);
                    d2 = new DateTime(d2.Year, d2.Month, d2.Day, d2.Hour, d2.Minute, d2.Second);
                    break;
                case TimeComparisonType.TwoSeconds:
                    // Second & ~1 clears the lowest bit and rounds down to an even second. 13
                    // becomes 12, so 10:00:12 and 10:00:13 compare equal, while 10:00:13 and
                    // 10:00:14 do not.
                    d1 = new DateTime(d1.Year, d1.Month, d1.Day, d1.Hour, d1.Minute, d1.Second & ~1);
                    d2 = new DateTime(d2.Year, d2.Month, d2.Day, d2.Hour, d2.Minute, d2.Second & ~1);
                    break;
                case TimeComparisonType.Exact:
                    break;
                default:
                    throw ArgumentChecks.CreateArgumentOutOfRange("granularity", timeComparisonGranularity,
                        "Invalid enum value.");
            }
            // Follows DateTime.CompareTo: negative if the first value is earlier, 0 if equal at
            // the chosen granularity, positive if later.
            return d1.CompareTo(d2);
        }


        public static bool AlwaysFalse { get { return false; } }


        public static bool TryParseInt(string s, out int result)
        {
            return int.TryParse(s, out result);
        }

        /// <summary>
        /// items must hold at least one element, or reading items[0] fails. Only a strictly smaller
        /// item replaces the current minimum, so on ties the earliest item wins.
        /// </summary>
        public static T MinOf<T>(params T[] items) where T : IComparable
        {
            T min = items[0];
            for (int i = 1; i < items.Length; i++)
            {
                if (min.CompareTo(items[i]) > 0)
                    min = items[i];
            }
            return min;
        }


        public static string ToUpperCulture(this string value, CultureInfo cultureInfo)
        {
            // Culture is matched by reference. Any argument other than the
            // CultureInfo.InvariantCulture instance gets the current culture's casing through
            // ToUpper().
            if (cultureInfo == CultureInfo.InvariantCulture)
                return value.ToUpperInvariant();
            else
                return value.ToUpper();
        }

        public static string ToLowerCulture(this string value, CultureInfo cultureInfo)
        {
            // Uses the same reference test as ToUpperCulture.
            if (cultureInfo == CultureInfo.InvariantCulture)
                return value.ToLowerInvariant();
            else
                return value.ToLower();
        }


        public static Encoding ToEncoding(this Encoding encoding)
        {
            return encoding;
        }

        public static void DisposeStream(this Stream stream)
        {
            stream.Dispose();
        }

        public static void DisposeTextWriter(this TextWriter textWriter)
        {
            textWriter.Dispose();
        }

        public static void DisposeTextReader(this TextReader textReader)
        {
            textReader.Dispose();
        }

        public static void DisposeBinaryWriter(this BinaryWriter binaryWriter)
        {
            binaryWriter.Dispose();
        }

        public static void DisposeBinaryReader(this BinaryReader binaryReader)
        {
            binaryReader.Dispose();
        }

        public static void DisposeWaitHandle(this WaitHandle waitHandle)
        {
            waitHandle.Dispose();
        }

        /// <summary>
        /// Returns true if the handle is signalled within millisecondsTimeout and false if the
        /// timeout elapses.
        /// </summary>
        public static bool WaitOneWithTimeout(this WaitHandle waitHandle, int millisecondsTimeout, bool exitContext)
        {
            return waitHandle.WaitOne(millisecondsTimeout);
        }


        /// <summary>
        /// Through AwaitTask, callers get the task's own exception rather than an
        /// AggregateException.
        /// </summary>
        public static TResult AwaitResult<TResult>(this Task<TResult> task)
        {
            // Blocks the calling thread.
            task.AwaitTask();
            return task.Result;
        }

        public static void AwaitTask(this Task task)
        {
            // Wait reports a fault or a cancellation as an AggregateException. It is caught here
            // so that ThrowIfFaulted can rethrow based on the task's final status.
            try
            {
                task.Wait();
            }
            catch (AggregateException)
            {
            }
            task.ThrowIfFaulted();
        }

        public static void ThrowIfFaulted(this Task task)
        {
            switch (task.Status)
            {
                case TaskStatus.RanToCompletion:
                    break;
                case TaskStatus.Faulted:
                    // GetBaseException unwraps nested AggregateExceptions to the innermost
                    // exception, so an IOException from a storage call surfaces as an IOException.
                    throw task.Exception.GetBaseException();
                default:
                    // After Wait the only remaining status is Canceled, so a canceled task
                    // surfaces as an InvalidOperationException.
                    throw new InvalidOperationException("Unexpected task state.");
            }
        }
    }
}
