/*
 * Extends ResponseBase with one UserProfile, which carries a display name.
 */
namespace AlsaVia.Exchange
{
    internal class ProfileRequest : ResponseBase
    {
        public UserProfile Profile;
    }
}
