/*
 * Version numbers as ushort, for example 45 for 4.5. Two pairs of members share values, so
 * ToString may print either name.
 */
namespace AlsaVia.Compression
{
	internal enum ZipVersion : ushort
	{
		Version1_0 = 10,
		Version1_1 = 11,
		Version2_0 = 20,
		Version2_0Zip64 = 20,
		Version2_1 = 21,
		Version2_5 = 25,
		Version2_7 = 27,
		Version4_5 = 45,
		Version6_2 = 62,
		Version4_5Alt = 45
	}
}
