/*
 * Declares generic single-argument callback delegates, constrained to EventArgs and to
 * AsyncCompletedEventArgs.
 */
using System;
using System.ComponentModel;

namespace AlsaVia.Threading
{
	internal delegate void EventArgsHandler<T>(T arg) where T : EventArgs;
	internal delegate void CompletedHandler<T>(T arg) where T : AsyncCompletedEventArgs;
}
