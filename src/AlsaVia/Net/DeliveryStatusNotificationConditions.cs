using System;

namespace AlsaVia.Net
{
    /// <summary>
    /// Conditions that cause DSNs to be generated.
    /// </summary>
    [Flags]
    public enum DeliveryStatusNotificationConditions : int {
		/// <summary>
		/// DSNs will never be generated.
		/// </summary>
		None = 0x00000,
		/// <summary>
		/// DSNs will be generated if delivery is successful.
		/// </summary>
		Success = 0x00001,
		/// <summary>
		/// DSNs will be generated if delivery fails.
		/// </summary>
		Failure = 0x00002,
		/// <summary>
		/// DSNs will be generated if delivery operation is delayed.
		/// </summary>
		Delay = 0x00004,
		/// <summary>
		/// DSNs will be generated for all failed delivery, for successful deliveries, and for delays.
		/// </summary>
		All = Success | Failure | Delay,
	}
}
