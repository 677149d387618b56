/*
 * Exception type that only passes a message to System.Exception.
 */
namespace AlsaVia
{
	internal class ElteTorException : System.Exception
	{
		public ElteTorException(string message) : base(message)
		{
		}
	}
}
