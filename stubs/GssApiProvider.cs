// Stand-in for the GSSAPI (Kerberos) security provider the POP3 and IMAP clients take for GSSAPI
// login: no Kerberos realm exists here, so it carries nothing and a GSSAPI login is refused.
namespace AlsaVia.Net
{
    public class GssApiProvider
    {
    }
}
