using System.ComponentModel;

namespace AlsaVia.Threading
{
	/// <summary>
	/// Encapsulates a method that handles events that use a generic form of System.ComponentModel.AsyncCompletedEventArgs as a parameter for passing data.
	/// </summary>
	/// <param name="arg">Event data.</param>
	internal delegate void CompletedEventArgsCallback<T>(T arg) where T: AsyncCompletedEventArgs;
}
