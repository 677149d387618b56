/*
 * Reads one item element from an XmlReader into an existing ItemBase by walking its child elements
 * and switching on each local name. For a text child, the reader steps onto the following node and
 * the value is either stored as a string or converted through Convert or a choices parser; most
 * converted values also set a second boolean to true. A complex child is handed as a subtree to a
 * nested reader fetched by element name, and a list-like child is gathered into an array.
 * Instances come from GetInstance, which checks ElementObjectRegistry first, so reads under one
 * name can share an instance and its reader fields. ExtendedProperty entries accumulate in a
 * working list that is written back to item.Properties once the loop ends.
 */
namespace AlsaVia.Exchange { 

internal class ItemInfoDeserializer : ElementReader<ItemBase> {
/// <summary>
/// Nested reader caches. Each field is reassigned from its own lookup just before it is used, so a
/// value left over from an earlier call or element never decides which reader runs. Several fields
/// serve more than one element: bodyReader handles Body, UniqueBody, NormalizedBody and TextBody,
/// and itemIdReader handles ItemId and ConversationId.
/// </summary>
private TextBodyReader textBodyReader;
private ItemIdReader itemIdReader;
private FolderIdParser folderIdParser;
private BodyReader bodyReader;
private ItemTypeReader itemTypeReader;
private ContactPhotoReader contactPhotoReader;
private HeaderReader2 headerReader2;
private CalendarExtendedFieldReader calendarExtendedFieldReader;
private ReplyAllReader replyAllReader;
private ItemPropertyReader itemPropertyReader;
private CopyItemReader copyItemReader;
private ContactGroupReader contactGroupReader;
private ContactListReader contactListReader;
private CalendarItemReader calendarItemReader;
private MessageReader2 messageReader2;
private DraftItemReader draftItemReader;
private ResponseReader2 responseReader2;
private ExtensionReader extensionReader;
private DeleteItemReader deleteItemReader;
private ContactExtendedFieldReader contactExtendedFieldReader;
private ExtendedPropertyReader extendedPropertyReader;
private PermissionSetReader permissionSetReader;
private FlagReader flagReader;
private ContactEntitiesReader contactEntitiesReader;
private ExplicitValueReader explicitValueReader;
private RightsManagementTemplateReader rightsManagementTemplateReader;


/// <summary>
/// Returns the registered deserializer for elementName when ElementObjectRegistry.FindElement finds
/// one. On a null result it constructs a new one and registers it, so later lookups under the same
/// name can reuse that instance instead of building another.
/// </summary>
public static ItemInfoDeserializer GetInstance(string elementName)
{
ItemInfoDeserializer ser = ElementObjectRegistry.FindElement<ItemInfoDeserializer>(elementName);
if (ser == null) 
	{ ser = new ItemInfoDeserializer(elementName); ElementObjectRegistry.RegisterElement(ser); }
return ser;
}


/// <summary>
/// Only passes the element name to the base reader. Direct construction does not register the
/// instance; GetInstance is the path that also registers it.
/// </summary>
public ItemInfoDeserializer(string sNameSpc) : base(sNameSpc) {}
	
/// <summary>
/// Fills the supplied item in place and returns nothing. Child names with no case fall through the
/// switch and are skipped. When a child repeats, a later scalar or array value replaces the earlier
/// one, except ExtendedProperty, which appends.
/// </summary>
public override void ReadContent(System.Xml.XmlReader reader, ItemBase item)
{
if (ReadUntilElement(reader)) { AdvanceReader(reader); }
System.Collections.Generic.List<RuleCondition> propertyList;
// Starts from a copy of any existing properties, so ExtendedProperty elements add to them rather
// than replace them. A null Properties starts an empty list; if no ExtendedProperty appears,
// item.Properties still ends as an empty array, not null.
if (item.Properties == null) {
	propertyList = new System.Collections.Generic.List<RuleCondition>();
} else {
	propertyList = new System.Collections.Generic.List<RuleCondition>(item.Properties);
}


do {
// Both element and attribute nodes are matched by LocalName, so a namespace prefix plays no part
// in choosing the case.
if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.Attribute) {
switch (reader.LocalName) {

case "MimeContent":
{
textBodyReader = TextBodyReader.GetOrCreate("MimeContent");
item.ItemId = textBodyReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "MimeContent");
}break;
	
case "ItemId":
{
itemIdReader = ItemIdReader.GetInstance("ItemId");
item.Sender = itemIdReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "ItemId");
}break;
	
case "ParentFolderId":
{
folderIdParser = FolderIdParser.GetOrCreate("ParentFolderId");
item.Alias = folderIdParser.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "ParentFolderId");
}break;
	
case "ItemClass":
{
// A self-closing element such as <ItemClass/> has no text node, so the case leaves the target
// unchanged. An element written as an open and close pair with nothing inside is not empty here:
// Read lands on the EndElement, whose Value is an empty string.
if (reader.IsEmptyElement) { break; }
// Moves from the start tag onto its content, and Value is then read from that node, which is
// normally the text.
reader.Read();
string v = reader.Value;
item.Subject = v;
}break;
	
case "Subject":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.Body = v;
}break;
	
case "Sensitivity":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
// Besides the parsed choice, IsRead is set to true whenever a Sensitivity value is read.
item.Sensitivity = SensitivityChoicesParser.ParseSensitivityChoices(v);
item.IsRead = true;
}break;
	
case "Body":
{
bodyReader = BodyReader.GetOrCreate("Body");
item.BodyPreview = bodyReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "Body");
}break;

case "Attachments":
{
// Collection pattern: children are read from a subtree of the container, each recognised child is
// parsed and added, and AdvanceReader moves on after every child. Unrecognised children add
// nothing.
System.Xml.XmlReader subTreeReader = reader.ReadSubtree();
System.Collections.Generic.List<AttachmentBase> attachments = new System.Collections.Generic.List<AttachmentBase>();


while (HasMoreContent(subTreeReader)) {
if (reader.NodeType == System.Xml.XmlNodeType.Element)
	switch (subTreeReader.LocalName) {
	case "ItemAttachment":
		{
		itemTypeReader = ItemTypeReader.GetInstance("ItemAttachment");
		attachments.Add(itemTypeReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "ItemAttachment");
		}break;
	
	case "FileAttachment":
		{
		contactPhotoReader = ContactPhotoReader.GetInstance("FileAttachment");
		attachments.Add(contactPhotoReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "FileAttachment");
		}break;
	
}
AdvanceReader(subTreeReader);
}
// The array replaces any earlier value. An Attachments element with no recognised children yields
// an empty array.
item.Attachments = attachments.ToArray();
}break;

case "DateTimeReceived":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
// Convert.ToDateTime parses with the current culture. A value such as 2020-01-01T10:00:00Z comes
// back converted to local time with Kind Local.
item.DateSent = System.Convert.ToDateTime(v);
// The flag is set after the conversion, so if a malformed date throws, HasDateSent keeps its
// previous value.
item.HasDateSent = true;
}break;
	
case "Size":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
// "2048" gives Size 2048 and HasSize true. Non-numeric text throws FormatException, and values
// outside the Int32 range throw OverflowException, before HasSize is touched.
item.Size = System.Convert.ToInt32(v);
item.HasSize = true;
}break;

case "Categories":
{
System.Xml.XmlReader subTreeReader = reader.ReadSubtree();
System.Collections.Generic.List<string> categories = new System.Collections.Generic.List<string>();


while (HasMoreContent(subTreeReader)) {
if (reader.NodeType == System.Xml.XmlNodeType.Element)
	switch (subTreeReader.LocalName) {
	case "String": 
		{
		// Each String child contributes its text, so three String children give a three-element
		// Categories array in document order.
		subTreeReader.Read();
		string v = subTreeReader.Value;
		categories.Add(v);
		}break; 
}
AdvanceReader(subTreeReader);
}
item.Categories = categories.ToArray();
}break;
	
case "Importance":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.Importance = ImportanceChoicesParser.ParseImportanceChoices(v);
item.HasImportance = true;
}break;
	
case "InReplyTo":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.InReplyTo = v;
}break;
	
case "IsSubmitted":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
// Convert.ToBoolean accepts only "True" or "False", ignoring case and surrounding whitespace. For
// example, <IsSubmitted>false</IsSubmitted> gives IsDraft false and IsFlagged true. Text such as
// "1" throws FormatException.
item.IsDraft = System.Convert.ToBoolean(v);
item.IsFlagged = true;
}break;
	
case "IsDraft":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.IsResponseRequested = System.Convert.ToBoolean(v);
item.IsReplyRequested = true;
}break;
	
case "IsFromMe":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.IsDeliveryReceiptRequested = System.Convert.ToBoolean(v);
item.IsReadReceiptRequested = true;
}break;
	
case "IsResend":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
// The second assignment is constant: <IsResend>true</IsResend> and <IsResend>false</IsResend> both
// set IsAssociated to true, and only IsSubmitted differs.
item.IsSubmitted = System.Convert.ToBoolean(v);
item.IsAssociated = true;
}break;
	
case "IsUnmodified":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.IsSearchFolder = System.Convert.ToBoolean(v);
item.IsHidden = true;
}break;

case "InternetMessageHeaders":
{
System.Xml.XmlReader subTreeReader = reader.ReadSubtree();
System.Collections.Generic.List<NameValuePair> headers = new System.Collections.Generic.List<NameValuePair>();


while (HasMoreContent(subTreeReader)) {
if (reader.NodeType == System.Xml.XmlNodeType.Element)
	switch (subTreeReader.LocalName) {
	case "InternetMessageHeader":
		{
		headerReader2 = HeaderReader2.GetInstance("InternetMessageHeader");
		headers.Add(headerReader2.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "InternetMessageHeader");
		}break; 
}
AdvanceReader(subTreeReader);
}
// Headers are stored as a NameValuePair array in document order. An empty container gives an empty
// array.
item.Recurrence = headers.ToArray();
}break;
	
case "DateTimeSent":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.DateCreated = System.Convert.ToDateTime(v);
item.HasDateCreated = true;
}break;
	
case "DateTimeCreated":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.DateModified = System.Convert.ToDateTime(v);
item.HasDateModified = true;
}break;

case "ResponseObjects":
{
System.Xml.XmlReader subTreeReader = reader.ReadSubtree();
System.Collections.Generic.List<OccurrenceBase> responseObjects = new System.Collections.Generic.List<OccurrenceBase>();


// Each of the thirteen recognised response element names has its own nested reader fetched by that
// name. All results are collected into one OccurrenceBase list in document order.
while (HasMoreContent(subTreeReader)) {
if (reader.NodeType == System.Xml.XmlNodeType.Element)
	switch (subTreeReader.LocalName) {
	case "RemoveItem":
		{
		calendarExtendedFieldReader = CalendarExtendedFieldReader.GetInstance("RemoveItem");
		responseObjects.Add(calendarExtendedFieldReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "RemoveItem");
		}break; 
	case "CancelCalendarItem":
		{
		replyAllReader = ReplyAllReader.GetInstance("CancelCalendarItem");
		responseObjects.Add(replyAllReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "CancelCalendarItem");
		}break; 
	case "TentativelyAcceptItem":
		{
		itemPropertyReader = ItemPropertyReader.GetInstance("TentativelyAcceptItem");
		responseObjects.Add(itemPropertyReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "TentativelyAcceptItem");
		}break; 
	case "ForwardItem":
		{
		copyItemReader = CopyItemReader.GetInstance("ForwardItem");
		responseObjects.Add(copyItemReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "ForwardItem");
		}break; 
	case "AcceptSharingInvitation":
		{
		contactGroupReader = ContactGroupReader.GetInstance("AcceptSharingInvitation");
		responseObjects.Add(contactGroupReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "AcceptSharingInvitation");
		}break; 
	case "SuppressReadReceipt":
		{
		contactListReader = ContactListReader.GetInstance("SuppressReadReceipt");
		responseObjects.Add(contactListReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "SuppressReadReceipt");
		}break; 
	case "AcceptItem":
		{
		calendarItemReader = CalendarItemReader.GetOrCreate("AcceptItem");
		responseObjects.Add(calendarItemReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "AcceptItem");
		}break; 
	case "AddItemToMyCalendar":
		{
		messageReader2 = MessageReader2.GetInstance("AddItemToMyCalendar");
		responseObjects.Add(messageReader2.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "AddItemToMyCalendar");
		}break; 
	case "ReplyAllToItem":
		{
		draftItemReader = DraftItemReader.GetInstance("ReplyAllToItem");
		responseObjects.Add(draftItemReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "ReplyAllToItem");
		}break; 
	case "PostReplyItem":
		{
		responseReader2 = ResponseReader2.GetInstance("PostReplyItem");
		responseObjects.Add(responseReader2.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "PostReplyItem");
		}break; 
	case "DeclineItem":
		{
		extensionReader = ExtensionReader.GetInstance("DeclineItem");
		responseObjects.Add(extensionReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "DeclineItem");
		}break; 
	case "ReplyToItem":
		{
		deleteItemReader = DeleteItemReader.GetInstance("ReplyToItem");
		responseObjects.Add(deleteItemReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "ReplyToItem");
		}break; 
	case "ProposeNewTime":
		{
		contactExtendedFieldReader = ContactExtendedFieldReader.GetInstance("ProposeNewTime");
		responseObjects.Add(contactExtendedFieldReader.CreateAndRead(subTreeReader.ReadSubtree()));
		SkipAttributesOfElement(reader, "ProposeNewTime");
		}break; 
}
AdvanceReader(subTreeReader);
}
// Replaces the whole Occurrences array; earlier entries are not merged.
item.Occurrences = responseObjects.ToArray();
}break;
	
case "ReminderDueBy":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.DateReceived = System.Convert.ToDateTime(v);
item.HasDateReceived = true;
}break;
	
case "ReminderIsSet":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.IsEncrypted = System.Convert.ToBoolean(v);
item.IsSigned = true;
}break;
	
case "ReminderNextTime":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.DateExpires = System.Convert.ToDateTime(v);
item.HasDateExpires = true;
}break;
	
case "ReminderMinutesBeforeStart":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
// Stored as the raw string with no numeric conversion, so non-numeric text is kept as it is
// instead of throwing.
item.ConversationId = v;
}break;
	
case "DisplayCc":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.ConversationTopic = v;
}break;
	
case "DisplayTo":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.ItemClass = v;
}break;
	
case "HasAttachments":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.HasAttachments = System.Convert.ToBoolean(v);
item.IsFromMe = true;
}break;
	
case "ExtendedProperty":
{
extendedPropertyReader = ExtendedPropertyReader.GetOrCreate("ExtendedProperty");
// The only case that appends to propertyList rather than assigning a field, so every
// ExtendedProperty element in the item is kept.
propertyList.Add(extendedPropertyReader.CreateAndRead(reader.ReadSubtree()));
SkipAttributesOfElement(reader, "ExtendedProperty");
}break;
	
case "Culture":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.Culture = v;
}break;
	
case "EffectiveRights":
{
permissionSetReader = PermissionSetReader.GetInstance("EffectiveRights");
item.Location = permissionSetReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "EffectiveRights");
}break;
	
case "LastModifiedName":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.Preview = v;
}break;
	
case "LastModifiedTime":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.Modified = System.Convert.ToDateTime(v);
item.IsTrusted = true;
}break;
	
case "IsAssociated":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.IsForwarded = System.Convert.ToBoolean(v);
item.IsReplied = true;
}break;

case "IconIndex":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.IconIndex = IconIndexTypeParser.ParseIconIndexType(v);
item.HasIconIndex = true;
}break;
	
case "WebClientReadFormQueryString":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.Flag = v;
}break;
	
case "WebClientEditFormQueryString":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.EffectiveRights = v;
}break;
	
case "ConversationId":
{
// Reuses the itemIdReader field but looks it up under "ConversationId", so the nested reader
// matches this element name instead of the one fetched for ItemId.
itemIdReader = ItemIdReader.GetInstance("ConversationId");
item.From = itemIdReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "ConversationId");
}break;
	
case "UniqueBody":
{
bodyReader = BodyReader.GetOrCreate("UniqueBody");
item.TextBody = bodyReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "UniqueBody");
}break;
	
case "Flag":
{
flagReader = FlagReader.GetInstance("Flag");
item.Reminder = flagReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "Flag");
}break;
	
case "StoreEntryId":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
// Decodes base64 text to bytes; for example "AQID" becomes {1, 2, 3}. Invalid base64 throws
// FormatException.
item.Thumbnail = System.Convert.FromBase64String(v);
}break;
	
case "InstanceKey":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.Preview2 = System.Convert.FromBase64String(v);
}break;
	
case "NormalizedBody":
{
bodyReader = BodyReader.GetOrCreate("NormalizedBody");
item.HtmlBody = bodyReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "NormalizedBody");
}break;
	
case "EntityExtractionResult":
{
contactEntitiesReader = ContactEntitiesReader.GetInstance("EntityExtractionResult");
item.Contact = contactEntitiesReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "EntityExtractionResult");
}break;
	
case "PolicyTag":
{
// PolicyTag and ArchiveTag share the explicitValueReader field but each fetches its reader under
// its own name.
explicitValueReader = ExplicitValueReader.GetOrCreate("PolicyTag");
item.ToRecipients = explicitValueReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "PolicyTag");
}break;
	
case "ArchiveTag":
{
explicitValueReader = ExplicitValueReader.GetOrCreate("ArchiveTag");
item.CcRecipients = explicitValueReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "ArchiveTag");
}break;
	
case "RetentionDate":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.Received = System.Convert.ToDateTime(v);
item.HasReceived = true;
}break;
	
case "Preview":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.Source = v;
}break;
	
case "RightsManagementLicenseData":
{
rightsManagementTemplateReader = RightsManagementTemplateReader.GetOrCreate("RightsManagementLicenseData");
item.PredictedAction = rightsManagementTemplateReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "RightsManagementLicenseData");
}break;
	
case "NextPredictedAction":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.PredictedActionType = PredictedMessageActionParser.ParsePredictedMessageAction(v);
item.HasPredictedAction = true;
}break;
	
case "GroupingAction":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
// Uses the same parser as NextPredictedAction, so both elements accept the same set of values, and
// each sets its own Has flag.
item.SuggestedAction = PredictedMessageActionParser.ParsePredictedMessageAction(v);
item.HasSuggestedAction = true;
}break;

case "PredictedActionReasons":
{
System.Xml.XmlReader subTreeReader = reader.ReadSubtree();
System.Collections.Generic.List<PredictedActionReasonType> reasons = new System.Collections.Generic.List<PredictedActionReasonType>();


while (HasMoreContent(subTreeReader)) {
if (reader.NodeType == System.Xml.XmlNodeType.Element)
	switch (subTreeReader.LocalName) {
	case "PredictedActionReason": 
		{
		// Each PredictedActionReason child's text is parsed and added in document order.
		subTreeReader.Read();
		string v = subTreeReader.Value;
		reasons.Add(PredictedActionReasonParser.ParsePredictedActionReason(v));
		}break; 
}
AdvanceReader(subTreeReader);
}
item.ActionReasons = reasons.ToArray();
}break;
	
case "IsClutter":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
// IsPhishing is set to true whenever the conversion succeeds, whatever boolean was read.
item.IsJunk = System.Convert.ToBoolean(v);
item.IsPhishing = true;
}break;
	
case "BlockStatus":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.IsSpam = System.Convert.ToBoolean(v);
item.IsBlocked = true;
}break;
	
case "HasBlockedImages":
{
if (reader.IsEmptyElement) { break; }
reader.Read();
string v = reader.Value;
item.IsQuarantined = System.Convert.ToBoolean(v);
item.IsArchived = true;
}break;
	
case "TextBody":
{
bodyReader = BodyReader.GetOrCreate("TextBody");
item.Summary = bodyReader.CreateAndRead(reader.ReadSubtree());
SkipAttributesOfElement(reader, "TextBody");
}break;

}
}
// Advancing depends on HasElementName from the base reader, and the loop then continues while
// CanReadElement reports more content.
if (HasElementName) { AdvanceReader(reader); }
} while (CanReadElement(reader));
// Writes the accumulated list back once, after every child has been handled, so appended
// ExtendedProperty entries appear in document order after any earlier ones.
item.Properties = propertyList.ToArray();
}




}
}
