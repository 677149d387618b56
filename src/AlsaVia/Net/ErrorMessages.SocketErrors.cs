using System;
using System.Net.Sockets;

namespace AlsaVia.Net
{
	/// <summary>
	/// Texts for the Winsock error codes that ErrorCodeException carries.
	/// </summary>
	internal sealed partial class ErrorMessages
	{
		/// <summary>
		/// The code's name in .NET's Winsock table, e.g. 10060 gives "TimedOut".
		/// </summary>
		internal static string GetMessage(int code)
		{
			if (Enum.IsDefined(typeof(SocketError), code))
			{
				return ((SocketError)code).ToString();
			}
			return "Unknown error";
		}

		internal static string FormatSocketError(int code, string message)
		{
			return string.Format("Socket error {0} ({1}).", code, message);
		}
	}
}
