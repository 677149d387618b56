/*
 * Describes a connection's call state, failure cause, message, numeric code and recoverability;
 * ConnectionStateResponse.State holds one.
 */
namespace AlsaVia.Exchange
{
	internal class ConnectionState
    {
        public PhoneCallStateType          CallState;
        public ConnectionFailureCauseType FailureCause;
		public string                      Message;
		public int                            Code;
		public bool                         IsRecoverable;
    }
}
