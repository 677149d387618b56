/*
 * Generic callback taking one EventArgs-derived argument and returning nothing.
 */
using System;

namespace AlsaVia.Threading
{
    internal delegate void EventCallback<T>(T arg)
    where T : System.EventArgs;
}
