using System.Net;
using System.Net.Sockets;

namespace AlsaVia.Net
{
	/// <summary>Host name and end point helpers the Ssh client and its tunnels call.</summary>
	internal static class HostAddressResolver
	{
		/// <summary>The end point for an address literal, or null when hostName is a name.</summary>
		public static IPEndPoint TryParseEndPoint(string hostName, int port)
		{
			IPAddress address;
			return IPAddress.TryParse(hostName, out address) ? new IPEndPoint(address, port) : null;
		}

		public static IPHostEntry GetHostEntry(string hostName)
		{
			return Dns.GetHostEntry(hostName);
		}

		public static string GetSocketErrorMessage(SocketException e)
		{
			return NetErrors.GetErrorMessage(e.ErrorCode) ?? e.Message;
		}
	}
}
