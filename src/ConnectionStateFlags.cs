/*
 * Bit flags describing a connection's lifecycle and activity.
 */
using System;

[Flags]
internal enum ConnectionStateFlags
{
    Created = 1,
    Connecting = 2,
    Connected = 4,
    Secured = 8,
    Authenticated = 16,
    Busy = 32,
    Sending = 64,
    Receiving = 128,
    Aborting = 256,
    Closing = 512,
    Closed = 1024,
    Failed = 32768,
    /// <summary>
    /// The combined members are unions of the single bits: 33 is Created|Busy, 97 is
    /// Created|Busy|Sending, and 1052 is Closed|Authenticated|Secured|Connected.
    /// </summary>
    CreatedBusy = 33,
    CreatedSending = 65,
    CreatedBusySending = 97,
    CreatedSendingReceiving = 193,
    ClosedAfterLogin = 1052
}
