using System.Net.Sockets;

namespace AlsaVia.Net
{
	/// <summary>
	/// Texts of socket error codes.
	/// </summary>
	internal static class NetErrors
	{
		public static string GetErrorMessage(int errorCode)
		{
			return new SocketException(errorCode).Message;
		}
	}
}
