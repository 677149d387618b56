using System;
using System.ComponentModel;

namespace AlsaVia.Threading
{
    /// <summary>
    /// Represents a method that handles the <see cref="EventArgs"/> which contain the needed arguments.
    /// </summary>
    internal delegate void EventCallback<T>(T arg) where T : EventArgs;

    /// <summary>
    /// Represents a method that handles the <see cref="AsyncCompletedEventArgs"/> which contain the needed arguments.
    /// </summary>
    internal delegate void AsyncCompletedCallback<T>(T arg) where T : AsyncCompletedEventArgs;
}
