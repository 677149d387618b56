/*
 * Delegate for handlers that receive only the AsyncCompletedEventArgs-derived argument.
 */
using System.ComponentModel;

internal delegate void AsyncCompletedHandler<T>(T e) where T : AsyncCompletedEventArgs;
