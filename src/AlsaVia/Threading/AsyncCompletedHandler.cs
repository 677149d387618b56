/*
 * A generic callback that accepts only AsyncCompletedEventArgs or a subclass of it.
 */
namespace AlsaVia.Threading;

using System.ComponentModel;

internal delegate void AsyncCompletedHandler<T>(T arg) where T : AsyncCompletedEventArgs;
