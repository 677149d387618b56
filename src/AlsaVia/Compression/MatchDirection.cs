/*
 * Match directions Forward, Backward and Both. Forward is the zero default.
 */
namespace AlsaVia.Compression
{
	internal enum MatchDirection
	{
		Forward,
		Backward,
		Both
	}
}
