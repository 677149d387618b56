namespace AlsaVia.Net.Protocols.Ssh {
	/// <summary>
	/// SSH host key validation.
	/// </summary>
	internal abstract class HostKeyVerifier {
		/// <summary>
		/// Validates the host key.
		/// </summary>
		/// <param name="publicKey">SSH Public Key</param>
		/// <returns><c>true</c> if the key was valid, otherwise <c>false</c></returns>
		public abstract bool VerifyHostKey(SshPublicKey publicKey);
	}
}
