using System;

namespace AlsaVia.Security
{
	/// <summary>What 008 asks of HashingAlgorithm (007's holds the rest).</summary>
	internal partial class HashingAlgorithm
	{
		/// <summary>Whether this platform has the hash (.NET serves every id here).</summary>
		public static bool IsSupported(HashingAlgorithmId id)
		{
			return Enum.IsDefined(typeof(HashingAlgorithmId), id);
		}
	}
}
