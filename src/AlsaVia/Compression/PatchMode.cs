/*
 * Three patch modes numbered 0 to 2. Primary is the default value.
 */
namespace AlsaVia.Compression
{
	internal enum PatchMode
	{
		Primary,
		Secondary,
		Tertiary
	}
}
