namespace AlsaVia.Security
{
  /// <summary>
  /// Represents the SHA384 hashing algorithm.
  /// </summary>
  class Sha384Algorithm : ShaHashProvider
  {
    /// <summary>
    /// Instantiates a new SHA384 hashing algorithm.
    /// </summary>
    public Sha384Algorithm() : base(HashingAlgorithmId.SHA384) { }
  }
}
