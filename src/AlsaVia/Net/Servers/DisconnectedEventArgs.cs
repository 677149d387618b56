/*
 * Reports the endpoint of a client that has disconnected, with its IP address when the endpoint is
 * IP-based.
 */
using System;
using System.Net;

namespace AlsaVia.Net.Servers
{
   public class DisconnectedEventArgs : EventArgs
   {
      private EndPoint clientEndPoint;

      internal DisconnectedEventArgs(EndPoint endPoint)
      {
         clientEndPoint = endPoint;
      }

      public IPAddress ClientAddress
      {
         get
         {
            // For an endpoint that is not an IPEndPoint this yields IPAddress.None rather than
            // null.
            var ipendPoint = clientEndPoint as IPEndPoint;
            if (ipendPoint == null)
               return IPAddress.None;
            return ipendPoint.Address;
         }
      }

      public EndPoint ClientEndPoint => clientEndPoint;
   }
}
