/*
 * Declares a generic single-argument callback whose argument type must derive from
 * AsyncCompletedEventArgs.
 */
using System.ComponentModel;

namespace AlsaVia.Threading
{
    internal delegate void AsyncCompletedCallback<T>(T arg) where T : AsyncCompletedEventArgs;
}
