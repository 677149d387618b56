/*
 * Serializes several search, status and inbox-rule objects into XML through a tree of element
 * writers, each an ElementWriter<T> bound to one element name and namespace. Every writer is
 * obtained through a static GetOrCreate that looks up NamespacedObjectRegistry by the key
 * namespace + "/" + name, and constructs and registers a new one on a miss. A WriteXml call opens
 * its own element only when ElementName is non-null, writes child values through ValueWriter or by
 * handing nested objects to the next writer down, and then closes the element. Children come out
 * in a fixed order. A null reference or a cleared Specified/Set flag leaves a child out instead of
 * writing it empty.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.ComponentModel;
using System.Xml.Serialization;


namespace AlsaVia.Exchange
{
	/// <summary>
	/// Writes a search preview response in a fixed order: the common response-message fields, then
	/// an optional list of searchable mailboxes, then an optional list of failed mailboxes.
	/// </summary>
	internal class SearchMailboxesResultWriter : ElementWriter<SearchPreviewResponse>
	{

		/// <summary>
		/// Created with a null element name for this writer's namespace, so under the ElementName
		/// checks these writers use it opens no wrapper element of its own.
		/// </summary>
		private ResponseMessageSerializer2 responseMessageSerializer;
		/// <summary>
		/// Looked up again from the registry inside the folder loop of WriteXml, so it carries
		/// nothing from one call to the next.
		/// </summary>
		private SearchableMailbox searchableMailbox;
		/// <summary>
		/// Looked up again from the registry inside the error loop of WriteXml, so it carries
		/// nothing from one call to the next.
		/// </summary>
		private FailedMailboxWriter failedMailboxWriter;

		/// <summary>
		/// Binds the response-message writer to the same namespace ns that this writer is created
		/// with.
		/// </summary>
		public SearchMailboxesResultWriter(string name, string ns) :
				base(name, ns)
		{
			this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, ns);
		}

		/// <summary>
		/// Returns the writer filed under ns + "/" + name; for ns "types" and name "Rule" the
		/// lookup key is "types/Rule". On a miss it constructs a writer and registers it, and later
		/// calls reuse that instance only if RegisterObject files it under the same key.
		/// </summary>
		public static SearchMailboxesResultWriter GetOrCreate(string name, string ns)
		{
			SearchMailboxesResultWriter adapter = NamespacedObjectRegistry.FindObject<SearchMailboxesResultWriter>(ns + "/" + name);
			if (adapter == null) {
				adapter = new SearchMailboxesResultWriter(name, ns);
				NamespacedObjectRegistry.RegisterObject(adapter);
			}
			return adapter;
		}

		/// <summary>
		/// value must be non-null, since its members are read with no check.
		/// </summary>
		public override void WriteXml(XmlWriter xmlWriter, SearchPreviewResponse value)
		{
			// With a null ElementName only the children are written, into whatever element the
			// caller has open; the matching check at the end keeps the start and end calls paired.
			if (this.ElementName != null)
			{
				// The prefix comes from XmlNamespaceRegistry for this writer's namespace, while
				// the nested list wrappers below use the literal prefixes "m" and "t".
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			
			// The response-message fields come first because the output element order follows the
			// call order.
			this.responseMessageSerializer.WriteContent(xmlWriter, value);
			// A null Folders leaves out the SearchableMailboxes wrapper entirely, while an empty
			// collection still writes an empty wrapper element.
			if ((value.Folders != null)) {
				// writing "SearchableMailboxes" element
				xmlWriter.WriteStartElement("m", "SearchableMailboxes", "http://schemas.microsoft.com/exchange/services/2006/messages");
				
				// The same writer is fetched with the same name and namespace on every pass, and
				// each entry goes through its WriteContent.
				foreach (MailboxFolderEntry item in value.Folders) {
					// writing "SearchableMailbox" element
					this.searchableMailbox = SearchableMailbox.GetOrCreate("SearchableMailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.searchableMailbox.WriteContent(xmlWriter, item);
				}
				
				// Closes SearchableMailboxes; without it FailedMailboxes and the outer end tag
				// would nest inside the list.
				xmlWriter.WriteEndElement();
			}
			// Follows the same rule as Folders: null omits FailedMailboxes, and an empty
			// collection writes an empty wrapper.
			if ((value.Errors != null)) {
				// writing "FailedMailboxes" element
				xmlWriter.WriteStartElement("m", "FailedMailboxes", "http://schemas.microsoft.com/exchange/services/2006/messages");
				
				// Each IndexError becomes one FailedMailbox element, in collection order.
				foreach (IndexError item1 in value.Errors) {
					// writing "FailedMailbox" element
					this.failedMailboxWriter = FailedMailboxWriter.GetOrCreate("FailedMailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.failedMailboxWriter.WriteXml(xmlWriter, item1);
				}
				
				xmlWriter.WriteEndElement();
			}
			// Closes the wrapper only when the opening check above actually wrote one.
			if (this.ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
	
	
	/// <summary>
	/// Writes a search preview status response: the common response-message fields, then at most
	/// one MailboxStatisticsSearchResult child built from Status.
	/// </summary>
	internal class MailboxStatisticsResponseWriter : ElementWriter<SearchPreviewStatusResponse>
	{

		/// <summary>
		/// Bound at construction to this writer's namespace, with a null element name.
		/// </summary>
		private ResponseMessageSerializer2 responseMessageSerializer;
		/// <summary>
		/// Fetched from the registry each time Status is present.
		/// </summary>
		private MailboxStatisticsSearchResultWriter mailboxStatisticsSearchResultWriter;

		public MailboxStatisticsResponseWriter(string name, string ns) :
				base(name, ns)
		{
			this.responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate(null, ns);
		}

		/// <summary>
		/// Uses the same registry pattern as the other writers: key ns + "/" + name, constructing
		/// and registering a writer on a miss.
		/// </summary>
		public static MailboxStatisticsResponseWriter GetOrCreate(string name, string ns)
		{
			MailboxStatisticsResponseWriter adapter = NamespacedObjectRegistry.FindObject<MailboxStatisticsResponseWriter>(ns + "/" + name);
			if (adapter == null) {
				adapter = new MailboxStatisticsResponseWriter(name, ns);
				NamespacedObjectRegistry.RegisterObject(adapter);
			}
			return adapter;
		}

		public override void WriteXml(XmlWriter xmlWriter, SearchPreviewStatusResponse value)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			
			this.responseMessageSerializer.WriteContent(xmlWriter, value);
			// When Status is null only the response-message fields are written. The nested result
			// is registered in the messages namespace, not the types namespace that most nested
			// writers here use.
			if ((value.Status != null)) {
				// writing "MailboxStatisticsSearchResult" element
				this.mailboxStatisticsSearchResultWriter = MailboxStatisticsSearchResultWriter.GetOrCreate("MailboxStatisticsSearchResult", "http://schemas.microsoft.com/exchange/services/2006/messages");
				this.mailboxStatisticsSearchResultWriter.WriteXml(xmlWriter, value.Status);
			}
			if (this.ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
	
	
	/// <summary>
	/// Writes one status result as up to two children: a UserMailbox from Progress and a
	/// KeywordStatisticsSearchResult from Source, each left out when null.
	/// </summary>
	internal class MailboxStatisticsSearchResultWriter : ElementWriter<SearchPreviewStatus>
	{

		/// <summary>
		/// Refreshed from the registry whenever Progress is present.
		/// </summary>
		private UserMailboxWriter userMailboxWriter;
		/// <summary>
		/// Refreshed from the registry whenever Source is present.
		/// </summary>
		private KeywordStat keywordStat;

		public MailboxStatisticsSearchResultWriter(string name, string ns) :
				base(name, ns)
		{
		}

		public static MailboxStatisticsSearchResultWriter GetOrCreate(string name, string ns)
		{
			MailboxStatisticsSearchResultWriter adapter = NamespacedObjectRegistry.FindObject<MailboxStatisticsSearchResultWriter>(ns + "/" + name);
			if (adapter == null) {
				adapter = new MailboxStatisticsSearchResultWriter(name, ns);
				NamespacedObjectRegistry.RegisterObject(adapter);
			}
			return adapter;
		}

		/// <summary>
		/// If Progress and Source are both null and ElementName is non-null, the output is an empty
		/// element.
		/// </summary>
		public override void WriteXml(XmlWriter xmlWriter, SearchPreviewStatus value)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			
			// UserMailbox is written before the keyword statistics, and swapping these blocks
			// swaps their order in the output.
			if ((value.Progress != null)) {
				// writing "UserMailbox" element
				this.userMailboxWriter = UserMailboxWriter.GetOrCreate("UserMailbox", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.userMailboxWriter.WriteXml(xmlWriter, value.Progress);
			}
			// Source goes through WriteContent on the looked-up writer, while Progress above goes
			// through WriteXml.
			if ((value.Source != null)) {
				// writing "KeywordStatisticsSearchResult" element
				this.keywordStat = KeywordStat.GetOrCreate("KeywordStatisticsSearchResult", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.keywordStat.WriteContent(xmlWriter, value.Source);
			}
			if (this.ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
	
	
	/// <summary>
	/// Writes a two-field record as the children Id and IsArchive.
	/// </summary>
	internal class UserMailboxWriter : ElementWriter<SearchProgress>
	{

		public UserMailboxWriter(string name, string ns) :
				base(name, ns)
		{
		}

		public static UserMailboxWriter GetOrCreate(string name, string ns)
		{
			UserMailboxWriter adapter = NamespacedObjectRegistry.FindObject<UserMailboxWriter>(ns + "/" + name);
			if (adapter == null) {
				adapter = new UserMailboxWriter(name, ns);
				NamespacedObjectRegistry.RegisterObject(adapter);
			}
			return adapter;
		}

		/// <summary>
		/// Both children are written with no presence check and with WriteOptions.NameOnly, where
		/// the other writers in this file pass WriteOptions.Default2.
		/// </summary>
		public override void WriteXml(XmlWriter xmlWriter, SearchProgress value)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			// writing "Id" element
			ValueWriter.WriteString(xmlWriter, value.State, "Id", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			// writing "IsArchive" element
			ValueWriter.WriteBoolean(xmlWriter, value.IsComplete, "IsArchive", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.NameOnly);
			if (this.ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
	
	
	/// <summary>
	/// Writes one rule operation error: an OperationIndex integer, then an optional
	/// ValidationErrors list with one Error element per RuleError.
	/// </summary>
	internal class RuleOperationErrorWriter : ElementWriter<RuleSet2>
	{

		/// <summary>
		/// Fetched from the registry on each pass of the error loop.
		/// </summary>
		private ValidationErrorWriter validationErrorWriter;

		public RuleOperationErrorWriter(string name, string ns) :
				base(name, ns)
		{
		}

		public static RuleOperationErrorWriter GetOrCreate(string name, string ns)
		{
			RuleOperationErrorWriter adapter = NamespacedObjectRegistry.FindObject<RuleOperationErrorWriter>(ns + "/" + name);
			if (adapter == null) {
				adapter = new RuleOperationErrorWriter(name, ns);
				NamespacedObjectRegistry.RegisterObject(adapter);
			}
			return adapter;
		}

		/// <summary>
		/// OperationIndex is always written with no condition, so only the error list can be left
		/// out.
		/// </summary>
		public override void WriteXml(XmlWriter xmlWriter, RuleSet2 value)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			
			ValueWriter.WriteInt(xmlWriter, value.Index, "OperationIndex", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// A null Errors leaves out ValidationErrors, and an empty collection writes an empty
			// one. The list wrapper has no writer of its own, so it is opened and closed here.
			if ((value.Errors != null)) {
				xmlWriter.WriteStartElement("t", "ValidationErrors", "http://schemas.microsoft.com/exchange/services/2006/types");
				
				// Each error goes to the ValidationErrorWriter registered as Error in the types
				// namespace, which writes its own Error wrapper.
				foreach (RuleError item in value.Errors) {
					// writing "Error" element
					this.validationErrorWriter = ValidationErrorWriter.GetOrCreate("Error", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.validationErrorWriter.WriteXml(xmlWriter, item);
				}
				
				xmlWriter.WriteEndElement();
			}
			if (this.ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
	
	
	/// <summary>
	/// Writes one validation error as four children in a fixed order: FieldURI, ErrorCode,
	/// ErrorMessage and FieldValue.
	/// </summary>
	internal class ValidationErrorWriter : ElementWriter<RuleError>
	{

		public ValidationErrorWriter(string name, string ns) :
				base(name, ns)
		{
		}

		public static ValidationErrorWriter GetOrCreate(string name, string ns)
		{
			ValidationErrorWriter adapter = NamespacedObjectRegistry.FindObject<ValidationErrorWriter>(ns + "/" + name);
			if (adapter == null) {
				adapter = new ValidationErrorWriter(name, ns);
				NamespacedObjectRegistry.RegisterObject(adapter);
			}
			return adapter;
		}

		/// <summary>
		/// None of the four children is guarded here, so whether a null Message or Value produces
		/// an element is decided by ValueWriter.WriteString with WriteOptions.Default2.
		/// </summary>
		public override void WriteXml(XmlWriter xmlWriter, RuleError value)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			
			// writing "FieldURI" element
			ValueWriter.WriteEnum(xmlWriter, value.FieldUri, "FieldURI", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// writing "ErrorCode" element
			ValueWriter.WriteEnum(xmlWriter, value.ErrorCode, "ErrorCode", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// writing "ErrorMessage" element
			ValueWriter.WriteString(xmlWriter, value.Message, "ErrorMessage", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// writing "FieldValue" element
			ValueWriter.WriteString(xmlWriter, value.Value, "FieldValue", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (this.ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
	
	
	/// <summary>
	/// Writes one inbox rule: four identity and state children, two booleans gated by flags on the
	/// rule, and then optional nested predicate and action elements.
	/// </summary>
	internal class RuleWriter : ElementWriter<InboxRule>
	{

		/// <summary>
		/// Shared by two nested blocks; each block fetches the writer filed under its own element
		/// name, so the field holds whichever was fetched last.
		/// </summary>
		private RulePredicatesWriter rulePredicatesWriter;
		/// <summary>
		/// Filled only when the actions block runs, from RuleActionsWriter.Create.
		/// </summary>
		private RuleActionsWriter ruleActionsWriter;

		public RuleWriter(string name, string ns) :
				base(name, ns)
		{
		}

		public static RuleWriter GetOrCreate(string name, string ns)
		{
			RuleWriter adapter = NamespacedObjectRegistry.FindObject<RuleWriter>(ns + "/" + name);
			if (adapter == null) {
				adapter = new RuleWriter(name, ns);
				NamespacedObjectRegistry.RegisterObject(adapter);
			}
			return adapter;
		}

		/// <summary>
		/// The first four children are written with no check; every child after them depends on a
		/// flag or a null test on value.
		/// </summary>
		public override void WriteXml(XmlWriter xmlWriter, InboxRule value)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			
			// writing "RuleId" element
			ValueWriter.WriteString(xmlWriter, value.Name, "RuleId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// writing "DisplayName" element
			ValueWriter.WriteString(xmlWriter, value.Id, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// writing "Priority" element
			ValueWriter.WriteInt(xmlWriter, value.Priority, "Priority", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			// writing "IsEnabled" element
			ValueWriter.WriteBoolean(xmlWriter, value.IsEnabled, "IsEnabled", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			if (value.IsActionsSet) {
				// writing "IsNotSupported" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsConditionsSet, "IsNotSupported", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsStopProcessing) {
				// writing "IsInError" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsExceptionsSet, "IsInError", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// One RulePredicatesWriter class serves two element names because the registry key
			// includes the name, which gives one instance per element name.
			if ((value.Conditions != null)) {
				// writing "Conditions" element
				this.rulePredicatesWriter = RulePredicatesWriter.GetOrCreate("Conditions", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.rulePredicatesWriter.WriteXml(xmlWriter, value.Conditions);
			}
			if ((value.Actions != null)) {
				// writing "Exceptions" element
				this.rulePredicatesWriter = RulePredicatesWriter.GetOrCreate("Exceptions", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.rulePredicatesWriter.WriteXml(xmlWriter, value.Actions);
			}
			if ((value.Exceptions != null)) {
				// writing "Actions" element
				this.ruleActionsWriter = RuleActionsWriter.Create("Actions", "http://schemas.microsoft.com/exchange/services/2006/types");
				// This is the only nested writer in this file obtained through Create rather than
				// a GetOrCreate registry lookup.
				this.ruleActionsWriter.WriteXml(xmlWriter, value.Exceptions);
			}
			if (this.ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
	
	
	/// <summary>
	/// Writes a rule condition set. Each string list becomes a wrapper with one String child per
	/// entry, and each scalar is written only when its Specified flag is set. Address lists and
	/// size and date ranges are passed to MailboxSerializer, SizeRangeWriter and DateRangeWriter.
	/// </summary>
	internal class RulePredicatesWriter : ElementWriter<RuleConditions>
	{

		/// <summary>
		/// Fetched under the name Address for both FromAddresses and SentToAddresses, so both lists
		/// use one registered instance.
		/// </summary>
		private MailboxSerializer mailboxSerializer;
		/// <summary>
		/// Fetched only when WithinDateRange is non-null.
		/// </summary>
		private DateRangeWriter dateRangeWriter;
		/// <summary>
		/// Fetched only when WithinSizeRange is non-null.
		/// </summary>
		private SizeRangeWriter sizeRangeWriter;

		public RulePredicatesWriter(string name, string ns) :
				base(name, ns)
		{
		}

		public static RulePredicatesWriter GetOrCreate(string name, string ns)
		{
			RulePredicatesWriter adapter = NamespacedObjectRegistry.FindObject<RulePredicatesWriter>(ns + "/" + name);
			if (adapter == null) {
				adapter = new RulePredicatesWriter(name, ns);
				NamespacedObjectRegistry.RegisterObject(adapter);
			}
			return adapter;
		}

		/// <summary>
		/// Every child is optional, so an all-empty condition set with a non-null ElementName
		/// writes an empty element. The blocks run in a fixed order, and that order is the order of
		/// the children in the output.
		/// </summary>
		public override void WriteXml(XmlWriter xmlWriter, RuleConditions value)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			
			// Every string list below follows this pattern: null leaves out the wrapper, an empty
			// list writes an empty wrapper, and otherwise each entry becomes a String element in
			// list order. For example, two Categories entries produce one Categories element
			// holding two String children.
			if ((value.Categories != null)) {
				// writing "Categories" element
				xmlWriter.WriteStartElement("t", "Categories", "http://schemas.microsoft.com/exchange/services/2006/types");
				
				foreach (string item in value.Categories) {
					// writing "String" element
					ValueWriter.WriteString(xmlWriter, item, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				
				xmlWriter.WriteEndElement();
			}
			if ((value.ContainsBodyStrings != null))
			{
				// writing "ContainsBodyStrings" element
				xmlWriter.WriteStartElement("t", "ContainsBodyStrings", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string item1 in value.ContainsBodyStrings) {
					// writing "String" element
					ValueWriter.WriteString(xmlWriter, item1, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				xmlWriter.WriteEndElement();
			}
			if ((value.ContainsHeaderStrings != null)) {
				// writing "ContainsHeaderStrings" element
				xmlWriter.WriteStartElement("t", "ContainsHeaderStrings", "http://schemas.microsoft.com/exchange/services/2006/types");
				
				foreach (string item2 in value.ContainsHeaderStrings) {
					// writing "String" element
					ValueWriter.WriteString(xmlWriter, item2, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				
				xmlWriter.WriteEndElement();
			}
		    
			if ((value.ContainsRecipientStrings != null))
			{
				// writing "ContainsRecipientStrings" element
				xmlWriter.WriteStartElement("t", "ContainsRecipientStrings", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string item3 in value.ContainsRecipientStrings) {
					// writing "String" element
					ValueWriter.WriteString(xmlWriter, item3, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				xmlWriter.WriteEndElement();
			}
			if ((value.ContainsSenderStrings != null))
			{
				// writing "ContainsSenderStrings" element
				xmlWriter.WriteStartElement("t", "ContainsSenderStrings", "http://schemas.microsoft.com/exchange/services/2006/types");
				foreach (string item4 in value.ContainsSenderStrings) {
					// writing "String" element
					ValueWriter.WriteString(xmlWriter, item4, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				xmlWriter.WriteEndElement();
			}
			if ((value.ContainsSubjectOrBodyStrings != null)) {
				// writing "ContainsSubjectOrBodyStrings" element
				xmlWriter.WriteStartElement("t", "ContainsSubjectOrBodyStrings", "http://schemas.microsoft.com/exchange/services/2006/types");
				
				foreach (string item5 in value.ContainsSubjectOrBodyStrings) {
					// writing "String" element
					ValueWriter.WriteString(xmlWriter, item5, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				
				xmlWriter.WriteEndElement();
			}
			if ((value.ContainsSubjectStrings != null)) {
				// writing "ContainsSubjectStrings" element
				xmlWriter.WriteStartElement("t", "ContainsSubjectStrings", "http://schemas.microsoft.com/exchange/services/2006/types");
				
				foreach (string item6 in value.ContainsSubjectStrings) {
					// writing "String" element
					ValueWriter.WriteString(xmlWriter, item6, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				
				xmlWriter.WriteEndElement();
			}
			// This and every other enum or boolean predicate is gated by its Specified flag, not a
			// null test, so a false flag leaves the element out whatever the value holds.
			if (value.FlaggedForActionSpecified) {
				// writing "FlaggedForAction" element
				ValueWriter.WriteEnum(xmlWriter, value.FlaggedForAction, "FlaggedForAction", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// Addresses are written as Address elements by MailboxSerializer, not as String
			// elements like the other lists.
			if ((value.FromAddresses != null)) {
				// writing "FromAddresses" element
				xmlWriter.WriteStartElement("t", "FromAddresses", "http://schemas.microsoft.com/exchange/services/2006/types");
				
				foreach (MailboxAddress item7 in value.FromAddresses) {
					// writing "Address" element
					this.mailboxSerializer = MailboxSerializer.GetOrCreate("Address", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.mailboxSerializer.WriteXml(xmlWriter, item7);
				}
				
				xmlWriter.WriteEndElement();
			}
			if ((value.FromConnectedAccounts != null)) {
				// writing "FromConnectedAccounts" element
				xmlWriter.WriteStartElement("t", "FromConnectedAccounts", "http://schemas.microsoft.com/exchange/services/2006/types");
				
				foreach (string item8 in value.FromConnectedAccounts) {
					// writing "String" element
					ValueWriter.WriteString(xmlWriter, item8, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				
				xmlWriter.WriteEndElement();
			}
			if (value.HasAttachmentsSpecified)
			{
				// writing "HasAttachments" element
				ValueWriter.WriteBoolean(xmlWriter, value.HasAttachments, "HasAttachments", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.ImportanceSpecified) {
				// writing "Importance" element
				ValueWriter.WriteEnum(xmlWriter, value.Importance, "Importance", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsApprovalRequestSpecified)
			{
				// writing "IsApprovalRequest" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsApprovalRequest, "IsApprovalRequest", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsAutomaticForwardSpecified)
			{
				// writing "IsAutomaticForward" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsAutomaticForward, "IsAutomaticForward", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsAutomaticReplySpecified)
			{
				// writing "IsAutomaticReply" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsAutomaticReply, "IsAutomaticReply", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsEncryptedSpecified)
			{
				// writing "IsEncrypted" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsEncrypted, "IsEncrypted", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsMeetingRequestSpecified)
			{
				// writing "IsMeetingRequest" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsMeetingRequest, "IsMeetingRequest", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsMeetingResponseSpecified)
			{
				// writing "IsMeetingResponse" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsMeetingResponse, "IsMeetingResponse", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsNDRSpecified)
			{
				// writing "IsNDR" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsNDR, "IsNDR", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsPermissionControlledSpecified)
			{
				// writing "IsPermissionControlled" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsPermissionControlled, "IsPermissionControlled", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsReadReceiptSpecified)
			{
				// writing "IsReadReceipt" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsReadReceipt, "IsReadReceipt", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsSignedSpecified)
			{
				// writing "IsSigned" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsSigned, "IsSigned", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsVoicemailSpecified)
			{
				// writing "IsVoicemail" element
				ValueWriter.WriteBoolean(xmlWriter, value.IsVoicemail, "IsVoicemail", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if ((value.ItemClasses != null)) {
				// writing "ItemClasses" element
				xmlWriter.WriteStartElement("t", "ItemClasses", "http://schemas.microsoft.com/exchange/services/2006/types");
				
				foreach (string item9 in value.ItemClasses) {
					// writing "String" element
					ValueWriter.WriteString(xmlWriter, item9, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				
				xmlWriter.WriteEndElement();
			}
			if ((value.MessageClassifications != null)) {
				// writing "MessageClassifications" element
				xmlWriter.WriteStartElement("t", "MessageClassifications", "http://schemas.microsoft.com/exchange/services/2006/types");
				
				foreach (string item10 in value.MessageClassifications) {
					// writing "String" element
					ValueWriter.WriteString(xmlWriter, item10, "String", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
				}
				
				xmlWriter.WriteEndElement();
			}
			if (value.NotSentToMeSpecified)
			{
				// writing "NotSentToMe" element
				ValueWriter.WriteBoolean(xmlWriter, value.NotSentToMe, "NotSentToMe", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.SentCcMeSpecified)
			{
				// writing "SentCcMe" element
				ValueWriter.WriteBoolean(xmlWriter, value.SentCcMe, "SentCcMe", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.SentOnlyToMeSpecified)
			{
				// writing "SentOnlyToMe" element
				ValueWriter.WriteBoolean(xmlWriter, value.SentOnlyToMe, "SentOnlyToMe", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if ((value.SentToAddresses != null)) {
				// writing "SentToAddresses" element
				xmlWriter.WriteStartElement("t", "SentToAddresses", "http://schemas.microsoft.com/exchange/services/2006/types");
				
				foreach (MailboxAddress item11 in value.SentToAddresses) {
					// writing "Address" element
					this.mailboxSerializer = MailboxSerializer.GetOrCreate("Address", "http://schemas.microsoft.com/exchange/services/2006/types");
					this.mailboxSerializer.WriteXml(xmlWriter, item11);
				}
				
				xmlWriter.WriteEndElement();
			}
			if (value.SentToMeSpecified) {
				// writing "SentToMe" element
				ValueWriter.WriteBoolean(xmlWriter, value.SentToMe, "SentToMe", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.SentToOrCcMeSpecified)
			{
				// writing "SentToOrCcMe" element
				ValueWriter.WriteBoolean(xmlWriter, value.SentToOrCcMe, "SentToOrCcMe", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.SensitivitySpecified) {
				// writing "Sensitivity" element
				ValueWriter.WriteEnum(xmlWriter, value.Sensitivity, "Sensitivity", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			// A null range leaves the element out; the nested writer is registered as
			// WithinDateRange in the types namespace.
			if ((value.WithinDateRange != null)) {
				// writing "WithinDateRange" element
				this.dateRangeWriter = DateRangeWriter.GetOrCreate("WithinDateRange", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.dateRangeWriter.WriteXml(xmlWriter, value.WithinDateRange);
			}
			if ((value.WithinSizeRange != null)) {
				// writing "WithinSizeRange" element
				this.sizeRangeWriter = SizeRangeWriter.GetOrCreate("WithinSizeRange", "http://schemas.microsoft.com/exchange/services/2006/types");
				this.sizeRangeWriter.WriteXml(xmlWriter, value.WithinSizeRange);
			}
			if (this.ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
	
	
	/// <summary>
	/// Writes a range of two optional date-times as StartDateTime and EndDateTime.
	/// </summary>
	internal class DateRangeWriter : ElementWriter<TimeSpanRecord>
	{

		public DateRangeWriter(string name, string ns) :
				base(name, ns)
		{
		}

		public static DateRangeWriter GetOrCreate(string name, string ns)
		{
			DateRangeWriter adapter = NamespacedObjectRegistry.FindObject<DateRangeWriter>(ns + "/" + name);
			if (adapter == null) {
				adapter = new DateRangeWriter(name, ns);
				NamespacedObjectRegistry.RegisterObject(adapter);
			}
			return adapter;
		}

		public override void WriteXml(XmlWriter xmlWriter, TimeSpanRecord value)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			
			// Each bound is written only when its Set flag is true; for example, IsStartSet true
			// and IsEndSet false writes only StartDateTime. The order of the two bounds is not
			// checked here.
			if (value.IsStartSet) {
				// writing "StartDateTime" element
				ValueWriter.WriteDateTime(xmlWriter, value.StartTime, "StartDateTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsEndSet) {
				// writing "EndDateTime" element
				ValueWriter.WriteDateTime(xmlWriter, value.EndTime, "EndDateTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (this.ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
	
	
	/// <summary>
	/// Writes a range of two optional integers as MinimumSize and MaximumSize.
	/// </summary>
	internal class SizeRangeWriter : ElementWriter<IntRangeRecord>
	{

		public SizeRangeWriter(string name, string ns) :
				base(name, ns)
		{
		}

		public static SizeRangeWriter GetOrCreate(string name, string ns)
		{
			SizeRangeWriter adapter = NamespacedObjectRegistry.FindObject<SizeRangeWriter>(ns + "/" + name);
			if (adapter == null) {
				adapter = new SizeRangeWriter(name, ns);
				NamespacedObjectRegistry.RegisterObject(adapter);
			}
			return adapter;
		}

		public override void WriteXml(XmlWriter xmlWriter, IntRangeRecord value)
		{
			if (this.ElementName != null)
			{
				xmlWriter.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
			}
			
			// Gated the same way as DateRangeWriter: IsMinimumSet true with Minimum 1024 and
			// IsMaximumSet false writes only MinimumSize holding 1024. Nothing here checks that
			// Minimum is at most Maximum.
			if (value.IsMinimumSet) {
				// writing "MinimumSize" element
				ValueWriter.WriteInt(xmlWriter, value.Minimum, "MinimumSize", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (value.IsMaximumSet) {
				// writing "MaximumSize" element
				ValueWriter.WriteInt(xmlWriter, value.Maximum, "MaximumSize", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
			}
			if (this.ElementName != null) {
				xmlWriter.WriteEndElement();
			}
		}
	}
}
