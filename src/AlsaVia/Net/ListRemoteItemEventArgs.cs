/*
 * Carries one raw listing line and its parsed FileItem to event handlers. Handlers can call Ignore
 * or Abort to set flags that only derived classes can read, through the protected Ignored and
 * Aborted properties.
 */
using System;
using AlsaVia.FileSystem;

namespace AlsaVia.Net
{
	[Serializable]
	public class ListRemoteItemEventArgs : EventArgs
	{
		public ListRemoteItemEventArgs(string rawLine, FileItem item)
		{
			this._rawLine = rawLine;
			this._item = item;
		}

		public string RawLine
		{
			get
			{
				return this._rawLine;
			}
		}

		public FileItem Item
		{
			get
			{
				return this._item;
			}
		}

		public void Ignore()
		{            
			this._ignored = true;
		}

		public void Abort()
		{            
			this._aborted = true;
		}

		protected bool Ignored
		{
			get
			{
				return this._ignored;
			}
		}

		protected bool Aborted
		{
			get
			{
				return this._aborted;
			}
		}

		private readonly string _rawLine;

		private readonly FileItem _item;

		private bool _aborted;

		private bool _ignored;
	}
}
