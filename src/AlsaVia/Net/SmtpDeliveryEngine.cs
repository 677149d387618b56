namespace AlsaVia.Net
{
    /// <summary>
    /// Specifies SMTP message delivery engine.
    /// </summary>
    public enum SmtpDeliveryEngine {
		/// <summary>
		/// An original build-in engine.
		/// </summary>
		AlsaVia,
		/// <summary>
		/// System.Net.Mail namespace based engine.
		/// </summary>
		System
	}
}
