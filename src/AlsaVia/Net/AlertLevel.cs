/*
 * Byte-sized levels with no zero member: Primary is 1 and Secondary is 2.
 */
namespace AlsaVia.Net
{
	internal enum AlertLevel : byte
	{
		Primary = 1,
		Secondary
	}
}
