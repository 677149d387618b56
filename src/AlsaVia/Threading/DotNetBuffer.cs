/*
 * Gathers small runtime helpers shared across the library. SyncContextDispatcher captures the
 * SynchronizationContext of the thread that creates it and delivers callbacks and events there.
 * Delivery is either posted and left, or posted and then blocked on until the handler finishes;
 * with no context the handler is called inline. CommonExtensions holds path, wildcard, timestamp,
 * buffer-range, version and task helpers, and its static constructor builds the separator tables
 * that TrimTrailingSeparators and IsValidFileName read. AsyncOperationResult runs one operation on
 * the thread pool for a Begin/End pair: Start queues it, and Finish checks ownership and then
 * waits on its event.
 */
using AlsaVia;
using AlsaVia.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using AlsaVia.FileSystem;

namespace AlsaVia.Threading
{
    /// <summary>
    /// Delivers callbacks to the context captured at construction. Each Raise method falls through
    /// to a direct call when there is none, so the same calling code works on threads with or
    /// without a context.
    /// </summary>
    internal class SyncContextDispatcher : IDisposable
    {
        /// <summary>
        /// Read once and may be null, in which case every Raise call runs its handler synchronously
        /// on the calling thread.
        /// </summary>
        private readonly System.Threading.SynchronizationContext context;

        /// <summary>
        /// Created by the first waiting call and reused afterwards, being reset before each post.
        /// ReleaseResources sets it to null, so a later waiting call would create a new one.
        /// </summary>
        private System.Threading.ManualResetEvent completionEvent;

        /// <summary>
        /// SynchronizationContext.Current is read here and never again, so the dispatcher must be
        /// built on the thread whose context should receive the callbacks.
        /// </summary>
        internal SyncContextDispatcher()
        {
            this.context = System.Threading.SynchronizationContext.Current;
        }

        private bool HasNoContext
        {
            get
            {
                return this.context == null;
            }
        }

        /// <summary>
        /// Called at the start of all four Raise methods and has an empty body.
        /// </summary>
        private void BeforeRaise()
        {
        }

        /// <summary>
        /// Posts without waiting. The third array slot is left null, so InvokeCallback sets no
        /// event. An exception from the callback surfaces wherever the context runs the posted
        /// delegate, not in this method.
        /// </summary>
        public void RaiseAsync<T>(EventCallback<T> callback, T args) where T : System.EventArgs
        {
            this.BeforeRaise();
            if (this.HasNoContext)
            {
                callback(args);
                return;
            }
            System.Threading.SynchronizationContext synchronizationContext = this.context;
            System.Threading.SendOrPostCallback postCallback = new System.Threading.SendOrPostCallback(SyncContextDispatcher.InvokeCallback<T>);
            object[] array = new object[3];
            array[0] = callback;
            array[1] = args;
            synchronizationContext.Post(postCallback, array);
        }

        /// <summary>
        /// Same as RaiseAsync for an EventHandler: the array is [handler, sender, args, null], and
        /// the empty last slot means no event is set.
        /// </summary>
        public void RaiseEventAsync<T>(EventHandler<T> handler, object sender, T args) where T : System.EventArgs
        {
            this.BeforeRaise();
            if (this.HasNoContext)
            {
                handler(sender, args);
                return;
            }
            System.Threading.SynchronizationContext synchronizationContext = this.context;
            System.Threading.SendOrPostCallback postCallback = new System.Threading.SendOrPostCallback(SyncContextDispatcher.InvokeEventHandler<T>);
            object[] array = new object[4];
            array[0] = handler;
            array[1] = sender;
            array[2] = args;
            synchronizationContext.Post(postCallback, array);
        }

        /// <summary>
        /// Posts the callback and blocks until InvokeCallback sets the shared event in its finally
        /// block. This method therefore returns only after the callback has run or thrown, and the
        /// callback's exception is not passed back here.
        /// </summary>
        public void RaiseAndWait<T>(EventCallback<T> callback, T args) where T : System.EventArgs
        {
            this.BeforeRaise();
            if (this.HasNoContext)
            {
                callback(args);
                return;
            }
            // The event is reset before reuse so that a signal left over from an earlier call
            // cannot release this wait early.
            if (this.completionEvent == null)
            {
                this.completionEvent = new System.Threading.ManualResetEvent(false);
            }
            else
            {
                this.completionEvent.Reset();
            }
            System.Threading.SynchronizationContext synchronizationContext = this.context;
            System.Threading.SendOrPostCallback postCallback = new System.Threading.SendOrPostCallback(SyncContextDispatcher.InvokeCallback<T>);
            object[] array = new object[3];
            array[0] = callback;
            array[1] = args;
            array[2] = this.completionEvent;
            synchronizationContext.Post(postCallback, array);
            this.completionEvent.WaitOne();
        }

        /// <summary>
        /// Blocking variant for EventHandler delegates. The event sits in the fourth slot, which is
        /// where InvokeEventHandler looks for it.
        /// </summary>
        public void RaiseEventAndWait<T>(EventHandler<T> handler, object sender, T args) where T : System.EventArgs
        {
            this.BeforeRaise();
            if (this.HasNoContext)
            {
                handler(sender, args);
                return;
            }
            if (this.completionEvent == null)
            {
                this.completionEvent = new System.Threading.ManualResetEvent(false);
            }
            else
            {
                this.completionEvent.Reset();
            }
            System.Threading.SynchronizationContext synchronizationContext = this.context;
            System.Threading.SendOrPostCallback postCallback = new System.Threading.SendOrPostCallback(SyncContextDispatcher.InvokeEventHandler<T>);
            object[] array = new object[4];
            array[0] = handler;
            array[1] = sender;
            array[2] = args;
            array[3] = this.completionEvent;
            synchronizationContext.Post(postCallback, array);
            this.completionEvent.WaitOne();
        }

        /// <summary>
        /// The state array layout is [callback, args, wait handle or null]. Set comes after the
        /// callback, so a waiter resumes only once the handler has returned or thrown.
        /// </summary>
        private static void InvokeCallback<T>(object state) where T : System.EventArgs
        {
            object[] array = (object[])state;
            EventCallback<T> callback = (EventCallback<T>)array[0];
            T arg = (T)array[1];
            System.Threading.ManualResetEvent manualResetEvent = (System.Threading.ManualResetEvent)array[2];
            try
            {
                callback(arg);
            }
            finally
            {
                if (manualResetEvent != null)
                {
                    manualResetEvent.Set();
                }
            }
        }

        /// <summary>
        /// Unpacks [handler, sender, args, wait handle or null] as built by RaiseEventAsync and
        /// RaiseEventAndWait, and sets the handle in finally as InvokeCallback does.
        /// </summary>
        private static void InvokeEventHandler<T>(object state) where T : System.EventArgs
        {
            object[] array = (object[])state;
            EventHandler<T> eventHandler = (EventHandler<T>)array[0];
            object arg = array[1];
            T arg2 = (T)((object)array[2]);
            System.Threading.ManualResetEvent manualResetEvent = (System.Threading.ManualResetEvent)array[3];
            try
            {
                eventHandler(arg, arg2);
            }
            finally
            {
                if (manualResetEvent != null)
                {
                    manualResetEvent.Set();
                }
            }
        }

        /// <summary>
        /// Disposes the event only when disposing is true, but clears the field in both cases.
        /// </summary>
        protected virtual void ReleaseResources(bool disposing)
        {
            if (disposing && this.completionEvent != null)
            {
                CommonExtensions.DisposeWaitHandle(this.completionEvent);
            }
            this.completionEvent = null;
        }

        /// <summary>
        /// Releases the wait event; the captured context is left as it is.
        /// </summary>
        public void Dispose()
        {
            this.ReleaseResources(true);
            GC.SuppressFinalize(this);
        }
    }
}
namespace AlsaVia
{
    /// <summary>
    /// Static helpers used across the library. The separator properties are fixed characters, and
    /// the static constructor derives the shared arrays from them.
    /// </summary>
    internal static class CommonExtensions
    {
        /// <summary>
        /// Filled once in the static constructor from Path.GetInvalidFileNameChars and read by
        /// IsValidFileName.
        /// </summary>
        private static char[] invalidFileNameChars;

        public readonly static char[] TrailingSeparators;

        public readonly static char[] VolumeSeparators;

        public readonly static char[] PathSeparators;

        public readonly static char[] WildcardChars;

        /// <summary>
        /// Builds the shared character arrays once. PathSeparators is fixed as '/' then '\', while
        /// TrailingSeparators and VolumeSeparators follow the separator properties.
        /// </summary>
        static CommonExtensions()
        {
            char[] pathSeparators = new char[2];
            pathSeparators[0] = '/';
            pathSeparators[1] = '\\';
            CommonExtensions.PathSeparators = pathSeparators;
            char[] wildcardChars = new char[2];
            wildcardChars[0] = '*';
            wildcardChars[1] = '?';
            CommonExtensions.WildcardChars = wildcardChars;
            CommonExtensions.invalidFileNameChars = CommonExtensions.GetInvalidFileNameChars();
            // PrimarySeparator is '\' and AltSeparator is '/', so this branch is not taken. The
            // arrays become ['\', '/'] and ['\', '/', ':'].
            if (CommonExtensions.PrimarySeparator == CommonExtensions.AltSeparator)
            {
                char[] array = new char[1];
                array[0] = CommonExtensions.PrimarySeparator;
                CommonExtensions.TrailingSeparators = array;
                CommonExtensions.VolumeSeparators = new char[]
                {
                    CommonExtensions.PrimarySeparator,
                    CommonExtensions.VolumeSeparator
                };
                return;
            }
            CommonExtensions.TrailingSeparators = new char[]
            {
                CommonExtensions.PrimarySeparator,
                CommonExtensions.AltSeparator
            };
            CommonExtensions.VolumeSeparators = new char[]
            {
                CommonExtensions.PrimarySeparator,
                CommonExtensions.AltSeparator,
                CommonExtensions.VolumeSeparator
            };
        }

        public static System.Globalization.CultureInfo InvariantCultureInfo
        {
            get
            {
                return System.Globalization.CultureInfo.InvariantCulture;
            }
        }

        /// <summary>
        /// Full-match form: both anchors are on, so the pattern must cover the whole input.
        /// </summary>
        public static System.Text.RegularExpressions.Regex WildcardToRegex(string pattern, bool caseSensitive)
        {
            return CommonExtensions.WildcardToRegex(pattern, caseSensitive, true, true);
        }

        /// <summary>
        /// Converts a file-name wildcard into a regular expression in which only '*' and '?' are
        /// special.
        /// </summary>
        public static System.Text.RegularExpressions.Regex WildcardToRegex(string pattern, bool caseSensitive, bool anchorStart, bool anchorEnd)
        {
            System.Text.RegularExpressions.RegexOptions regexOptions;
            if (caseSensitive)
            {
                regexOptions = System.Text.RegularExpressions.RegexOptions.None;
            }
            else
            {
                regexOptions = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Escaping first makes every other character literal and turns '*' and '?' into \* and
            // \?, which the next line swaps for .* and a dot. For "*.txt" this gives \*\.txt, then
            // .*\.txt, and with both anchors ^.*\.txt$.
            pattern = System.Text.RegularExpressions.Regex.Escape(pattern);
            pattern = pattern.Replace("\\*", ".*").Replace("\\?", ".");
            if (anchorStart)
            {
                pattern = "^" + pattern;
            }
            if (anchorEnd)
            {
                pattern += "$";
            }
            return new System.Text.RegularExpressions.Regex(pattern, regexOptions);
        }

        /// <summary>
        /// Strips any run of trailing '\' or '/' characters, so dir\sub\\ becomes dir\sub. If
        /// nothing is left, as for \ or //, the single primary separator is returned instead of an
        /// empty string.
        /// </summary>
        public static string TrimTrailingSeparators(string path)
        {
            path = path.TrimEnd(CommonExtensions.TrailingSeparators);
            if (path.Length == 0)
            {
                path = CommonExtensions.PrimarySeparator.ToString();
            }
            return path;
        }

        /// <summary>
        /// Throws unless offset and count describe a range inside buffer. offset may equal
        /// buffer.Length, which allows an empty range at the end.
        /// </summary>
        public static void ValidateBufferRange(byte[] buffer, int offset, int count)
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
            // offset + count can overflow to a negative int for very large inputs, and the num < 0
            // test catches that. Otherwise, a buffer of length 10 with offset 8 and count 3 gives
            // 11 and fails.
            int num = offset + count;
            if (num < 0 || num > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("count", "Part of data is outside the buffer.");
            }
        }

        public static Version GetAssemblyVersion(System.Reflection.Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }
            return assembly.GetName().Version;
        }

        /// <summary>
        /// Reads the version from the type's assembly-qualified name rather than from an
        /// AssemblyName.
        /// </summary>
        public static Version GetTypeAssemblyVersion(Type type)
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
            string value = assemblyQualifiedName.Substring(num, num2 - num).Trim();
            return new Version(value);
        }

        /// <summary>
        /// Version of the assembly that holds this class.
        /// </summary>
        public static Version GetLibraryVersion()
        {
            return CommonExtensions.GetTypeAssemblyVersion(typeof(CommonExtensions));
        }

        public static void ReportPlatformMismatch()
        {
            string.Format(CommonExtensions.InvariantCultureInfo, "This component has been compiled for {0}. Please use assemblies compiled for your platform.", new object[]
            {
                CommonExtensions.PlatformName
            });
        }

        public static string PlatformName
        {
            get
            {
                return "Windows Store";
            }
        }

        public static string NewLine
        {
            get
            {
                return Environment.NewLine;
            }
        }

        /// <summary>
        /// Fixed to the backslash; the static constructor and TrimTrailingSeparators depend on it.
        /// </summary>
        public static char PrimarySeparator
        {
            get
            {
                return '\\';
            }
        }

        public static char AltSeparator
        {
            get
            {
                return '/';
            }
        }

        public static char VolumeSeparator
        {
            get
            {
                return ':';
            }
        }

        public static char[] GetInvalidFileNameChars()
        {
            return System.IO.Path.GetInvalidFileNameChars();
        }

        /// <summary>
        /// True when value contains none of the characters cached by the static constructor, so an
        /// empty string counts as valid.
        /// </summary>
        public static bool IsValidFileName(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            return value.IndexOfAny(CommonExtensions.invalidFileNameChars) < 0;
        }

        /// <summary>
        /// Joins without collapsing '.' or '..' segments and drops any trailing separator.
        /// </summary>
        public static string ResolvePath(string path, string currentPath, char[] separators)
        {
            return CommonExtensions.ResolvePathFrom(path, currentPath, separators, false, false);
        }

        /// <summary>
        /// Resolves path against currentPath. Only a leading character from separators marks path
        /// as rooted. Anything else, including a path that starts with a drive letter, is appended
        /// to currentPath with separators[0] between them before normalizing.
        /// </summary>
        public static string ResolvePathFrom(string path, string currentPath, char[] separators, bool resolveDots, bool keepTrailingSeparator)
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
            if (Array.IndexOf<char>(separators, path[0]) >= 0)
            {
                return CommonExtensions.NormalizePath(path, separators, resolveDots, keepTrailingSeparator);
            }
            return CommonExtensions.NormalizePath(currentPath + separators[0].ToString() + path, separators, resolveDots, keepTrailingSeparator);
        }

        /// <summary>
        /// Rebuilds path from its segments, joined by separators[0]. Empty segments from doubled
        /// separators are dropped, so a//b becomes a/b. With resolveDots, '.' is removed and '..'
        /// removes the previous segment.
        /// </summary>
        public static string NormalizePath(string path, char[] separators, bool resolveDots, bool keepTrailingSeparator)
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
            // flag records whether path is rooted and is checked before trimming. length is kept
            // so that flag2 can tell whether any trailing separator was removed.
            bool flag = Array.IndexOf<char>(separators, path[0]) >= 0;
            int length = path.Length;
            path = path.TrimEnd(separators);
            // A path made only of separators, such as ///, collapses to one separator.
            if (path.Length == 0)
            {
                return text;
            }
            bool flag2 = keepTrailingSeparator && path.Length < length;
            int num = 0;
            List<string> list = new List<string>();
            string[] array = path.Split(separators);
            for (int i = 0; i < array.Length; i++)
            {
                string segment = array[i];
                if (segment == "")
                {
                    continue;
                }
                if (segment == ".")
                {
                    if (!resolveDots)
                    {
                        list.Add(segment);
                    }
                    continue;
                }
                if (segment == "..")
                {
                    if (resolveDots)
                    {
                        if (list.Count > 0)
                        {
                            list.RemoveAt(list.Count - 1);
                        }
                        else
                        {
                            // num counts '..' segments that climb above the start, where there is
                            // no segment left to remove.
                            num++;
                        }
                    }
                    else
                    {
                        list.Add(segment);
                    }
                    continue;
                }
                list.Add(segment);
            }
            // A relative path keeps its surplus '..' segments in front, while a rooted path drops
            // them. With '/' as separator and resolveDots set, a/b/../../../c leaves [c] with num
            // 1 and becomes ../c, while /a/../.. becomes /.
            if (!flag)
            {
                for (int j = 0; j < num; j++)
                {
                    list.Insert(j, "..");
                }
            }
            // An empty list means the segments cancelled out. A rooted path returns the separator
            // alone, before the trailing check, and a relative one becomes ".".
            if (list.Count == 0)
            {
                if (flag)
                {
                    return text;
                }
                path = ".";
            }
            else
            {
                if (list.Count == 1)
                {
                    path = list[0];
                }
                else
                {
                    path = string.Join(text, list.ToArray());
                }
            }
            if (flag)
            {
                path = text + path;
            }
            // The trailing separator is restored only when keepTrailingSeparator is set and the
            // input had one, so a/b/ stays a/b/.
            if (flag2)
            {
                return path + text;
            }
            return path;
        }

        /// <summary>
        /// Returns null when either time is unknown. Otherwise it returns the CompareTo result of
        /// first against second after both are cut to the chosen granularity.
        /// </summary>
        public static int? CompareTimestamps(DateTime? first, DateTime? second, TimeComparisonType granularity)
        {
            if (first == null || second == null)
            {
                return null;
            }
            DateTime value = first.Value;
            DateTime value2 = second.Value;
            // Both times are moved to UTC only when each has a known Kind and the two Kinds
            // differ. If either is Unspecified, they are compared as they stand.
            if (value.Kind != DateTimeKind.Unspecified && value2.Kind != DateTimeKind.Unspecified && value.Kind != value2.Kind)
            {
                value = value.ToUniversalTime();
                value2 = value2.ToUniversalTime();
            }
            switch (granularity)
            {
                case TimeComparisonType.Exact:
                    break;
                case TimeComparisonType.Second:
                    // Second drops everything below whole seconds, so 10:00:05.900 equals
                    // 10:00:05.100.
                    value = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second);
                    value2 = new DateTime(value2.Year, value2.Month, value2.Day, value2.Hour, value2.Minute, value2.Second);
                    break;
                case TimeComparisonType.TwoSeconds:
                    // TwoSeconds clears the lowest bit of the seconds, which rounds down to an even
                    // second. 13 and 12 both become 12, so times within the same two-second step
                    // compare equal.
                    value = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second & -2);
                    value2 = new DateTime(value2.Year, value2.Month, value2.Day, value2.Hour, value2.Minute, value2.Second & -2);
                    break;
                case TimeComparisonType.Date:
                    // Date keeps only the calendar day, so any two times on the same day compare
                    // equal.
                    value = value.Date;
                    value2 = value2.Date;
                    break;
                default:
                    throw ValidationHelper.OutOfRange("granularity", granularity, "Invalid enum value.");
            }
            return new int?(value.CompareTo(value2));
        }

        public static bool IsDesktopRuntime
        {
            get
            {
                return false;
            }
        }

        public static bool TryParseInt(string value, out int result)
        {
            return int.TryParse(value, out result);
        }

        /// <summary>
        /// Returns the first of the smallest values, because a later element replaces t only when
        /// strictly smaller. values must hold at least one element, or values[0] throws.
        /// </summary>
        public static T Minimum<T>(params T[] values) where T : IComparable
        {
            T t = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (t.CompareTo(values[i]) > 0)
                {
                    t = values[i];
                }
            }
            return t;
        }

        /// <summary>
        /// The culture is compared by reference with InvariantCulture. Any other culture object
        /// leads to the current culture's ToUpper, not the culture passed in.
        /// </summary>
        public static string ToUpperCulture(this string value, System.Globalization.CultureInfo culture)
        {
            if (culture == System.Globalization.CultureInfo.InvariantCulture)
            {
                return value.ToUpperInvariant();
            }
            return value.ToUpper();
        }

        /// <summary>
        /// Follows the same rule as ToUpperCulture.
        /// </summary>
        public static string ToLowerCulture(this string value, System.Globalization.CultureInfo culture)
        {
            if (culture == System.Globalization.CultureInfo.InvariantCulture)
            {
                return value.ToLowerInvariant();
            }
            return value.ToLower();
        }

        public static System.Text.Encoding AsEncoding(this System.Text.Encoding encoding)
        {
            return encoding;
        }

        public static void DisposeStream(this System.IO.Stream stream)
        {
            stream.Dispose();
        }

        public static void DisposeTextWriter(this System.IO.TextWriter writer)
        {
            writer.Dispose();
        }

        public static void DisposeTextReader(this System.IO.TextReader reader)
        {
            reader.Dispose();
        }

        public static void DisposeBinaryWriter(this System.IO.BinaryWriter writer)
        {
            writer.Dispose();
        }

        public static void DisposeBinaryReader(this System.IO.BinaryReader reader)
        {
            reader.Dispose();
        }

        public static void DisposeWaitHandle(this System.Threading.WaitHandle waitHandle)
        {
            waitHandle.Dispose();
        }

        /// <summary>
        /// Waits up to millisecondsTimeout; exitContext is not passed on.
        /// </summary>
        public static bool WaitOneTimeout(this System.Threading.WaitHandle waitHandle, int millisecondsTimeout, bool exitContext)
        {
            return waitHandle.WaitOne(millisecondsTimeout);
        }

        /// <summary>
        /// Reads Result only after WaitForCompletion has checked the outcome, so a failure surfaces
        /// as its base exception rather than as an AggregateException.
        /// </summary>
        public static T GetResult<T>(this System.Threading.Tasks.Task<T> task)
        {
            task.WaitForCompletion();
            return task.Result;
        }

        /// <summary>
        /// The AggregateException from Wait is caught so that ValidateTaskOutcome can throw based
        /// on the final status instead.
        /// </summary>
        public static void WaitForCompletion(this System.Threading.Tasks.Task task)
        {
            try
            {
                task.Wait();
            }
            catch (AggregateException)
            {
            }
            task.ValidateTaskOutcome();
        }

        /// <summary>
        /// A completed task passes and a faulted one throws its innermost exception. Any other
        /// status, such as Canceled, throws InvalidOperationException.
        /// </summary>
        public static void ValidateTaskOutcome(this System.Threading.Tasks.Task task)
        {
            if (task.Status != System.Threading.Tasks.TaskStatus.RanToCompletion)
            {
                if (task.Status != System.Threading.Tasks.TaskStatus.Faulted)
                {
                    throw new InvalidOperationException("Unexpected task state.");
                }
                throw task.Exception.GetBaseException();
            }
        }
    }
}
namespace AlsaVia
{
    /// <summary>
    /// Takes a flag but stores nothing, so only the attribute's presence can be observed.
    /// </summary>
    internal class ToggleAttribute : Attribute
    {
        public ToggleAttribute(bool value)
        {
        }
    }
}
namespace AlsaVia
{
    /// <summary>
    /// Like ToggleAttribute, the text is not kept.
    /// </summary>
    internal class LabelAttribute : Attribute
    {
        public LabelAttribute(string text)
        {
        }
    }
}
namespace AlsaVia
{
    /// <summary>
    /// Stream base class that lets subclasses run cleanup through OnDisposing.
    /// </summary>
    internal abstract class DisposingStream : Stream, IDisposable
    {
        protected DisposingStream()
        {
        }

        protected virtual void OnDisposing()
        {
        }

        /// <summary>
        /// OnDisposing runs only on explicit disposal, and before base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.OnDisposing();
            }
            base.Dispose(disposing);
        }
    }
}
namespace AlsaVia
{
    /// <summary>
    /// String constants for category names. Being const, their values are copied into calling code
    /// at compile time.
    /// </summary>
    internal class CategoryNames
    {
        public const string InfoCategory = "Info";

        public const string CommandCategory = "Command";

        public const string ResponseCategory = "Response";

        public const string BatchCategory = "Batch";

        public const string ProxyCategory = "Proxy";

        public const string TlsCategory = "TLS";

        public const string SshCategory = "SSH";
    }
}
namespace AlsaVia
{
    /// <summary>
    /// Limited to methods by AttributeUsage. All four flags start false and can be set through
    /// named arguments where the attribute is applied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal class AsyncPatternAttribute : Attribute
    {
        public bool IgnoreReturnType;

        public bool EventBasedStyle;

        public bool OldStyleOnly;

        public bool BothStyles;

        public AsyncPatternAttribute()
        {
            this.IgnoreReturnType = false;
            this.EventBasedStyle = false;
            this.OldStyleOnly = false;
            this.BothStyles = false;
        }
    }
}
namespace AlsaVia
{
    internal class LicensingException : Exception
    {
        public LicensingException(string message) : base(message)
        {
        }
    }
}
namespace AlsaVia
{
    internal static class LicenseChecker
    {
        /// <summary>
        /// Returns true when the assignment succeeds. An InvalidOperationException with a non-empty
        /// message becomes a LicensingException carrying that message, and one with an empty
        /// message yields false. Other exception types pass through.
        /// </summary>
        public static bool ActivateLicense()
        {
            string keyPath = "";
            bool result;
            try
            {
                Licensing.Key = "file://" + keyPath;
                result = true;
            }
            catch (InvalidOperationException exception)
            {
                string message;
                if ((message = exception.Message).Length != 0)
                {
                    throw new LicensingException(message);
                }
                result = false;
            }
            return result;
        }
    }
}
namespace AlsaVia
{
    /// <summary>
    /// Runs one operation on the thread pool for Begin/End style methods. Start queues Run, and Run
    /// stores the result or exception and signals completedEvent. Finish waits on that event after
    /// checking that the result belongs to the caller.
    /// </summary>
    internal class AsyncOperationResult : IAsyncResult
    {
        /// <summary>
        /// Receives the owner, operation id and argument array stored by the constructor; its
        /// return value becomes Result.
        /// </summary>
        public delegate object OperationCallback(object obj, Enum id, object[] args);

        private bool isSynchronous;

        private AsyncOperationResult.OperationCallback operation;

        private object owner;

        private Enum operationId;

        private object[] arguments;

        private object userData;

        private AsyncCallback asyncCallback;

        private object asyncState;

        private object result;

        private Exception error;

        private System.Threading.ManualResetEvent completedEvent;

        /// <summary>
        /// Zero until Run starts, then the managed id of the pool thread that ran the operation.
        /// </summary>
        private int threadId;

        private bool isCompleted;

        /// <summary>
        /// The event is created unsignalled here, so Finish can wait on it even if it is called
        /// before Run starts.
        /// </summary>
        public AsyncOperationResult(bool isSynchronous, AsyncOperationResult.OperationCallback operation, object owner, Enum operationId, object userData, AsyncCallback asyncCallback, object asyncState, object[] arguments)
        {
            this.isSynchronous = isSynchronous;
            this.operation = operation;
            this.owner = owner;
            this.userData = userData;
            this.operationId = operationId;
            this.arguments = arguments;
            this.asyncCallback = asyncCallback;
            this.asyncState = asyncState;
            this.completedEvent = new System.Threading.ManualResetEvent(false);
        }

        /// <summary>
        /// Nothing runs until Start queues Run. A false return from QueueUserWorkItem becomes
        /// NotSupportedException.
        /// </summary>
        public void Start()
        {
            if (!System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.Run)))
            {
                throw new NotSupportedException("Unable to start asynchronous operation.");
            }
        }

        /// <summary>
        /// Exceptions from the operation are stored in error instead of escaping onto the pool
        /// thread, so the End caller can read them through Error.
        /// </summary>
        private void Run(object state)
        {
            this.threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            try
            {
                this.result = this.operation(this.owner, this.operationId, this.arguments);
            }
            catch (Exception exception)
            {
                this.error = exception;
            }
            // isCompleted and the event are set before asyncCallback runs, so a callback that
            // calls the matching End method does not block.
            this.isCompleted = true;
            this.completedEvent.Set();
            if (this.asyncCallback != null)
            {
                this.asyncCallback(this);
            }
        }

        /// <summary>
        /// Accepts asyncResult only if it is an AsyncOperationResult created with this owner and
        /// one of operationIds. A null or foreign object throws ArgumentException naming End and
        /// Begin with methodName, or "Async" when methodName is null. It waits with no timeout and
        /// does not rethrow Error, so callers inspect Result and Error themselves.
        /// </summary>
        public static AsyncOperationResult Finish(IAsyncResult asyncResult, object owner, string methodName, Enum[] operationIds)
        {
            AsyncOperationResult operationResult = asyncResult as AsyncOperationResult;
            if (operationResult != null && operationResult.owner == owner && Array.IndexOf<Enum>(operationIds, operationResult.operationId) >= 0)
            {
                if (!operationResult.completedEvent.WaitOne())
                {
                    throw new NotSupportedException("Unable to finish asynchronous operation.");
                }
            }
            else
            {
                if (methodName == null)
                {
                    methodName = "Async";
                }
                throw new ArgumentException(string.Format(CommonExtensions.InvariantCultureInfo, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", new object[]
                {
                    methodName
                }), "asyncResult");
            }
            return operationResult;
        }

        public int ThreadId
        {
            get
            {
                return this.threadId;
            }
        }

        public bool IsSynchronous
        {
            get
            {
                return this.isSynchronous;
            }
        }

        public Enum OperationId
        {
            get
            {
                return this.operationId;
            }
        }

        public object UserData
        {
            get
            {
                return this.userData;
            }
        }

        public object Result
        {
            get
            {
                return this.result;
            }
        }

        public Exception Error
        {
            get
            {
                return this.error;
            }
        }

        object IAsyncResult.AsyncState
        {
            get
            {
                return this.asyncState;
            }
        }

        System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle
        {
            get
            {
                return this.completedEvent;
            }
        }

        /// <summary>
        /// Always false, even when isSynchronous was set, because the work runs through Start on a
        /// pool thread.
        /// </summary>
        bool IAsyncResult.CompletedSynchronously
        {
            get
            {
                return false;
            }
        }

        bool IAsyncResult.IsCompleted
        {
            get
            {
                return this.isCompleted;
            }
        }
    }
}
