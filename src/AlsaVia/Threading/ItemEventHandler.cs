/*
 * A generic callback with a single EventArgs-derived argument and no sender.
 */
using System;
using System.Security;

namespace AlsaVia.Threading
{
	internal delegate void ItemEventHandler<T>(T arg) where T : EventArgs;
}
