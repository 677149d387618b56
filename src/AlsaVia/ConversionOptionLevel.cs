/*
 * Declares an internal three-value enum of conversion option levels, with None as default.
 */
namespace AlsaVia
{
	internal enum ConversionOptionLevel
	{
		None,
		Standard,
		Extended
	}
}
