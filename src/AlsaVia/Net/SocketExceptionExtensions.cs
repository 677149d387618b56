using System.Globalization;
using System.Net.Sockets;

namespace AlsaVia.Net
{
	internal static class SocketExceptionExtensions
	{
		/// <summary>
		/// The socket error's text with its error name, e.g. "Connection refused (ConnectionRefused).".
		/// </summary>
		public static string GetParsedMessage(this SocketException exception)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} ({1}).", exception.Message.TrimEnd('.'), exception.SocketErrorCode);
		}
	}
}
