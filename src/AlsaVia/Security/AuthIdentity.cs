/*
 * AuthIdentity is a marshalable struct that holds a user name, domain and password as wide-string
 * pointers, each followed by its length, plus a flags word. The constructor fills every length
 * from its string.
 */
using System.Runtime.InteropServices;

namespace AlsaVia.Security
{
    /// <summary>
    /// No layout attribute is given, so C# uses sequential layout and the field order is the order
    /// in native memory. Reordering the fields changes what native code reads.
    /// </summary>
    internal struct AuthIdentity
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string User;

        internal int UserLength;

        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Domain;

        internal int DomainLength;

        [MarshalAs(UnmanagedType.LPWStr)]
        internal string Password;

        internal int PasswordLength;

        internal int Flags;

        internal AuthIdentity(string user, string password, string domain)
        {
            User = user;
            // Lengths count UTF-16 characters, not bytes. A null string gives 0.
            UserLength = ((user == null) ? 0 : user.Length);
            Password = password;
            PasswordLength = ((password == null) ? 0 : password.Length);
            Domain = domain;
            DomainLength = ((domain == null) ? 0 : domain.Length);
            Flags = 2;
        }
    }
}
