/*
 * Carries the previous and the new SftpState of a state change; both are fixed at construction and
 * exposed read-only.
 */
using AlsaVia.FileSystem;
using System;

namespace AlsaVia.Net
{
	[Serializable]
	public class SftpStateChangedEventArgs : EventArgs
	{
		private SftpState _oldState;
		private SftpState _newState;

		public SftpStateChangedEventArgs(SftpState oldState, SftpState newState)
		{
			_oldState = oldState;
			_newState = newState;
		}

		public SftpState OldState { get { return _oldState; } }

		public SftpState NewState { get { return _newState; } }
	}
}
