/*
 * ZIP64 use policy: Auto is 0, Never is 1 and Always is 2.
 */
namespace AlsaVia.Compression
{
	public enum Zip64Mode
	{
		Auto = 0,
		Never = 1,
		Always = 2
	}
}
