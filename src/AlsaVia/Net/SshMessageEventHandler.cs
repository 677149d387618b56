/*
 * Event delegate that receives the sender and an SshMessageEventArgs.
 */
namespace AlsaVia.Net
{
	public delegate void SshMessageEventHandler(object sender, SshMessageEventArgs e);
}
