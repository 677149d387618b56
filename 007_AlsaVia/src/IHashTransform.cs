namespace AlsaVia.Security
{
	/// <summary>An incremental hash: Process data, then GetHash; Reset starts again.</summary>
	internal interface IHashTransform
	{
		void Process(byte[] buffer, int offset, int count);

		byte[] GetHash();

		void Reset();
	}
}
