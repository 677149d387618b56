/*
 * Lists the stream stages in declaration order: Header (0), Body (1) and Trailer (2).
 */
namespace AlsaVia.Compression
{
	internal enum StreamStage
	{
		Header,
		Body,
		Trailer
	}
}
