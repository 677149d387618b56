/*
 * Byte-sized codes in which implicit members count up from the last explicit value, so Block21 is
 * 21, Aead41 to Aead51 run 41 to 51, and Aead71 is 71.
 */
namespace AlsaVia.Net
{
	internal enum AlertDescription : byte
	{
		None,
		Stream10 = 10,
		Block20 = 20,
		Block21,
		Block22,
		Block30 = 30,
		Aead40 = 40,
		Aead41,
		Aead42,
		Aead43,
		Aead44,
		Aead45,
		Aead46,
		Aead47,
		Aead48,
		Aead49,
		Aead50,
		Aead51,
		Aead60 = 60,
		Aead70 = 70,
		Aead71,
		Aead80 = 80,
		Aead90 = 90,
		Aead100 = 100
	}
}
