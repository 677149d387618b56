namespace AlsaVia.Net
{
    /// <summary>
    /// Delivery method used to submit a message to a service.
    /// </summary>
    public enum SmtpDeliveryMethod {
		/// <summary>
		/// Message is sent directly to SMTP server using a socket connection.
		/// </summary>
		Smtp,		
		/// <summary>
		/// Message is copied to the \inetpub\mailroot\Pickup directory for processing.
		/// </summary>
		IisPickupDirectory
	}
}
