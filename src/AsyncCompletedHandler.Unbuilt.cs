/*
 * Declares a generic callback that takes only async completion event arguments.
 */
using System.ComponentModel;
internal delegate void AsyncCompletedHandler<T>(T e) where T : AsyncCompletedEventArgs;
