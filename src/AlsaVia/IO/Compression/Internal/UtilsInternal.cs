/*
 * Delegate and interface shapes for reporting completion and progress: handlers take a single
 * event-args value, and a progress raiser also receives the current value as a long.
 */
namespace AlsaVia.IO.Compression.Internal
{
    using System;
    using System.ComponentModel;

    internal delegate void NotifyCompleteEventHandler<T>(T e) where T : System.ComponentModel.AsyncCompletedEventArgs;

    internal delegate void NotifyEventHandler<T>(T e) where T : System.EventArgs;

    internal interface IRaiseProgressEvent<T> where T : System.EventArgs
    {
        void RaiseProgressChanged(T e, long currentValue);
    }
}
