using System;
using System.ComponentModel;

namespace AlsaVia.Threading
{
    /// <summary>
    /// Represents the method that will handle the ProgressChanged event raised when an asynchronous 
    /// background operation reports a progress update.
    /// </summary>
    internal delegate void EventArgsHandler<T>(T arg) where T : EventArgs;
    /// <summary>
    /// Represents the method that will handle the BackgroundJobCompleted event raised when an asynchronous 
    /// operation completes, fails or is aborted.
    /// </summary>
    internal delegate void AsyncCompletedHandler<T>(T arg) where T : AsyncCompletedEventArgs;
}
