/*
 * Four copy phases numbered 0 to 3. Begin is the default value.
 */
namespace AlsaVia
{
	internal enum CopyPhase
	{
		Begin,
		Body,
		Tail,
		End
	}
}
