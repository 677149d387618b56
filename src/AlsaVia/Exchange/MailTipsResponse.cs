/*
 * Extends ResponseBase with an array of MailTipRequest entries, each itself a ResponseBase.
 */
namespace AlsaVia.Exchange
{
	internal class MailTipsResponse : ResponseBase
	{
        public MailTipRequest[] MailTips;
    }
}
