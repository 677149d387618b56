/*
 * Pairs an endpoint with the server module that serves it, both fixed at construction. Address and
 * Port expose the IP parts used for filtering and report null and 0 when the endpoint is not an
 * IPEndPoint.
 */
using System.Net;

namespace AlsaVia.Net.Servers {
	public class Binding {
		private EndPoint endPoint;
		private Core.ServerModule module;

		internal Binding(EndPoint endPoint, Core.ServerModule module) {
			EndPoint = endPoint;
			Module = module;
		}

		public EndPoint EndPoint {
			get {
				return endPoint;
			}
			private set {
				endPoint = value;
			}
		}

		public Core.ServerModule Module {
			get {
				return module;
			}
			private set {
				module = value;
			}
		}

		internal IPAddress Address {
			get {
				IPEndPoint ipEndPoint = EndPoint as IPEndPoint;
				if (ipEndPoint == null) {
					return null;
				}
				return ipEndPoint.Address;
			}
		}

		internal int Port {
			get {
				IPEndPoint ipEndPoint = EndPoint as IPEndPoint;
				if (ipEndPoint == null) {
					return 0;
				}
				return ipEndPoint.Port;
			}
		}
	}
}
