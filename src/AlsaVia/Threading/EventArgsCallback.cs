/*
 * Declares a generic single-argument callback whose argument type must derive from
 * System.EventArgs.
 */
using System;

namespace AlsaVia.Threading
{
    internal delegate void EventArgsCallback<T>(T arg) where T : System.EventArgs;
}
