namespace AlsaVia.Net
{
	/// <summary>
	/// Byte-sized codes: Null 0, Deflate 1 and Lzs 2, then Reserved11 to Reserved16 running 11 to
	/// 16, then Reserved20 at 20.
	/// </summary>
	internal enum HandshakeType : byte
	{
		Null,
		Deflate,
		Lzs,
		Reserved11 = 11,
		Reserved12,
		Reserved13,
		Reserved14,
		Reserved15,
		Reserved16,
		Reserved20 = 20
	}
}
