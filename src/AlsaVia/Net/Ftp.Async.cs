using System;
using System.Runtime.ExceptionServices;

namespace AlsaVia.Net
{
	/// <summary>
	/// The Begin/End machinery of Ftp: an operation (FtpOperation and its arguments) runs on the
	/// thread pool through InvokeAsyncOperation; End waits for it and returns its result or
	/// throws its error.
	/// </summary>
	public partial class Ftp
	{
		private static IAsyncResult BeginOperation(bool forTask, Ftp ftp, FtpOperation operation, AsyncCallback callback, object state, params object[] args)
		{
			if (ftp == null)
				throw new ArgumentNullException("ftp");
			MethodAsyncResult result = null;
			Func<object> run = delegate
			{
				ftp.asyncOperation = result;
				try
				{
					return InvokeAsyncOperation(ftp, operation, args ?? new object[0]);
				}
				finally
				{
					ftp.asyncOperation = null;
				}
			};
			result = new MethodAsyncResult(operation.ToString(), run, callback, state);
			result.Start();
			return result;
		}

		/// <summary>Waits for the operation; its error comes back in error instead of being thrown.</summary>
		private static object EndOperation(IAsyncResult asyncResult, Ftp ftp, string methodName, out Exception error, params Enum[] operations)
		{
			if (asyncResult == null)
				throw new ArgumentNullException("asyncResult");
			MethodAsyncResult result = asyncResult as MethodAsyncResult;
			bool known = false;
			if (result != null)
			{
				foreach (Enum operation in operations)
					known |= operation.ToString() == result.MethodName;
			}
			if (!known)
				throw new ArgumentException(string.Format("The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", methodName), "asyncResult");
			object value = result.WaitForResult();
			error = value as Exception;
			return error != null ? null : value;
		}

		private static object EndOperation(IAsyncResult asyncResult, Ftp ftp, string methodName, params Enum[] operations)
		{
			Exception error;
			object value = EndOperation(asyncResult, ftp, methodName, out error, operations);
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
			return value;
		}

		/// <summary>Whether the task of an operation marks its fault as observed (always, so no fault ends the process).</summary>
		private static bool ObservesFault(Ftp ftp, FtpOperation operation)
		{
			return true;
		}
	}
}
