/*
 * Generic one-argument callback delegates, constrained to AsyncCompletedEventArgs or EventArgs
 * types.
 */
namespace AlsaVia {
    using System;

    internal delegate void AsyncCompletedCallback<T>(T e) where T : System.ComponentModel.AsyncCompletedEventArgs;
    internal delegate void EventCallback<T>(T e) where T : EventArgs;
}
