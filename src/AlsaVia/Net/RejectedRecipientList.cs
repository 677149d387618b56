/*
 * Collects recipients the server refused as address and error pairs. They can be added directly or
 * caught by the rejection event handler, and are returned as a new typed array in the order added.
 */
using System;
using System.Collections;

namespace AlsaVia.Net
{
	internal class RejectedRecipientList
	{
		private readonly ArrayList recipientList = new ArrayList();
		public SmtpRejectedRecipient[] Recipients
		{
			get
			{
				return (SmtpRejectedRecipient[])this.recipientList.ToArray(typeof(SmtpRejectedRecipient));
			}
		}
		public void AddRejected(string address, Exception error)
		{
			this.recipientList.Add(new SmtpRejectedRecipient(address, error));
		}
		public void OnRecipientRejected(object sender, SmtpRejectedRecipientEventArgs e)
		{
			e.Ignore = true;
			this.recipientList.Add(new SmtpRejectedRecipient(e.Recipient, e.Response));
		}
	}
}
