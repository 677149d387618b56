namespace AlsaVia.Security
{
  /// <summary>
  /// Represents the SHA512 hashing algorithm.
  /// </summary>
  class Sha512Algorithm : ShaHashProvider
  {
    /// <summary>
    /// Instantiates a new SHA512 hashing algorithm.
    /// </summary>
    public Sha512Algorithm() : base(HashingAlgorithmId.SHA512) { }
  }
}
