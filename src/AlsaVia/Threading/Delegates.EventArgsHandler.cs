/*
 * Declares a generic single-argument handler delegate restricted to EventArgs-derived types.
 */
namespace AlsaVia.Threading
{
    using System;

    delegate void EventArgsHandler<TEventArgs>(TEventArgs arg) where TEventArgs : EventArgs;
}
