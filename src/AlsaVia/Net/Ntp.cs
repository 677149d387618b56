using System;
using System.Threading.Tasks;
using AlsaVia.Threading;

namespace AlsaVia.Net
{
	/// <summary>
	/// NTP client; defaults to port 123 and protocol version 3.
	/// </summary>
	public class Ntp : TimeBase
	{
		private enum NtpMethodId
		{
			GetTime
		}

		private delegate T ResultConverter<out T, U>(U source);

		public const int DefaultPort = 123;

		private bool skipStratumCheck;

		private byte versionNumber = 3;

		public Ntp(string serverName)
			: this(serverName, 123)
		{
		}

		public Ntp(string serverName, int serverPort)
			: base(serverName, serverPort)
		{
		}

		public int VersionNumber
		{
			get
			{
				return versionNumber;
			}
			set
			{
				// Only versions 1 to 4 are accepted; the value is stored as a byte.
				if (value < 1 || value > 4)
				{
					string message = string.Format("Protocol version number must be between 1 and 4 (not {0}).", value);
					throw new ArgumentException(message);
				}
				versionNumber = (byte)value;
			}
		}

		public bool SkipStratumCheck
		{
			get
			{
				return skipStratumCheck;
			}
			set
			{
				skipStratumCheck = value;
			}
		}

		internal static object DispatchNtpCall(object instance, Enum method, object[] arguments)
		{
			return InvokeNtpMethod(instance, method, arguments);
		}

		/// <summary>
		/// Retrieves the current server time.
		/// </summary>
		/// <returns>The NTP response of the server.</returns>
		/// 
		/// <exception cref="T:AlsaVia.Net.NtpException">
		///	More fine-grained exception conditions:
		///
		///		<para>The server returned a 'kiss-o'-death' response, it is recommended
		///		to stop synchronizing with this server for a while.</para>
		///		
		///		<para><see cref="P:AlsaVia.Net.TimeBase.Timeout" /> (60 s by default)
		///		milliseconds elapsed, but the remote server didn't respond within this interval.</para>
		///
		///		<para>The server returned an unexpected response
		///		(e.g. invalid packet size or mode).</para>
		///
		///		<para>Server is probably down or couldn't otherwise be contacted.</para>
		/// </exception>
		[AsyncMethod]
		public NtpResponse GetTime()
		{
			return GetNtpResponse();
		}

		private NtpResponse GetNtpResponse()
		{
			using (SocketChannel channel = CreateChannel())
			{
				try
				{
					channel.Connect();
				}
				catch (ErrorCodeException exception)
				{
					ThrowSocketError(exception);
					throw;
				}
				SendRequest(channel);
				NtpPacket packet = ReceiveResponse(channel);
				return new NtpResponse(packet);
			}
		}

		/// <summary>
		/// Adds the measured offset to the local clock reading rather than returning the server's
		/// transmit time, so network delay is accounted for by the offset.
		/// </summary>
		internal override DateTime QueryTime()
		{
			NtpResponse ntpResponse = GetNtpResponse();
			return (new NtpTimestamp(DateTime.Now) + ntpResponse.TimeOffset).ToLocalTime();
		}

		private void SendRequest(SocketChannel channel)
		{
			NtpPacket ntpPacket = new NtpPacket(NtpMode.Client, versionNumber, NtpTimestamp.Now);
			SendPacket(channel, ntpPacket.Bytes);
		}

		private NtpPacket ReceiveResponse(SocketChannel channel)
		{
			NtpPacket ntpPacket = new NtpPacket();
			int num = ReceivePacket(channel, ntpPacket.Bytes, ntpPacket);
			// 48 bytes is the fixed NTP header; shorter replies cannot hold the required fields.
			if (num < 48)
			{
				string message = string.Format("Invalid NTP packet size of {0} bytes only.", num);
				throw new NtpException(message);
			}
			// Only server-mode replies are accepted, so echoes or other modes are rejected.
			if (ntpPacket.Mode != NtpMode.Server)
			{
				string message = string.Format("Invalid NTP mode {0}.", (int)ntpPacket.Mode);
				throw new NtpException(message);
			}
			// Stratum 0 marks a kiss-o'-death reply; bytes 12 to 15 then carry a four-character
			// ASCII reason code instead of a reference id.
			if (!skipStratumCheck && ntpPacket.Stratum == 0)
			{
				string message = string.Format("Server returned an error (reason {0}). It is recommended to stop synchronizing with this server for some time.", System.Text.Encoding.ASCII.GetString(ntpPacket.Bytes, 12, 4));
				throw new NtpException(message);
			}
			return ntpPacket;
		}

		/// <summary>
		/// Records the receive timestamp in the packet, which the offset calculation needs
		/// alongside the transmit times.
		/// </summary>
		internal override void OnResponseReceived(object state)
		{
			((NtpPacket)state).SetDestinationTimestamp(NtpTimestamp.Now);
		}

		/// <summary>
		/// Converts every base-class error into NtpException, keeping message and inner exception.
		/// </summary>
		internal override TimeException CreateException(string message, Exception innerException)
		{
			Exception ex = base.CreateException(message, innerException);
			return new NtpException(ex.Message, ex.InnerException);
		}

		private static object InvokeNtpMethod(object instance, Enum method, object[] arguments)
		{
			Ntp ntp = (Ntp)instance;
			NtpMethodId methodId = (NtpMethodId)method;
			NtpMethodId methodId2 = methodId;
			if (methodId2 != NtpMethodId.GetTime)
			{
				throw new InvalidOperationException("Invalid asynchronous method.");
			}
			NtpResponse result = ntp.GetNtpResponse();
			return result;
		}

		/// <summary>
		/// Bridges the Begin/End callback pattern to a Task: success sets the result,
		/// OperationCanceledException cancels, anything else faults the task.
		/// </summary>
		private static Task<T> RunAsTask<T, U>(Ntp client, NtpMethodId methodId, ResultConverter<T, U> converter, object state, params object[] arguments)
		{
			TaskCompletionSource<T> completionSource = new TaskCompletionSource<T>(state);
			bool observeException = ShouldObserveTaskException(client, methodId);
			AsyncCallback callback = delegate(IAsyncResult asyncResult)
			{
				try
				{
					Exception error;
					object value = CompleteAsyncCall(asyncResult, client, null, out error, methodId);
					if (error == null)
					{
						T result;
						if (converter != null)
						{
							result = converter((U)value);
						}
						else
						{
							result = (T)value;
						}
						completionSource.TrySetResult(result);
					}
					else if (error is OperationCanceledException)
					{
						completionSource.TrySetCanceled();
					}
					else
					{
						completionSource.TrySetException(error);
					}
				}
				catch (OperationCanceledException)
				{
					completionSource.TrySetCanceled();
				}
				catch (Exception exception)
				{
					completionSource.TrySetException(exception);
				}
				if (observeException)
				{
					Task task = completionSource.Task;
					AggregateException taskException = task.Exception;
				}
			};
			BeginAsyncCall(true, client, methodId, callback, state, arguments);
			return completionSource.Task;
		}

		private static Task<T> RunAsTask<T>(Ntp client, NtpMethodId methodId, object state, params object[] arguments)
		{
			return RunAsTask<T, T>(client, methodId, null, state, arguments);
		}

		/// <summary>
		/// Initiates a call to <see cref="M:AlsaVia.Net.Ntp.GetTime" />
		/// method which will execute asynchronously.
		/// </summary>
		/// 
		/// <returns>A task that retrieves the NTP response of the server:
		/// <para>When <see cref="Task" /> completes successfully, it holds the
		/// current server response.</para>
		/// 
		///	<para>When <see cref="Task" /> fails, it holds an exception with
		///	more fine-grained exception info - e.g. another operation was
		///	pending on this instance, the server returned a 'kiss-o'-death'
		///	response, <see cref="P:AlsaVia.Net.TimeBase.Timeout" /> (60 s by default)
		///	milliseconds elapsed without an answer, or the server returned
		///	an unexpected response.</para></returns>
		/// 
		/// <param name="state">A user-defined object that is stored in the
		///	returned task.</param>
		public Task<NtpResponse> GetTimeAsync(object state = null)
		{
			return RunAsTask<NtpResponse>(this, NtpMethodId.GetTime, state);
		}

		internal IAsyncResult BeginGetNtpTime(AsyncCallback callback, object state)
		{
			return BeginAsyncCall(false, this, NtpMethodId.GetTime, callback, state);
		}

		internal NtpResponse EndGetNtpTime(IAsyncResult asyncResult)
		{
			return (NtpResponse)EndAsyncCall(asyncResult, this, "GetTime", NtpMethodId.GetTime);
		}
	}
}
