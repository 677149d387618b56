/*
 * Holds server bindings as a list that outside code can read, enumerate and query but not change.
 * The ICollection mutators throw, and only the internal AddBinding and RemoveBinding alter the
 * list. Each GetBindings overload checks its argument and passes Filter just the criterion it
 * sets, getting back a new collection that shares the same Binding objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace AlsaVia.Net.Servers {
	public class BindingCollection : ICollection<Binding>, IEnumerable<Binding>, IEnumerable {
		private readonly List<Binding> items;

		internal BindingCollection() {
			items = new List<Binding>();
		}

		internal void AddBinding(EndPoint endPoint, Core.ServerModule module) {
			items.Add(new Binding(endPoint, module));
		}

		/// <summary>
		/// Binding does not override Equals, so this removes only that same instance, not another
		/// binding with an equal endpoint and module.
		/// </summary>
		internal bool RemoveBinding(Binding binding) {
			return items.Remove(binding);
		}

		public int Count {
			get {
				return items.Count;
			}
		}

		public IEnumerator<Binding> GetEnumerator() {
			return items.GetEnumerator();
		}

		/// <summary>
		/// A non-IP endpoint gives an empty collection without a scan; an IP endpoint must match on
		/// address and port together.
		/// </summary>
		public BindingCollection GetBindings(EndPoint endPoint) {
			if (endPoint == null) {
				throw new ArgumentNullException("endPoint");
			}
			IPEndPoint ipEndPoint = endPoint as IPEndPoint;
			if (ipEndPoint == null) {
				return new BindingCollection();
			}
			return Filter(ipEndPoint.Address, ipEndPoint.Port, null);
		}

		public BindingCollection GetBindings(int port) {
			// Zero is rejected here because Filter treats any port of 0 or less as "no port test".
			if (port <= 0 || port > 65535) {
				throw ArgumentErrors.ArgumentOutOfRange("port", port, "Invalid port.");
			}
			return Filter(null, port, null);
		}

		public BindingCollection GetBindings(IPAddress address) {
			if (address == null) {
				throw new ArgumentNullException("address");
			}
			return Filter(address, -1, null);
		}

		public BindingCollection GetBindings(Core.ServerModule module) {
			if (module == null) {
				throw new ArgumentNullException("module");
			}
			return Filter(null, -1, module);
		}

		/// <summary>
		/// The copy has its own list but holds the same Binding instances, so later additions or
		/// removals on either collection do not show in the other.
		/// </summary>
		internal BindingCollection Clone() {
			BindingCollection copy = new BindingCollection();
			foreach (Binding binding in items) {
				copy.items.Add(binding);
			}
			return copy;
		}

		/// <summary>
		/// A binding is included only if every criterion matches. A port of -1, a null address or a
		/// null module disables that test.
		/// </summary>
		private BindingCollection Filter(IPAddress address, int port, Core.ServerModule module) {
			BindingCollection result = new BindingCollection();
			foreach (Binding binding in items) {
				// Bindings on non-IP endpoints have a null Address, so they never match when an
				// address filter is given.
				bool addressMatches = address == null || address.Equals(binding.Address);
				if ((module == null || binding.Module == module) && addressMatches && (port <= 0 || binding.Port == port)) {
					result.items.Add(binding);
				}
			}
			return result;
		}

		private void ThrowReadOnly() {
			throw new NotSupportedException("The Bindings collection is read-only. Use Server object's Bind and Unbind methods to modify server bindings.");
		}

		/// <summary>
		/// Explicit implementations keep the mutators off the public surface; calling them through
		/// ICollection throws NotSupportedException.
		/// </summary>
		void ICollection<Binding>.Add(Binding item) {
			ThrowReadOnly();
		}

		void ICollection<Binding>.Clear() {
			ThrowReadOnly();
		}

		bool ICollection<Binding>.Contains(Binding item) {
			return items.Contains(item);
		}

		void ICollection<Binding>.CopyTo(Binding[] array, int arrayIndex) {
			items.CopyTo(array, arrayIndex);
		}

		bool ICollection<Binding>.IsReadOnly {
			get {
				return true;
			}
		}

		bool ICollection<Binding>.Remove(Binding item) {
			ThrowReadOnly();
			// ThrowReadOnly always throws, so this return is never reached and only gives the
			// method its required value.
			return false;
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
