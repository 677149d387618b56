/*
 * Abstract Stream base whose OnDispose hook runs only on explicit disposal, before the base Stream
 * disposal runs.
 */
namespace AlsaVia
{
  internal abstract class CleanupStream : System.IO.Stream
  {
    protected CleanupStream() : base()
    {
    }

    protected virtual void OnDispose()
    {
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        OnDispose();
      }
      base.Dispose(disposing);
    }
  }
}
