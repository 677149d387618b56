/*
 * A generic callback taking one argument derived from AsyncCompletedEventArgs.
 */
using System.ComponentModel;
using System.Security;

namespace AlsaVia.Threading
{
	internal delegate void AsyncItemEventHandler<T>(T arg) where T : AsyncCompletedEventArgs;
}
