/*
 * Three modes: None (0), Implicit (1) and Explicit (2).
 */
namespace AlsaVia.Net
{
	public enum SslMode
	{
		None,
		Implicit,
		Explicit
	}
}
