/*
 * Writes two rule-related responses, each made of the common response-message fields followed by
 * an optional list. Operation-error entries go to RuleOperationErrorWriter and inbox-rule entries
 * to RuleWriter. Both top-level writers come from the same registry-backed GetOrCreate pattern and
 * open their own element only when ElementName is non-null.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes a rule operation response: the response-message fields, then an optional
	/// RuleOperationErrors list.
	/// </summary>
	internal class RuleOperationErrorsWriter : ElementWriter<RuleResponse>
	{

		private ResponseMessageSerializer2 responseMessageSerializer;
		private RuleOperationErrorWriter ruleOperationErrorWriter;

		public RuleOperationErrorsWriter(string name, string ns) :
				base(name, ns)
		{
			this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, ns);
		}

		public static RuleOperationErrorsWriter GetOrCreate(string name, string ns)
		{
			RuleOperationErrorsWriter adapter = NamespacedObjectRegistry.FindObject<RuleOperationErrorsWriter>(ns + "/" + name);
			if (adapter == null) {
				adapter = new RuleOperationErrorsWriter(name, ns);
				NamespacedObjectRegistry.RegisterObject(adapter);
			}
			return adapter;
		}

		public override void WriteXml(XmlWriter xmlWriter, RuleResponse value)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			
			this.responseMessageSerializer.WriteContent(xmlWriter, value);
			
			// writing "RuleOperationErrors" element
			if (value.Rules != null) {
				// Reached only when Rules is non-null; an empty list still writes an empty
				// RuleOperationErrors element.
				xmlWriter.WriteStartElement("m", "RuleOperationErrors", "http://schemas.microsoft.com/exchange/services/2006/messages");
				
				foreach (RuleSet2 item in value.Rules) {
					// writing "RuleOperationError" element
					this.ruleOperationErrorWriter = RuleOperationErrorWriter.GetOrCreate("RuleOperationError", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.ruleOperationErrorWriter.WriteXml(xmlWriter, item);
				}
				
				xmlWriter.WriteEndElement();
			}
			
			if (this.ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
	
	
	/// <summary>
	/// Writes an inbox rules response: the response-message fields, an optional flag-gated boolean,
	/// and then an optional InboxRules list of Rule elements.
	/// </summary>
	internal class InboxRulesResponseWriter : ElementWriter<RuleListResponse>
	{

		private ResponseMessageSerializer2 responseMessageSerializer;
		private RuleWriter ruleWriter;

		public InboxRulesResponseWriter(string name, string ns) :
				base(name, ns)
		{
			this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, ns);
		}

		public static InboxRulesResponseWriter GetOrCreate(string name, string ns)
		{
			InboxRulesResponseWriter adapter = NamespacedObjectRegistry.FindObject<InboxRulesResponseWriter>(ns + "/" + name);
			if (adapter == null) {
				adapter = new InboxRulesResponseWriter(name, ns);
				NamespacedObjectRegistry.RegisterObject(adapter);
			}
			return adapter;
		}

		public override void WriteXml(XmlWriter xmlWriter, RuleListResponse value)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			
			this.responseMessageSerializer.WriteContent(xmlWriter, value);
			
			// writing "OutlookRuleBlobExists" element
			if (value.IsComplete)
			{
				ValueWriter.WriteBoolean(xmlWriter, value.IsTruncated, "OutlookRuleBlobExists", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
			}
			
			// writing "InboxRules" element
			if (value.Rules != null) {
				// Each rule goes to the RuleWriter registered as Rule in the types namespace,
				// which opens and closes its own Rule element inside this list.
				xmlWriter.WriteStartElement("m", "InboxRules", "http://schemas.microsoft.com/exchange/services/2006/messages");
				
				foreach (InboxRule item in value.Rules) {
					// writing "Rule" element
					this.ruleWriter = RuleWriter.GetOrCreate("Rule", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.ruleWriter.WriteXml(xmlWriter, item);
				}
				
				xmlWriter.WriteEndElement();
			}
			
			if (this.ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
