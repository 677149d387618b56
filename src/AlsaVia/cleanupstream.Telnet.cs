using System.IO;

namespace AlsaVia
{
	/// <summary>
	/// Base stream class to allow for a method to be called when the stream is disposed.
	/// </summary>
    internal abstract class CleanupStream : Stream
    {
        protected CleanupStream() : base()
        {
        }

		/// <summary>
		/// Called when the stream is being disposed.
		/// </summary>
        protected virtual void OnDisposing()
        {
            /* Do nothing. */
        }

		/// <summary>
		/// Called when this object is being disposed.
		/// </summary>
		/// <param name="disposing">Indicates whether this method is being called as a result of Dispose() being called.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Runs only on an explicit Dispose, not from a finalizer, so derived hooks may
                // still touch other managed objects.
                this.OnDisposing();
            }

            // Called after the hook so the stream is still usable while OnDisposing runs.
            base.Dispose(disposing);
        }
    }
}
