/*
 * Codes that start at Error = -1, so Ok is 0, StreamEnd is 1, and Stage1 follows VersionError at
 * 8.
 */
namespace AlsaVia.Net
{
	internal enum ZlibReturnCode
	{
		Error = -1,
		Ok,
		StreamEnd,
		NeedDict,
		StreamError,
		DataError,
		MemError,
		BufError,
		VersionError,
		Stage1,
		Stage2,
		Stage3,
		Stage4,
		Stage5,
		Stage6,
		Stage7,
		Stage8
	}
}
