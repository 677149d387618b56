using System.ComponentModel;

namespace AlsaVia.Threading
{
	/// <summary>
	/// Generic delegate that holds a single argument of type T.
	/// </summary>
	/// <typeparam name="T">The type of the argument passed in.</typeparam>
	/// <param name="arg">A reference to the argument of type T that will be passed to the
	/// delegate.</param>
	internal delegate void EventCallback<T>(T arg) where T : System.EventArgs;

	/// <summary>
	/// Generic delegate that holds a single argument of type T.
	/// </summary>
	/// <typeparam name="T">The type of the argument passed in.</typeparam>
	/// <param name="arg">A reference to the argument of type T that will be passed to the
	/// delegate.</param>
	internal delegate void AsyncCompletedCallback<T>(T arg) where T : AsyncCompletedEventArgs;
}
