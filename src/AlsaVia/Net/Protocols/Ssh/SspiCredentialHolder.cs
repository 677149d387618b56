/*
 * Wraps one inbound SSPI authentication object, created for the given package and target with
 * native data representation and mutual authentication required, and GetAuthentication returns
 * that same instance on every call.
 */
using AlsaVia.Security;

namespace AlsaVia.Net.Protocols.Ssh
{
    internal class SspiCredentialHolder
    {
        private SspiAuthentication authentication;

        public SspiCredentialHolder(string package, string targetName)
        {
            this.authentication = new SspiAuthentication(package, AlsaVia.Security.SspiCredentialType.Inbound,
                AlsaVia.Security.SspiDataRepresentation.Native, 
                targetName, SspiRequirements.MutualAuthentication, null, null, null);
        }

        public SspiAuthentication GetAuthentication()
        {
            return this.authentication;
        }
    }
}
