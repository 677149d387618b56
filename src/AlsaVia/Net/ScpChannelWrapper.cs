/*
 * Wraps an SshChannel with optional bandwidth throttling for each direction. Setting DownloadRate
 * or UploadRate to a positive value below Int32.MaxValue sets a chunk size and a time cost per
 * chunk. Receive and Send then move data in chunks, calling LimitBandwidth to sleep until the
 * scheduled time and UpdateTransferTime to push the schedule forward. Times are
 * Environment.TickCount milliseconds multiplied by 0xFFFFFFFF, a fixed-point form that keeps
 * fractions of a millisecond.
 */
using System;
using AlsaVia.Net;

namespace AlsaVia.Net
{
	internal class ScpChannelWrapper
	{
		private const int LowBandwidthStep = 512;
		private const int HighBandwidthStep = 65536;
		private const int FixedLengthCheck = 65536;
		private readonly SshChannel fChannel;
		/// <summary>
		/// Rates are in units of 1024 bytes per second, since SetBandwidthLimit multiplies them by
		/// 1024; 0 means unthrottled.
		/// </summary>
		private int fDownloadRate;
		private int fUploadRate;
		/// <summary>
		/// The time fields hold the scaled tick at which the next chunk may start, or 0 when
		/// unthrottled; the length fields hold the scaled milliseconds that one full step costs.
		/// </summary>
		private long fDownloadTime;
		private long fUploadTime;
		private long fDownloadLength;
		private long fUploadLength;
		private int fDownloadStep;
		private int fUploadStep;
		/// <summary>
		/// Set once the channel returns 0 bytes; after that Receive returns 0 without touching the
		/// channel.
		/// </summary>
		private bool fFixedDownloadLength;

		/// <summary>
		/// Returns the smallest power-of-two multiple of lowStep that covers a quarter of
		/// totalSize, capped at highStep. Example: 100 gives 102400 bytes, a quarter of that is
		/// 25600, and doubling from 512 first reaches 32768.
		/// </summary>
		private int CalculateStepSize(long totalSize, int lowStep, int highStep)
		{
			if (totalSize > Int32.MaxValue)
				return highStep;
			// No more than 1/4
			totalSize /= 4;

			for (int size = lowStep; size < highStep; size *= 2) {
				if (size >= totalSize)
					return size;
			}

			return highStep;
		}

		public SshChannel Channel
		{
			get { return this.fChannel; }
		}

		private enum BandwidthDirection
		{
			Downloading,
			Uploading,
		}

		public int DownloadRate {
			get { return this.fDownloadRate; }
			set { this.SetBandwidthLimit(value, BandwidthDirection.Downloading); }
		}

		public int UploadRate {
			get { return this.fUploadRate; }
			set { this.SetBandwidthLimit(value, BandwidthDirection.Uploading); }
		}

		private void SetBandwidthLimit(int rate, BandwidthDirection direction)
		{
			if (rate < 0)
				throw Throw.ArgumentOutOfRangeException("value", rate, "Argument is out of range of valid values.");
			// Int32.MaxValue is treated like 0: the direction is unthrottled and its schedule is
			// cleared, so LimitBandwidth returns at once.
			if (rate == 0 || rate == Int32.MaxValue) {
				switch (direction) {
					case BandwidthDirection.Downloading:
						this.fDownloadRate = 0;
						this.fDownloadLength = 0;
						this.fDownloadTime = 0;
						this.fDownloadStep = ScpChannelWrapper.HighBandwidthStep;
						break;
					case BandwidthDirection.Uploading:
						this.fUploadRate = 0;
						this.fUploadLength = 0;
						this.fUploadTime = 0;
						this.fUploadStep = ScpChannelWrapper.HighBandwidthStep;
						break;
				}
				return;
			}

			switch (direction) {
				case BandwidthDirection.Downloading:
					this.fDownloadRate = rate;
					long totalSize = rate * 1024L;
					this.fDownloadStep = this.CalculateStepSize(totalSize, ScpChannelWrapper.LowBandwidthStep, ScpChannelWrapper.HighBandwidthStep);
					// Cost of one full step: a 32768-byte step at 102400 bytes per second comes to
					// 320 ms, times 0xFFFFFFFF.
					this.fDownloadLength = 1000 * this.fDownloadStep * 0xFFFFFFFFL / totalSize;
					this.fDownloadTime = (long)Environment.TickCount * 0xFFFFFFFF;
					break;
				case BandwidthDirection.Uploading:
					this.fUploadRate = rate;
					totalSize = rate*1024L;
					this.fUploadStep = this.CalculateStepSize(totalSize, ScpChannelWrapper.LowBandwidthStep, ScpChannelWrapper.HighBandwidthStep);
					this.fUploadLength = 1000 * this.fUploadStep * 0xFFFFFFFFL / totalSize;
					this.fUploadTime = (long)Environment.TickCount * 0xFFFFFFFF;
					break;
			}
		}

		private long LimitBandwidth(BandwidthDirection direction)
		{
			long time;
			switch (direction) {
				case BandwidthDirection.Downloading:
					time = this.fDownloadTime;
					break;
				case BandwidthDirection.Uploading:
					time = this.fUploadTime;
					break;
				default:
					return 0;
			}

			if (time == 0)
				return 0;

			// Sleeps the whole milliseconds left minus one, then rechecks, and returns the current
			// scaled tick for UpdateTransferTime.
			while (true) {
				long now = (long)Environment.TickCount * 0xFFFFFFFF;
				long interval = time - now;
				if (interval <= 0)
					return now;
				int delay = Math.Max((int) (interval/0xFFFFFFFF) - 1, 0);
				System.Threading.Thread.Sleep(delay);
			}
		}

		private void UpdateTransferTime(BandwidthDirection direction, long now, int transferred, int step)
		{
			long slice;
			long time;
			switch (direction) {
				case BandwidthDirection.Downloading:
					if (this.fDownloadLength == 0)
						return;
					slice = this.fDownloadLength*transferred/step;
					time = this.fDownloadTime + slice;
					long delay = (now - time) / 0xFFFFFFFF;
					// A schedule more than 500 ms behind restarts from now, so idle time builds no
					// credit for a burst. The slice is proportional: 16384 bytes of a 32768-byte,
					// 320 ms step add 160 ms.
					if (delay > 500)
						time = now + slice;
					this.fDownloadTime = time;
					break;
				case BandwidthDirection.Uploading:
					if (this.fUploadLength == 0)
						return;
					slice = this.fUploadLength*transferred/step;
					time = this.fUploadTime + slice;
					delay = (now - time) / 0xFFFFFFFF;
					if (delay > 500)
						time = now + slice;
					this.fUploadTime = time;
					break;
			}
		}

		public ScpChannelWrapper(SshChannel channel)
		{
			this.fChannel = channel;
		}

		public int Receive(byte[] buffer, int index, int count)
		{
			if (this.fFixedDownloadLength || count == 0)
				return 0;

			if (this.fDownloadRate == 0) {
				int total = this.fChannel.Receive(buffer, index, count);
				if (total == 0)
					this.fFixedDownloadLength = true;
				return total;
			}

			int overall = 0;
			while (count > 0) {
				// Request more data
				long now = this.LimitBandwidth(BandwidthDirection.Downloading);
				int buflen = Math.Min(count, this.fDownloadStep);
				int transferred = this.fChannel.Receive(buffer, index, buflen);
				index += transferred;
				count -= transferred;
				overall += transferred;

				if (transferred == 0) {
					this.fFixedDownloadLength = true;
					break;
				}

				this.UpdateTransferTime(BandwidthDirection.Downloading, now, transferred, this.fDownloadStep);

				// Returns what has arrived once the channel has nothing buffered, instead of
				// waiting for the full count.
				if (this.fChannel.Available == 0)
					break;
			}
			
			return overall;
		}

		public int Send(byte[] buffer, int index, int count)
		{
			if (count == 0)
				return 0;

			if (this.fUploadRate == 0)
				return this.fChannel.Send(buffer, index, count);

			int overall = 0;
			// Unlike Receive, this keeps going until the whole count has been handed to the
			// channel.
			while (count > 0) {
				long now = this.LimitBandwidth(BandwidthDirection.Uploading);
				int buflen = Math.Min(count, this.fUploadStep);
				buflen = this.fChannel.Send(buffer, index, buflen);
				overall += buflen;
				index += buflen;
				count -= buflen;
				this.UpdateTransferTime(BandwidthDirection.Uploading, now, buflen, this.fUploadStep);
			}

			return overall;
		}

		public void Close()
		{
			this.fChannel.Close();
		}
	}
}
