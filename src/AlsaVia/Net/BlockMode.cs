/*
 * Two block modes, Literal (value 0, the default) and Match (value 1).
 */
namespace AlsaVia.Net
{
	internal enum BlockMode
	{
		Literal,
		Match
	}
}
