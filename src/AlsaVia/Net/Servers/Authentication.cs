/*
 * Carries the data for the two authentication steps of a connecting user.
 * PreAuthenticationEventArgs lets a handler choose which of the allowed methods a user may try.
 * AuthenticationEventArgs then carries the supplied password or public key and records the
 * ServerUser a handler accepts. Both share the user name, client endpoint, client software
 * identifier and user collection through the abstract base.
 */
using System;
using System.Net;
using AlsaVia.Net.Protocols;

namespace AlsaVia.Net.Servers
{
   public abstract class AuthenticationBaseEventArgs : EventArgs
   {
      private readonly String userName;
      private readonly EndPoint clientEndPoint;
      private readonly String clientSoftwareIdentifier;
      private readonly ServerUserCollection users;

      internal AuthenticationBaseEventArgs(String name, EndPoint endPoint, String softwareIdentifier, ServerUserCollection userCollection)
      {
         userName = name;
         clientEndPoint = endPoint;
         clientSoftwareIdentifier = softwareIdentifier;
         users = userCollection;
      }

      public String UserName => userName;

      public EndPoint ClientEndPoint => clientEndPoint;

      /// <summary>
      /// Yields null when the endpoint is not an IPEndPoint; ConnectingEventArgs and
      /// DisconnectedEventArgs return IPAddress.None in that case instead.
      /// </summary>
      public IPAddress ClientAddress
      {
         get
         {
            var ipendPoint = clientEndPoint as IPEndPoint;
            if (ipendPoint == null)
               return null;
            return ipendPoint.Address;
         }
      }

      public String ClientSoftwareIdentifier => clientSoftwareIdentifier;

      public ServerUserCollection Users => users;
   }

   public class PreAuthenticationEventArgs : AuthenticationBaseEventArgs
   {
      private AuthenticationMethods allowedMethods;
      private AuthenticationMethods acceptedMethods;

      internal PreAuthenticationEventArgs(String name, EndPoint endPoint, String softwareIdentifier, ServerUserCollection userCollection, AuthenticationMethods allowed) : base(name, endPoint, softwareIdentifier, userCollection)
      {
         allowedMethods = allowed;
         // Starts rejected, so a handler that does nothing leaves AcceptedMethods at None.
         Reject();
      }

      public AuthenticationMethods AllowedMethods => allowedMethods;

      public AuthenticationMethods AcceptedMethods => acceptedMethods;

      public void Reject()
      {
         acceptedMethods = AuthenticationMethods.None;
      }

      /// <summary>
      /// Masks with the allowed set and replaces any earlier choice rather than adding to it. For
      /// example, if bits A and B are allowed and a handler passes B and C, only B is accepted.
      /// </summary>
      public void Accept(AuthenticationMethods methods)
      {
         acceptedMethods = allowedMethods & methods;
      }

      /// <summary>
      /// ORs all the entries before masking, so an empty array accepts None and acts like Reject.
      /// </summary>
      public void Accept(params AuthenticationMethods[] methods)
      {
         if (methods == null)
            throw new ArgumentNullException("methods");
         AuthenticationMethods combined = AuthenticationMethods.None;
         foreach (AuthenticationMethods method in methods)
            combined |= method;
         Accept(combined);
      }
   }

   public class AuthenticationEventArgs : AuthenticationBaseEventArgs
   {
      private String password;
      private SshPublicKey key;
      private ServerUser user;

      internal AuthenticationEventArgs(String name, EndPoint endPoint, String softwareIdentifier, ServerUserCollection userCollection, String userPassword, SshPublicKey publicKey) : base(name, endPoint, softwareIdentifier, userCollection)
      {
         Password = userPassword;
         Key = publicKey;
      }

      public String Password
      {
         get
         {
            return password;
         }
         private set
         {
            password = value;
         }
      }

      public SshPublicKey Key
      {
         get
         {
            return key;
         }
         private set
         {
            key = value;
         }
      }

      /// <summary>
      /// Stays null until Accept is called with a user; Accept(null) has the same effect as Reject.
      /// </summary>
      internal ServerUser User
      {
         get
         {
            return user;
         }
         private set
         {
            user = value;
         }
      }

      public void Accept(ServerUser user)
      {
         User = user;
      }

      public void Reject()
      {
         User = null;
      }
   }
}
