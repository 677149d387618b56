/*
 * Abstract stream base that runs the OnDisposing hook on explicit disposal, before base disposal.
 */
namespace AlsaVia
{
	internal abstract class DisposingStream : System.IO.Stream
	{
		protected DisposingStream() : base()
		{
		}

		protected virtual void OnDisposing()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.OnDisposing();
			}
			base.Dispose(disposing);
		}
	}
}
