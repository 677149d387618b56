using System;

namespace AlsaVia.Net.Servers
{
	/// <summary>
	/// Event arguments for <see cref="FileServer.PathAccessAuthorization"/> event.
	/// </summary>
	public class PathAccessAuthorizationEventArgs : EventArgs
	{
		internal PathAccessAuthorizationEventArgs(FileServerUser user, string path, FileSystemOperation requestedOperations)
		{
			this.user = user;
			this.path = path;
			// Access is allowed by default, so a handler that does nothing grants access.
			this.isAllowed = true;
			this.requestedOperations = requestedOperations;
		}

		/// <summary>
		/// Full path to object on virtual file system. Paths are case-sensitive.
		/// </summary>
		public string Path
		{
			get
			{
				return this.path;
			}
		}

		/// <summary>
		/// User to whom request applies.
		/// </summary>
		public FileServerUser User
		{
			get
			{
				return this.user;
			}
		}

		internal bool IsAllowed
		{
			get
			{
				return this.isAllowed;
			}
		}

		public FileSystemOperation RequestedOperations
		{
			get
			{
				return this.requestedOperations;
			}
		}

		/// <summary>
		/// Allow to access object on virtual file system.
		/// </summary>
		public void Allow()
		{
			this.isAllowed = true;
		}

		/// <param name="operation">
		/// <see cref="FileSystemOperation"/> flags.
		/// </param>
		public void Allow(FileSystemOperation operation)
		{
            // This allows only when the given flags cover every requested flag. For example,
            // requested Read|Write with Allow(Read) leaves the access denied.
            this.isAllowed = ((~(long)operation & (long)requestedOperations) == 0L);
		}

		/// <summary>
		/// Deny access to object on virtual file system.
		/// </summary>
		public void Deny()
		{
			this.isAllowed = false;
		}

		/// <param name="operation">
		/// <see cref="FileSystemOperation"/> flags.
		/// </param>
		public void Deny(FileSystemOperation operation)
		{
			// This denies when any given flag overlaps the request. Otherwise it leaves the decision
			// as it stands.
			if ((operation & this.requestedOperations) != (FileSystemOperation)0)
			{
				this.isAllowed = false;
			}
		}

		private readonly FileServerUser user;
		private readonly string path;
		private readonly FileSystemOperation requestedOperations;
		private bool isAllowed;
	}
}
