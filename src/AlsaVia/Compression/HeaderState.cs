/*
 * Header states 0 to 2, plus Sealed at 32768 on a separate high bit.
 */
namespace AlsaVia.Compression
{
	internal enum HeaderState
	{
		Disabled,
		Partial,
		Full,
		Sealed = 32768
	}
}
