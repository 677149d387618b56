namespace AlsaVia.Security
{
  /// <summary>
  /// Represents the SHA256 hashing algorithm.
  /// </summary>
  class Sha256Algorithm : ShaHashProvider
  {
    /// <summary>
    /// Instantiates a new SHA256 hashing algorithm.
    /// </summary>
    public Sha256Algorithm() : base(HashingAlgorithmId.SHA256) { }
  }
}
