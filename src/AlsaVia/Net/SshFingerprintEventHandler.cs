/*
 * Event delegate that receives the sender and an SshFingerprintEventArgs.
 */
namespace AlsaVia.Net
{
	public delegate void SshFingerprintEventHandler(object sender, SshFingerprintEventArgs e);
}
