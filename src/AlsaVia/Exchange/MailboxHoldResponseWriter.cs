/*
 * Writes a HoldResponse in two steps. First the common response-message content goes through a
 * shared ResponseMessageSerializer2. Then, when HoldInfo is present, MailboxHoldResultWriter
 * writes a MailboxHoldResult element in the messages namespace. A null element name drops the
 * outer element, and GetOrCreate keeps one registered instance per namespace and element name.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class MailboxHoldResponseWriter : ElementWriter<HoldResponse>
	{
		ResponseMessageSerializer2 responseWriter;
		MailboxHoldResultWriter holdResultWriter;
		
		public MailboxHoldResponseWriter(String elementName, String xmlNamespace) : base(elementName, xmlNamespace)
		{
			this.responseWriter = ResponseMessageSerializer2.GetOrCreate(null, xmlNamespace);
		}
		
		public static MailboxHoldResponseWriter GetOrCreate(String elementName, String xmlNamespace)
		{
			MailboxHoldResponseWriter instance = NamespacedObjectRegistry.FindObject<MailboxHoldResponseWriter>(xmlNamespace + "/" + elementName);
            if (instance == null)
            {
            	instance  = new MailboxHoldResponseWriter(elementName, xmlNamespace);
            	NamespacedObjectRegistry.RegisterObject(instance);
            }
            return instance;
		}
		
		public override void WriteXml(XmlWriter writer, HoldResponse response)
        {
            if (base.ElementName != null)
            {
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(base.XmlNamespace), base.ElementName, base.XmlNamespace);
            }
            // The shared response content is written first, ahead of MailboxHoldResult, and is
            // handed the whole response object.
            this.responseWriter.WriteContent(writer, response);
            // A null HoldInfo leaves the result element out entirely.
            if (response.HoldInfo != null)
            {
                this.holdResultWriter = MailboxHoldResultWriter.GetOrCreate("MailboxHoldResult", "http://schemas.microsoft.com/exchange/services/2006/messages");
                this.holdResultWriter.WriteXml(writer, response.HoldInfo);
            }
            if (base.ElementName != null)
            {
                writer.WriteEndElement();
            }
        }
	}
}
