/*
 * Base for named server modules. The name is required and cannot change after construction. The
 * default port and host creation throw unless a subclass overrides them.
 */
using System;

namespace AlsaVia.Net.Servers.Core {
	public abstract class ServerModule {
		#region Private Fields
		private String name;
		#endregion

		#region Protected Constructor
		protected ServerModule(String name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}

			this.Name = name;
		}
		#endregion

		#region Public Properties
		public String Name {
			get { return this.name; }
			private set { this.name = value; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Throws unless overridden, so asking a module that has no port raises
		/// InvalidOperationException.
		/// </summary>
		public virtual Int32 GetDefaultPort() {
			throw new InvalidOperationException("This module does not have a default port.");
		}
		#endregion

		#region Protected Internal Methods
		/// <summary>
		/// The base version throws NotSupportedException, so a module that a server hosts must
		/// override this to return its host.
		/// </summary>
		protected internal virtual ServerModuleHost CreateHost(Server server) {
			throw new NotSupportedException("Host-less modules are not supported yet.");
		}
		#endregion
	}
}
