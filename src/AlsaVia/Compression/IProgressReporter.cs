/*
 * A progress sink taking an EventArgs-derived payload and a count of processed bytes.
 */
using System;

namespace AlsaVia.Compression
{
	internal interface IProgressReporter<T> where T : EventArgs
	{
		void Report(T args, long bytesProcessed);
	}
}
