/*
 * Ties a ClientExtension to an action id and a string payload; the references start null.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class ClientExtensionAction
    {
        public ClientExtension                              Extension;
        public SetClientExtensionActionIdType ActionId;
        public string Payload;
    }
}
