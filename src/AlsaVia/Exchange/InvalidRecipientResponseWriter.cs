/*
 * Writes an InvalidRecipientResponseCodeType as XML text through XmlWriter.WriteValue. Each of the
 * five listed members maps to a string identical to its name. Any other value throws
 * ArgumentOutOfRangeException before anything is written.
 */
using System;
using System.Xml;

namespace AlsaVia.Exchange
{
    internal class InvalidRecipientResponseWriter
    {
        /// <summary>
        /// Emits only text at the writer's current position and opens no element or attribute
        /// itself.
        /// </summary>
        public static void WriteInvalidRecipientResponseCode(XmlWriter writer, InvalidRecipientResponseCodeType value)
        {
            // OtherError is an ordinary case and writes "OtherError". It does not absorb unknown
            // values, which still fall to the default branch and throw.
            switch (value)
            {
                case InvalidRecipientResponseCodeType.OtherError:
                    writer.WriteValue("OtherError");
                    return;
                case InvalidRecipientResponseCodeType.RecipientOrganizationNotFederated:
                    writer.WriteValue("RecipientOrganizationNotFederated");
                    return;
                case InvalidRecipientResponseCodeType.CannotObtainTokenFromSTS:
                    writer.WriteValue("CannotObtainTokenFromSTS");
                    return;
                case InvalidRecipientResponseCodeType.SystemPolicyBlocksSharingWithThisRecipient:
                    writer.WriteValue("SystemPolicyBlocksSharingWithThisRecipient");
                    return;
                case InvalidRecipientResponseCodeType.RecipientOrganizationFederatedWithUnknownTokenIssuer:
                    writer.WriteValue("RecipientOrganizationFederatedWithUnknownTokenIssuer");
                    return;
                default:
                    // The throw precedes any write, so a rejected code leaves the output
                    // unchanged.
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
