/*
 * Sets the system clock from a DateTime or from an NTP offset. Public methods build an
 * NtpTimestamp and hand it to SetSystemClock, which uses libc settimeofday on Unix and kernel32
 * SetSystemTime elsewhere. A failure from either native call becomes an NtpException, and the
 * private constructor prevents instances.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

using AlsaVia;
using AlsaVia.Net;

namespace AlsaVia
{
    public sealed class SystemClock
    {
        /// <summary>
        /// Sequential layout keeps these eight 16-bit fields in Win32 SYSTEMTIME order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SystemTime
        {
            public ushort Year;
            public ushort Month;
            public ushort DayOfWeek;
            public ushort Day;
            public ushort Hour;
            public ushort Minute;
            public ushort Second;
            public ushort Millisecond;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct TimeVal
        {
            public long Seconds;
            public long Microseconds;
        }

        [DllImport("kernel32.dll", EntryPoint = "SetSystemTime", SetLastError = true)]
        private static extern int SetSystemTime(ref SystemClock.SystemTime time);

        [DllImport("libc", EntryPoint = "settimeofday")]
        private static extern int settimeofday(ref SystemClock.TimeVal timeValue, IntPtr timeZone);

        private SystemClock()
        { return; }
        
        [SecuritySafeCritical]
        private static void SetUnixTime(NtpTimestamp timestamp)
        {
            SystemClock.TimeVal timeValue = new SystemClock.TimeVal();
            // Whole seconds come from ToUnixTime and the sub-second part from Microsecond.
            timeValue.Seconds = timestamp.ToUnixTime();
            timeValue.Microseconds = timestamp.Microsecond;

            // A null timezone argument sets only the time, and any nonzero return raises
            // NtpException.
            int num = settimeofday(ref timeValue, IntPtr.Zero);
            if (num != 0)
            { throw new NtpException(string.Format("Cannot set system time.", new object[0])); }

            return;
        }

        [SecuritySafeCritical]
        private static void SetWindowsTime(NtpTimestamp timestamp)
        {
            // SetSystemTime expects UTC, so the timestamp is converted before it is split into
            // fields.
            DateTime time = timestamp.ToUniversalTime();
            SystemClock.SystemTime systemTime = new SystemClock.SystemTime();
            systemTime.Year = (ushort) time.Year;
            systemTime.Month = (ushort) time.Month;
            // DayOfWeek numbers Sunday as 0, the same numbering SYSTEMTIME uses.
            systemTime.DayOfWeek = (ushort) time.DayOfWeek;
            systemTime.Day = (ushort) time.Day;
            systemTime.Hour = (ushort) time.Hour;
            systemTime.Minute = (ushort) time.Minute;
            systemTime.Second = (ushort) time.Second;
            systemTime.Millisecond = (ushort) time.Millisecond;

            // A zero return means failure, and SetLastError on the import makes GetLastWin32Error
            // meaningful here.
            if (SystemClock.SetSystemTime(ref systemTime) == 0)
            {
                string text;
                int hrForLastWin32Error = Marshal.GetLastWin32Error();
                // Code 1314 gets a privilege message, and any other code is reported by its
                // number.
                if (hrForLastWin32Error == 1314)
                { text = "The required privilege to set system time is not held by the process. Try running as administrator."; }
                else
                { text = string.Format("Cannot set system time (error code: {0}).", hrForLastWin32Error); }

                throw new NtpException(text);
            }

            return;
        }

        private static void SetSystemClock(NtpTimestamp timestamp)
        {
            // Only PlatformID.Unix takes the libc path, and every other value uses the Windows
            // call.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            { SystemClock.SetUnixTime(timestamp); }
            else
            { SystemClock.SetWindowsTime(timestamp); }

            return;
        }

        /// <summary>
        /// The DateTime goes into NtpTimestamp as given, and SetSystemClock then applies it on the
        /// detected platform.
        /// </summary>
        public static void SetClock(DateTime newTime)
        {
            NtpTimestamp ntpTimestamp = new NtpTimestamp(newTime);
            SystemClock.SetSystemClock(ntpTimestamp);
            return;
        }

        public static void AdjustClock(NtpTimestampDifference offset)
        {
            // The new time is the current local time plus the offset, so 12:00:00 with a +2.5 s
            // offset gives 12:00:02.5.
            NtpTimestamp ntpTimestamp = new NtpTimestamp(DateTime.Now) + offset;
            SystemClock.SetSystemClock(ntpTimestamp);
            return;
        }

        public static void AdjustClock(NtpResponse response)
        {
            // Null is rejected before TimeOffset is read, so the clock is left untouched.
            if (response == null)
            { throw new ArgumentNullException("response"); }

            AdjustClock(response.TimeOffset);
            return;
        }
    }
}
