/*
 * Extension methods for TimeBase that forward each Begin/End call unchanged to the same-named
 * TimeBase member. They cover getting the time and synchronizing the system clock.
 */
using System;

namespace AlsaVia.Legacy
{
    public static class TimeBaseExtensions
    {
        public static IAsyncResult BeginGetTime(this AlsaVia.Net.TimeBase instance, AsyncCallback callback, object state)
        {
            return instance.BeginGetTime(callback, state);
        }

        public static DateTime EndGetTime(this AlsaVia.Net.TimeBase instance, IAsyncResult asyncResult)
        {
            return instance.EndGetTime(asyncResult);
        }

        public static IAsyncResult BeginSynchronizeSystemClock(this AlsaVia.Net.TimeBase instance, AsyncCallback callback, object state)
        {
            return instance.BeginSynchronizeSystemClock(callback, state);
        }

        /// <summary>
        /// This End call returns nothing, and any exception it raises reaches the caller unchanged
        /// because nothing here catches it.
        /// </summary>
        public static void EndSynchronizeSystemClock(this AlsaVia.Net.TimeBase instance, IAsyncResult asyncResult)
        {
            instance.EndSynchronizeSystemClock(asyncResult);
            return;
        }
    }
}
