/*
 * Lets derived streams run cleanup through a hook, only on explicit disposal.
 */
namespace AlsaVia
{
	abstract class DisposeHookStream: System.IO.Stream
	{
		protected DisposeHookStream()
		{
		}

		protected virtual void OnDisposing()
		{
		}

		protected override void Dispose(bool disposing)
		{
			// Always call virtual Dispose, not finalize !!!
			if (disposing)
			{
				// Runs before base.Dispose, so derived cleanup happens first.
				OnDisposing();
			}

			base.Dispose(disposing);
		}
	}
}
