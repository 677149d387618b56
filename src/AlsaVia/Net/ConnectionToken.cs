/*
 * Pairs a data object with a numeric id and a settable worker; ids come from a shared counter,
 * though the Id setter can overwrite them.
 */
using System.Threading;
using AlsaVia.Threading;

namespace AlsaVia.Net {
	class ConnectionToken {
		AsyncInvoker worker;
		readonly object data;
		int id;

		static int lastId;

		public ConnectionToken(object data) {
			// Interlocked.Increment keeps ids distinct across threads; the first token gets 1.
			id = Interlocked.Increment(ref lastId);
			this.data = data;
		}

		public int Id {
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		public object Data {
			get {
				return data;
			}
		}
		
		public AsyncInvoker Worker {
			get {
				return worker;
			}
			set {
				worker = value;
			}
		}
	}
}
