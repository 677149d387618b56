/*
 * A read-only view over a System.Net.Sockets.Socket; both endpoint properties query the wrapped
 * socket on every access, not stored copies. Only code in this assembly can construct one, because
 * the constructor is internal.
 */
using System.Net;
using System.Net.Sockets;
namespace AlsaVia.Net
{
	public class NetSocketInfo
	{
		private readonly Socket socket;
		internal NetSocketInfo(Socket socket)
		{
			this.socket = socket;
		}
		public EndPoint LocalEndPoint
		{
			get
			{
				return this.socket.LocalEndPoint;
			}
		}
		public EndPoint RemoteEndPoint
		{
			get
			{
				return this.socket.RemoteEndPoint;
			}
		}
	}
}
