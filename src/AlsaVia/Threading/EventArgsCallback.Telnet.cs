using System;

namespace AlsaVia.Threading
{
	/// <summary>
	/// Encapsulates a method that handles events that use a generic form of System.EventArgs as a parameter for passing data.
	/// </summary>
	/// <param name="arg">Event data.</param>
	internal delegate void EventArgsCallback<T>(T arg) where T: EventArgs;
}
