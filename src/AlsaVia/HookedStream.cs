using System.IO;

namespace AlsaVia
{
    /// <summary>
    /// Provides support for some common <see cref="T:System.IO.Stream">stream</see> operations.
    /// </summary>
    internal abstract class HookedStream : Stream
    {
        #region Constructors

        /// <summary>
        /// Creates and initializes a new instance of the <see cref="HookedStream"/> class.
        /// </summary>
        protected HookedStream()
        {
        }

        #endregion // Constructors

        #region Virtual methods

        /// <summary>
        /// Performs custom clean-up when the managed resources are released.
        /// </summary>
        protected virtual void OnDisposing()
        {
        }

        #endregion // Virtual methods

        #region Protected methods

        /// <summary>
        /// Releases the managed and unmanaged resources used by the <see cref="HookedStream"/>
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">Indicates, whether to release the managed resources additionally to unmanaged ones.</param>
        protected override void Dispose(bool disposing)
        {
            // OnDisposing runs only on explicit disposal, before the base stream releases its
            // resources.
            if (disposing)
            {
                OnDisposing();
            }

            base.Dispose(disposing);
        }

        #endregion // Protected methods
    }
}
