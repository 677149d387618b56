/*
 * Lets a connection handler see the client endpoint and set an accept flag, which starts out true.
 */
using System;
using System.Net;

namespace AlsaVia.Net.Servers
{
   public class ConnectingEventArgs : EventArgs
   {
      private readonly EndPoint clientEndPoint;
      private Boolean accept;

      internal ConnectingEventArgs(EndPoint endPoint)
      {
         clientEndPoint = endPoint;
         accept = true;
      }

      /// <summary>
      /// For an endpoint that is not an IPEndPoint this returns IPAddress.None rather than null.
      /// </summary>
      public IPAddress ClientAddress
      {
         get
         {
            var ipendPoint = clientEndPoint as IPEndPoint;
            if (ipendPoint == null)
               return IPAddress.None;
            return ipendPoint.Address;
         }
      }

      public EndPoint ClientEndPoint => clientEndPoint;

      /// <summary>
      /// Starts true in the constructor, so it stays true unless a handler changes it.
      /// </summary>
      public Boolean Accept
      {
         get
         {
            return accept;
         }
         set
         {
            accept = value;
         }
      }
   }
}
