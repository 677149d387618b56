/*
 * Runs the control's asynchronous connect. BeginInvoke wraps InvokeOperation in a started
 * AsyncCall, and InvokeOperation maps the operation back to the private Connect(host, port).
 * EndInvoke or EndInvokeCore then collect the call's result and error.
 */
using System;
using AlsaVia.Net;

#pragma warning disable 1591

namespace AlsaVia.TerminalEmulation
{
	public partial class SshTerminalControl : TerminalControl
	{
		private enum ConnectOperation
		{
			Connect2 = 0,
		}

		private static IAsyncResult BeginInvoke(bool captureExceptions, SshTerminalControl control, 
			ConnectOperation operation, AsyncCallback callback, object userState, params object[] args)
		{
			var call = new AsyncCall(captureExceptions, new AsyncCall.AsyncCallTarget(InvokeOperation), 
				control, operation, null, callback, userState, args);
			call.Start();
			return call;
		}

		private static object EndInvokeCore(IAsyncResult asyncResult, SshTerminalControl control, 
			string methodName, out Exception error, params Enum[] operations)
		{
			AsyncCall call = AsyncCall.EndInvoke(asyncResult, control, methodName, operations);
			error = call.Error;
			return call.Result;
		}

		/// <summary>
		/// Rethrows a captured error. EndInvokeCore instead returns the error through its out
		/// parameter and leaves the choice to the caller.
		/// </summary>
		private static object EndInvoke(IAsyncResult asyncResult, SshTerminalControl control, 
			string methodName, params Enum[] operations)
		{
			Exception error;
			object result = EndInvokeCore(asyncResult, control, methodName, out error, operations);
			if(error != null)
				throw error;

			return result;
		}

		private static bool ShouldObserveException(object control, ConnectOperation operation)
		{
			return false;
		}

		private static object InvokeOperation(object target, Enum operation, object[] args)
		{
			var control = (SshTerminalControl)target;
			switch((ConnectOperation)operation)
			{
			case ConnectOperation.Connect2:
				// args must hold the host string, then the int port, in that order, as
				// BeginConnect and ConnectAsync pass them. Connect returns nothing, so the result
				// is null.
				control.Connect((string)args[0], (int)args[1]);
				return null;
			default:
				throw new InvalidOperationException("Invalid asynchronous method.");
			}
		}
	}
}
