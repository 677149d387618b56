/*
 * A generic callback whose single argument must derive from EventArgs.
 */
namespace AlsaVia.Threading;

using System;

internal delegate void EventArgsHandler<T>(T arg) where T : EventArgs;
