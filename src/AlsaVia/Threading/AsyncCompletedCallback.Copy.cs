/*
 * Generic callback taking one AsyncCompletedEventArgs-derived argument and returning nothing.
 */
using System.ComponentModel;

namespace AlsaVia.Threading
{
    internal delegate void AsyncCompletedCallback<T>(T arg)
    where T : System.ComponentModel.AsyncCompletedEventArgs;
}
