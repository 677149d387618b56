/*
 * Event delegate that receives the sender and an SshAuthnRequestEventArgs.
 */
namespace AlsaVia.Net
{
	public delegate void SshAuthnRequestEventHandler(object sender, SshAuthnRequestEventArgs e);
}
