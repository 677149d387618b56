/*
 * Extension methods that expose an Ntp instance's BeginGetNtpTime and EndGetNtpTime under the
 * names BeginGetTime and EndGetTime. Arguments and results pass through unchanged.
 */
using System;

namespace AlsaVia.Legacy
{
    public static class NtpExtensions
    {
        public static IAsyncResult BeginGetTime(this AlsaVia.Net.Ntp instance, AsyncCallback callback, object state)
        {
            return instance.BeginGetNtpTime(callback, state);
        }

        public static AlsaVia.Net.NtpResponse EndGetTime(this AlsaVia.Net.Ntp instance, IAsyncResult asyncResult)
        {
            return instance.EndGetNtpTime(asyncResult);
        }
    }
}
