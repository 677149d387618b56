/*
 * Internal error codes. A member without a value counts up from the previous one, so ErrorTwo is
 * 26114 and ErrorTen is 26401.
 */
namespace AlsaVia.Compression
{
	internal enum ZipErrorCode
	{
		ErrorOne = 26113,
		ErrorTwo,
		ErrorThree,
		ErrorFour = 26121,
		ErrorFive = 26126,
		ErrorSix,
		ErrorSeven,
		ErrorEight = 26370,
		ErrorNine = 26400,
		ErrorTen,
		ErrorEleven = 26625
	}
}
