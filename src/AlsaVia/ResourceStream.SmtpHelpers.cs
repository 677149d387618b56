namespace AlsaVia
{
	/// <summary>
	/// Abstract stream class that notifies child classes when it is being disposed.
	/// </summary>
	internal abstract class ResourceStream : System.IO.Stream
	{
		/// <summary>
		/// Creates an instance of the class.
		/// </summary>
		protected ResourceStream() : base()
		{

		}


		/// <summary>
		/// Called when the stream is being disposed explicitly.
		/// </summary>
		protected virtual void OnDisposing()
		{

		}


		/// <summary>
		/// Disposes the class.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// OnDisposing runs only for explicit disposal, before the base stream releases its
			// state.
			if (disposing)
			{
				OnDisposing();
			}

			base.Dispose(disposing);
		}
	}
}
