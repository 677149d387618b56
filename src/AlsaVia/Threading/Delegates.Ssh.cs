/*
 * Declares a completion handler delegate taking AsyncCompletedEventArgs-derived arguments.
 */
namespace AlsaVia.Threading
{
    using System.ComponentModel;

    delegate void CompletedHandler<TAsyncCompletedEventArgs>(TAsyncCompletedEventArgs arg) where TAsyncCompletedEventArgs : AsyncCompletedEventArgs;
}
