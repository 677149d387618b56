/*
 * Wraps one display name string; ProfileRequest.Profile holds it.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class UserProfile
    {
        public string DisplayName;
    }
}
