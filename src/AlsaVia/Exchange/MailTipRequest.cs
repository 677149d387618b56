/*
 * Extends ResponseBase with one MailTipDetails; MailTipsResponse carries an array of these.
 */
namespace AlsaVia.Exchange
{
	internal class MailTipRequest : ResponseBase
    {
        public MailTipDetails MailTip;
    }
}
