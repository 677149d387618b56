namespace AlsaVia.Net
{
    /// <summary>
    /// Specifies how the original message is returned in a delivery status notification.
    /// </summary>
    public enum DeliveryStatusNotificationOriginalMessageMethod {
		/// <summary>
		/// Returned value is determined on server configuration.
		/// </summary>
		Default,
		/// <summary>
		/// Returns original message including <see cref="MimeHeader">headers</see> and message body.
		/// </summary>
		FullMessage,
		/// <summary>
		/// Return only original message <see cref="MimeHeader">headers</see>.
		/// </summary>
		HeadersOnly		
	}
}
