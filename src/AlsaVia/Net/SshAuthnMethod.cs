/*
 * Flag set of authentication methods; Any (15) equals Password, KeyboardInteractive, PublicKey and
 * GssapiWithMic combined.
 */
using System;
namespace AlsaVia.Net
{
	[Flags]
	public enum SshAuthnMethod
	{
		None = 0,
		Password = 1,
		KeyboardInteractive = 2,
		PublicKey = 4,
		GssapiWithMic = 8,
		Any = 15
	}
}
