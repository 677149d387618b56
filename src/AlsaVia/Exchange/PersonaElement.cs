/*
 * Turns a RuleFolder into XML as one persona element, writing one child element per populated
 * property, all in the types namespace. GetOrCreate hands out one writer per namespace and element
 * name through NamespacedObjectRegistry, and WriteContents then walks the RuleFolder in a fixed
 * order. Single values go through ValueWriter. Each collection goes into a wrapper element whose
 * children come from a serializer fetched with GetOrCreate on that serializer's own class. Those
 * serializers are parked in instance fields that are overwritten as the walk goes on. The only
 * ordering the code needs is inside WriteContents: the optional outer start tag first, then every
 * child, then the matching end tag.
 */
namespace AlsaVia.Exchange
{
    using System;
    using System.Xml;

    /// <summary>
    /// Writes a RuleFolder as a persona element in the mail server's types namespace. The property
    /// names of RuleFolder do not match the element names they fill, so the mapping is fixed only
    /// by the order of calls in WriteContents, and elements come out in exactly that order. Any
    /// property that is null, or whose flag is false, produces no element.
    /// </summary>
    internal class PersonaElement : ElementWriter<RuleFolder>
    {
        /// <summary>
        /// These fields only hold the last serializer fetched inside WriteContents. They are
        /// overwritten on every call, and on every loop pass, so one instance shared through the
        /// registry keeps no per-call state that a reader could count on.
        /// </summary>
        private ItemIdWriter itemIdWriter;
        /// <summary>
        /// Holds the BodyContentAttributedValue serializer used for each entry of Permissions. It
        /// stays null on this instance until a RuleFolder with a non-null Permissions list has been
        /// written through it.
        /// </summary>
        private PersonaBodyValueSerializer bodySerializer;
        /// <summary>
        /// Only the Address serializer for the EmailAddresses list is ever stored here. The single
        /// EmailAddress serializer is kept in a local variable and never reaches this field.
        /// </summary>
        private MailboxSerializer mailboxSerializer;
        /// <summary>
        /// Holds the serializer for the one PhoneNumber element, which is fed from the Location
        /// property. It is not used for the phone collections, which go through
        /// attributedPhoneNumberSerializer.
        /// </summary>
        private PhoneNumberSerializer phoneNumberSerializer;
        /// <summary>
        /// Holds the FolderId serializer that writes each entry of Aliases inside the FolderIds
        /// wrapper.
        /// </summary>
        private ItemIdentitySerializer itemIdentitySerializer;
        /// <summary>
        /// Holds the Attribution serializer. It is handed RuleDefinition entries taken from Rules,
        /// one entry per Attribution element.
        /// </summary>
        private ContactSerializer contactSerializer;
        /// <summary>
        /// Shared by every collection written with StringAttributedValue children, so after a call
        /// it holds whatever the last such loop fetched. Every one of those fetches passes the same
        /// name and namespace.
        /// </summary>
        private AttributedStringSerializer attributedStringSerializer;
        /// <summary>
        /// Shared by all the phone and fax collections. Each fetch passes
        /// PhoneNumberAttributedValue and the types namespace.
        /// </summary>
        private AttributedPhoneNumberSerializer attributedPhoneNumberSerializer;
        /// <summary>
        /// Used for Emails1, Emails2 and Emails3, whose entries are GroupList values written as
        /// EmailAddressAttributedValue.
        /// </summary>
        private AttributedMailboxSerializer attributedMailboxSerializer;
        /// <summary>
        /// Used for BusinessAddresses, HomeAddresses and OtherAddresses, where each entry is a
        /// PlaceList written as PostalAddressAttributedValue.
        /// </summary>
        private AttributedAddressSerializer attributedAddressSerializer;
        /// <summary>
        /// Used only for the Children wrapper, which is fed from Ranges.
        /// </summary>
        private StringListSerializer stringListSerializer;
        /// <summary>
        /// Used only for ExtendedProperties, the last collection written, which is fed from
        /// Conditions.
        /// </summary>
        private AttributedEntitySerializer attributedEntitySerializer;

        /// <summary>
        /// Passes both values to the ElementWriter base and keeps nothing else. All the serializer
        /// fields start out null and are filled only while WriteContents runs.
        /// </summary>
        public PersonaElement(string elementName, string xmlNamespace) : base(elementName, xmlNamespace)
        {
        }

        /// <summary>
        /// Returns one shared instance per namespace and element name, keyed as namespace + "/" +
        /// name. For example, the types namespace with "Persona" gives the key ending in
        /// "types/Persona". The lookup and the registration are two separate steps, so two threads
        /// calling this together may each build an instance.
        /// </summary>
        public static PersonaElement GetOrCreate(string elementName, string xmlNamespace)
        {
            // C# string concatenation treats null as empty. So a null namespace with "Persona"
            // gives the key "/Persona", and a null element name gives a key that ends in "/".
            // Distinct pairs can therefore only collide if the "/" split is ambiguous, for example
            // a namespace ending in "a" with name "/b" against namespace "a/" with name "b".
            PersonaElement element = NamespacedObjectRegistry.FindObject<PersonaElement>(xmlNamespace + "/" + elementName);
            // A null result means nothing is filed under that key yet. In that case a new writer
            // is built; otherwise the found instance is returned unchanged.
            if (element == null)
            {
                // The new writer is built from exactly the pair that formed the lookup key, so its
                // element name and namespace match the key it was searched under.
                element = new PersonaElement(elementName, xmlNamespace);
                // Registration makes the instance visible to later FindObject calls. Without it,
                // every call would build a new writer, and the fields holding fetched serializers
                // would never be shared between calls.
                NamespacedObjectRegistry.RegisterObject(element);
            }
            // The result is never null here, because a missing registry entry is replaced by a new
            // instance before this return.
            return element;
        }

        /// <summary>
        /// Writes the child elements in a fixed sequence: id, type and status, creation time,
        /// bodies, sort keys and single names, e-mail and phone, city values, relevance, then the
        /// attributed collections, ending with extended properties. Consumers that check the
        /// sequence depend on this order, so a new element has to go at its place in the sequence,
        /// not at the end. A null collection is skipped, but an empty one still writes its wrapper
        /// element with no children.
        /// </summary>
        public override void WriteContents(XmlWriter writer, RuleFolder value)
        {
            // With a null element name the contents are written straight into whatever element the
            // caller has open, with no wrapper of their own; the matching end tag at the bottom is
            // guarded by the same test, so the start and end calls stay paired.
            if (this.ElementName != null)
            {
                // The prefix comes from the namespace registry rather than being fixed, while the
                // inner wrappers below always use "t"; the two agree only if the registry maps
                // this namespace to "t" or the writer resolves prefixes per element.
                writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(this.XmlNamespace), this.ElementName, this.XmlNamespace);
            }
            // The persona id is written only when Owner is set. Otherwise the element begins at
            // PersonaType, or at the first value that is present.
            if (value.Owner != null)
            {
                // PersonaId is passed as the element name together with the types namespace. The
                // writer fetched is stored in itemIdWriter and used straight away on the next
                // line.
                this.itemIdWriter = ItemIdWriter.GetOrCreate("PersonaId", "http://schemas.microsoft.com/exchange/services/2006/types");
                // The whole Owner value is handed to the id writer. This method adds no wrapper
                // around it, so the id sits directly inside the persona element as its first
                // child.
                this.itemIdWriter.WriteXml(writer, value.Owner);
            }
            // Each WriteNullableString call writes one named child for a single value, passing
            // WriteOptions.Default2. The outline says only present values are written, so a
            // missing value leaves out its element and does not write an empty one.
            ValueWriter.WriteNullableString(writer, value.FolderId, "PersonaType", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // ParentId feeds PersonaObjectStatus, right after FolderId fed PersonaType. Nothing
            // ties a property to an element except which argument is passed, so giving the wrong
            // property writes its value under the wrong name with no complaint.
            ValueWriter.WriteNullableString(writer, value.ParentId, "PersonaObjectStatus", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // CreationTime is written only when IsHidden is true. Modified is never null-checked
            // here, so it is the flag alone that decides whether the element appears.
            if (value.IsHidden)
            {
                // The property read is Modified, not any creation-time property. Its element sits
                // between PersonaObjectStatus and Bodies, and unlike the string values it goes
                // through WriteDateTime.
                ValueWriter.WriteDateTime(writer, value.Modified, "CreationTime", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // This test guards both the wrapper and the loop. Without it, foreach on a null list
            // would throw NullReferenceException after the outer start tag and earlier children
            // were already written, leaving the writer with an unclosed element.
            if (value.Permissions != null)
            {
                // Bodies is opened with the fixed prefix t before any body is written, so every
                // BodyContentAttributedValue lands as its child.
                writer.WriteStartElement("t", "Bodies", "http://schemas.microsoft.com/exchange/services/2006/types");
                // Each permission is written as one body element inside a single Bodies wrapper,
                // so the wrapper appears exactly once even when the list is empty, giving an empty
                // Bodies element rather than none.
                foreach (FolderPermission permission in value.Permissions)
                {
                    // Fetching the serializer inside the loop returns the same registry instance
                    // each time, because the name and namespace never change. Moving the call
                    // above the loop would write the same output.
                    this.bodySerializer = PersonaBodyValueSerializer.GetOrCreate("BodyContentAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // There is one WriteXml call per FolderPermission, in enumeration order. The
                    // order of bodies in the XML is therefore the order in which Permissions
                    // yields them, and duplicates are written as often as they occur.
                    this.bodySerializer.WriteXml(writer, permission);
                }
                // XmlWriter.WriteEndElement closes the innermost open element. This line closes
                // Bodies only if each WriteXml call above closed everything it opened. An element
                // left open by a child serializer would be closed here instead, shifting every
                // later end tag by one.
                writer.WriteEndElement();
            }
            // The run of calls from here to Location writes the sort keys, headers, display names
            // and company values in the order the types schema lists them. Reordering these calls
            // reorders the XML.
            ValueWriter.WriteNullableString(writer, value.FolderClass, "DisplayNameFirstLastSortKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Title is read here for DisplayNameLastFirstSortKey, while the element named Title is
            // filled further down from Revision. A property and an element with the same name are
            // unrelated in this mapping.
            ValueWriter.WriteNullableString(writer, value.Title, "DisplayNameLastFirstSortKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Subtitle supplies CompanyNameSortKey. The CompanyName element itself comes later,
            // from Hash.
            ValueWriter.WriteNullableString(writer, value.Subtitle, "CompanyNameSortKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Description and Comments2 supply the two city sort keys, HomeCitySortKey and then
            // WorkCitySortKey. The city values themselves come from City and PostalCode, after the
            // phone number.
            ValueWriter.WriteNullableString(writer, value.Description, "HomeCitySortKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.Comments2, "WorkCitySortKey", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // The two header values come from Notes2 and Keywords, first-last and then last-first,
            // the same pairing order as the two name sort keys above.
            ValueWriter.WriteNullableString(writer, value.Notes2, "DisplayNameFirstLastHeader", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.Keywords, "DisplayNameLastFirstHeader", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Language supplies the plain DisplayName. The plural DisplayNames wrapper further
            // down is fed from Flags, and both can appear in the same output.
            ValueWriter.WriteNullableString(writer, value.Language, "DisplayName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.Country, "DisplayNameFirstLast", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.TimeZone, "DisplayNameLastFirst", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Region gives FileAs and Category gives FileAsId. Their plural wrappers, FileAses and
            // FileAsIds, come later from Categories and Tags. The singular Category and the plural
            // Categories are separate properties feeding separate elements.
            ValueWriter.WriteNullableString(writer, value.Region, "FileAs", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.Category, "FileAsId", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.Label, "DisplayNamePrefix", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Color, Icon, Image, Link and Reference give GivenName, MiddleName, Surname,
            // Generation and Nickname in that order. Each is checked on its own, so any subset of
            // them may appear.
            ValueWriter.WriteNullableString(writer, value.Color, "GivenName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.Icon, "MiddleName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.Image, "Surname", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.Link, "Generation", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.Reference, "Nickname", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // The three Yomi values come from Source, Origin and Version, in company, first name,
            // last name order. Their plural wrappers later keep the same order.
            ValueWriter.WriteNullableString(writer, value.Source, "YomiCompanyName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.Origin, "YomiFirstName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.Version, "YomiLastName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Revision supplies Title. The Titles wrapper later in the method is fed from Zones.
            ValueWriter.WriteNullableString(writer, value.Revision, "Title", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Signature supplies Department, and Hash on the next line supplies CompanyName. Their
            // plural forms, Departments and CompanyNames, are fed from Areas and Levels.
            ValueWriter.WriteNullableString(writer, value.Signature, "Department", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.Hash, "CompanyName", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // Token supplies the Location element. The Location property of RuleFolder is a
            // different value and is written below as PhoneNumber, so the two are easy to swap by
            // mistake.
            ValueWriter.WriteNullableString(writer, value.Token, "Location", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // The single primary address goes in a bare EmailAddress element, while the list after
            // it is wrapped in EmailAddresses with one Address child per item. The same
            // MailboxSerializer type serves both, under different element names.
            if (value.PrimaryContact != null)
            {
                // This serializer is held in a local rather than a field, so it is fetched again
                // on each call that has a PrimaryContact, and mailboxSerializer never refers to
                // it.
                MailboxSerializer primarySerializer = MailboxSerializer.GetOrCreate("EmailAddress", "http://schemas.microsoft.com/exchange/services/2006/types");
                // PrimaryContact is written as a single EmailAddress element with no wrapper. It
                // comes after Location and before the EmailAddresses list.
                primarySerializer.WriteXml(writer, value.PrimaryContact);
            }
            // This test is independent of the PrimaryContact test above. Contacts can be written
            // while PrimaryContact is null, and the other way round.
            if (value.Contacts != null)
            {
                // EmailAddresses is opened once and holds one Address child per MailboxAddress in
                // Contacts.
                writer.WriteStartElement("t", "EmailAddresses", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (MailboxAddress mailbox in value.Contacts)
                {
                    // The registry key holds the element name, so this fetch returns a different
                    // serializer instance from the EmailAddress one above, even though the two
                    // share a class.
                    this.mailboxSerializer = MailboxSerializer.GetOrCreate("Address", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // When Contacts is empty the loop body never runs. The field then keeps
                    // whatever an earlier call stored in it, or null on a fresh instance.
                    this.mailboxSerializer.WriteXml(writer, mailbox);
                }
                // Closes EmailAddresses under the same innermost-element rule described for
                // Bodies.
                writer.WriteEndElement();
            }
            // Only one phone number is written here, from Location. The many phone collections
            // further down are written separately, each in its own wrapper.
            if (value.Location != null)
            {
                // The PhoneNumber element appears only when the Location property is non-null. The
                // whole value is passed to the serializer on the next line.
                this.phoneNumberSerializer = PhoneNumberSerializer.GetOrCreate("PhoneNumber", "http://schemas.microsoft.com/exchange/services/2006/types");
                this.phoneNumberSerializer.WriteXml(writer, value.Location);
            }
            // Street supplies ImAddress, a single value. It is separate from the ImAddresses
            // wrappers written later from Phases, Stages and Steps.
            ValueWriter.WriteNullableString(writer, value.Street, "ImAddress", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // City gives HomeCity and PostalCode gives WorkCity. Both come after ImAddress and
            // before RelevanceScore.
            ValueWriter.WriteNullableString(writer, value.City, "HomeCity", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            ValueWriter.WriteNullableString(writer, value.PostalCode, "WorkCity", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            // RelevanceScore is written only when IsEnabled is true, so a score of zero is still
            // written whenever the flag is set, and any Priority is left out while the flag is
            // false.
            if (value.IsEnabled)
            {
                // For example, IsEnabled true with Priority 5 writes RelevanceScore holding 5.
                // IsEnabled false with Priority 5 writes nothing, and FolderIds or the next
                // present element follows straight after WorkCity.
                ValueWriter.WriteInt(writer, value.Priority, "RelevanceScore", "http://schemas.microsoft.com/exchange/services/2006/types", WriteOptions.Default2);
            }
            // Each alias becomes one FolderId inside a single FolderIds wrapper.
            if (value.Aliases != null)
            {
                // FolderIds is fed from Aliases, with each AliasEntry passed to the FolderId
                // serializer.
                writer.WriteStartElement("t", "FolderIds", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AliasEntry alias in value.Aliases)
                {
                    this.itemIdentitySerializer = ItemIdentitySerializer.GetOrCreate("FolderId", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // Entries go out in enumeration order. Nothing here filters duplicates, so an
                    // alias listed twice produces two FolderId children.
                    this.itemIdentitySerializer.WriteXml(writer, alias);
                }
                // Closes FolderIds; an empty Aliases list leaves an empty FolderIds element in the
                // output.
                writer.WriteEndElement();
            }
            // Rules fills Attributions with one Attribution per RuleDefinition. This block comes
            // ahead of all the attributed-value collections.
            if (value.Rules != null)
            {
                writer.WriteStartElement("t", "Attributions", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (RuleDefinition rule in value.Rules)
                {
                    this.contactSerializer = ContactSerializer.GetOrCreate("Attribution", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // Each rule is passed whole to ContactSerializer, in enumeration order.
                    this.contactSerializer.WriteXml(writer, rule);
                }
                // Closes Attributions, and with it the last wrapper whose children are not
                // attributed values.
                writer.WriteEndElement();
            }
            // From here on, every collection follows one pattern: a "t"-prefixed wrapper element
            // named for the field, one attributed-value child per entry, then the closing tag. The
            // wrapper name is the only thing telling the collections apart in the output, since
            // the children of string-valued collections are all named StringAttributedValue.
            if (value.Flags != null)
            {
                // DisplayNames, the first of the string collections, is fed from Flags. Despite
                // that property's name, its entries are NameList values.
                writer.WriteStartElement("t", "DisplayNames", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Flags)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // Each NameList becomes one StringAttributedValue child. Its inner content
                    // depends entirely on AttributedStringSerializer.
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                // Closes DisplayNames; an empty Flags list gives an empty DisplayNames element.
                writer.WriteEndElement();
            }
            if (value.Categories != null)
            {
                // FileAses is fed from Categories, separately from the single FileAs value written
                // earlier from Region.
                writer.WriteStartElement("t", "FileAses", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Categories)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Tags != null)
            {
                // FileAsIds is fed from Tags.
                writer.WriteStartElement("t", "FileAsIds", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Tags)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Scopes != null)
            {
                // DisplayNamePrefixes is fed from Scopes, separately from DisplayNamePrefix, which
                // came from Label.
                writer.WriteStartElement("t", "DisplayNamePrefixes", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Scopes)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Roles != null)
            {
                // GivenNames is fed from Roles.
                writer.WriteStartElement("t", "GivenNames", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Roles)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Members != null)
            {
                // MiddleNames is fed from Members.
                writer.WriteStartElement("t", "MiddleNames", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Members)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Owners != null)
            {
                // Surnames is fed from Owners. This plural property is unrelated to Owner, which
                // supplies PersonaId at the top of the element.
                writer.WriteStartElement("t", "Surnames", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Owners)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Readers != null)
            {
                // Generations is fed from Readers.
                writer.WriteStartElement("t", "Generations", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Readers)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Writers != null)
            {
                // Nicknames is fed from Writers.
                writer.WriteStartElement("t", "Nicknames", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Writers)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Editors != null)
            {
                // Initials is fed from Editors. No singular Initials element is written anywhere
                // in this method.
                writer.WriteStartElement("t", "Initials", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Editors)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Reviewers != null)
            {
                // YomiCompanyNames is fed from Reviewers; the next two wrappers take Approvers and
                // Delegates for the Yomi first and last names.
                writer.WriteStartElement("t", "YomiCompanyNames", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Reviewers)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Approvers != null)
            {
                writer.WriteStartElement("t", "YomiFirstNames", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Approvers)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Delegates != null)
            {
                // YomiLastNames, fed from Delegates, closes the run of name collections before the
                // phone collections begin.
                writer.WriteStartElement("t", "YomiLastNames", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Delegates)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            // The phone collections, from BusinessPhoneNumbers to WorkFaxes, all write
            // PhoneNumberAttributedValue children. The source properties carry unrelated names, so
            // the wrapper string is the only link between a property and its phone kind.
            if (value.Addresses != null)
            {
                // BusinessPhoneNumbers is fed from Addresses, whose AddressList entries are
                // written as phone values. Postal addresses come from Places, Routes and Regions
                // instead.
                writer.WriteStartElement("t", "BusinessPhoneNumbers", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Addresses)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // Each AddressList is passed whole to the phone serializer, once per entry, in
                    // enumeration order.
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Phones != null)
            {
                // BusinessPhoneNumbers2 is fed from Phones, a separate collection from Addresses.
                // The two wrappers are written one after the other when both are present.
                writer.WriteStartElement("t", "BusinessPhoneNumbers2", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Phones)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Emails != null)
            {
                // HomePhones is fed from Emails, which holds phone entries. The e-mail collections
                // are written later from Groups, Teams and Departments.
                writer.WriteStartElement("t", "HomePhones", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Emails)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Websites != null)
            {
                // HomePhones2 is fed from Websites.
                writer.WriteStartElement("t", "HomePhones2", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Websites)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.SocialLinks != null)
            {
                // MobilePhones is fed from SocialLinks, and MobilePhones2 below from Attachments.
                writer.WriteStartElement("t", "MobilePhones", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.SocialLinks)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Attachments != null)
            {
                writer.WriteStartElement("t", "MobilePhones2", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Attachments)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Documents != null)
            {
                // AssistantPhoneNumbers is fed from Documents. It is separate from AssistantNames,
                // which comes later from Ranks.
                writer.WriteStartElement("t", "AssistantPhoneNumbers", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Documents)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Images != null)
            {
                // CallbackPhones is fed from Images. The singular Image property supplies Surname
                // instead.
                writer.WriteStartElement("t", "CallbackPhones", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Images)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Videos != null)
            {
                // CarPhones is fed from Videos.
                writer.WriteStartElement("t", "CarPhones", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Videos)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Audios != null)
            {
                // HomeFaxes is fed from Audios.
                writer.WriteStartElement("t", "HomeFaxes", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Audios)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Links != null)
            {
                // OrganizationMainPhones is fed from Links. The singular Link property supplies
                // Generation.
                writer.WriteStartElement("t", "OrganizationMainPhones", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Links)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Notes != null)
            {
                // OtherFaxes is fed from Notes. Notes2 is a different property and supplies
                // DisplayNameFirstLastHeader.
                writer.WriteStartElement("t", "OtherFaxes", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Notes)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Comments != null)
            {
                // OtherTelephones is fed from Comments. Comments2 is a different property and
                // supplies WorkCitySortKey.
                writer.WriteStartElement("t", "OtherTelephones", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Comments)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Reactions != null)
            {
                // OtherPhones2 is fed from Reactions.
                writer.WriteStartElement("t", "OtherPhones2", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Reactions)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Mentions != null)
            {
                // Pagers is fed from Mentions.
                writer.WriteStartElement("t", "Pagers", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Mentions)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Replies != null)
            {
                // RadioPhones is fed from Replies.
                writer.WriteStartElement("t", "RadioPhones", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Replies)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Forwards != null)
            {
                // TelexNumbers is fed from Forwards.
                writer.WriteStartElement("t", "TelexNumbers", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Forwards)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Drafts != null)
            {
                // TTYTDDPhoneNumbers is fed from Drafts.
                writer.WriteStartElement("t", "TTYTDDPhoneNumbers", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Drafts)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            if (value.Archives != null)
            {
                // WorkFaxes, fed from Archives, is the last phone wrapper; everything after it
                // uses other serializers.
                writer.WriteStartElement("t", "WorkFaxes", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (AddressList phone in value.Archives)
                {
                    this.attributedPhoneNumberSerializer = AttributedPhoneNumberSerializer.GetOrCreate("PhoneNumberAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedPhoneNumberSerializer.WriteXml(writer, phone);
                }
                writer.WriteEndElement();
            }
            // E-mail addresses are written as Emails1, Emails2 and Emails3, in that order, from
            // Groups, Teams and Departments.
            if (value.Groups != null)
            {
                // Emails1 is fed from Groups, with each GroupList written as one
                // EmailAddressAttributedValue.
                writer.WriteStartElement("t", "Emails1", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (GroupList group in value.Groups)
                {
                    this.attributedMailboxSerializer = AttributedMailboxSerializer.GetOrCreate("EmailAddressAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // The GroupList entry is passed whole to the mailbox serializer, so how many
                    // addresses one entry yields is decided there, not here.
                    this.attributedMailboxSerializer.WriteXml(writer, group);
                }
                writer.WriteEndElement();
            }
            if (value.Teams != null)
            {
                // Emails2 is fed from Teams.
                writer.WriteStartElement("t", "Emails2", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (GroupList group in value.Teams)
                {
                    this.attributedMailboxSerializer = AttributedMailboxSerializer.GetOrCreate("EmailAddressAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedMailboxSerializer.WriteXml(writer, group);
                }
                writer.WriteEndElement();
            }
            if (value.Departments != null)
            {
                // Emails3 is fed from the Departments property. The Departments element later in
                // the method is fed from Areas, so the property and the element of that name are
                // unrelated.
                writer.WriteStartElement("t", "Emails3", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (GroupList group in value.Departments)
                {
                    this.attributedMailboxSerializer = AttributedMailboxSerializer.GetOrCreate("EmailAddressAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedMailboxSerializer.WriteXml(writer, group);
                }
                writer.WriteEndElement();
            }
            // Home pages, office locations and IM addresses reuse the attributed-string
            // serializer. ImAddresses, ImAddresses2 and ImAddresses3 are three separate wrappers,
            // apart from the single ImAddress value written earlier.
            if (value.Schedules != null)
            {
                // BusinessHomePages is fed from Schedules.
                writer.WriteStartElement("t", "BusinessHomePages", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Schedules)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Timelines != null)
            {
                // PersonalHomePages is fed from Timelines.
                writer.WriteStartElement("t", "PersonalHomePages", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Timelines)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Milestones != null)
            {
                // OfficeLocations is fed from Milestones.
                writer.WriteStartElement("t", "OfficeLocations", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Milestones)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Phases != null)
            {
                // ImAddresses is fed from Phases.
                writer.WriteStartElement("t", "ImAddresses", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Phases)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Stages != null)
            {
                // ImAddresses2 is fed from Stages.
                writer.WriteStartElement("t", "ImAddresses2", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Stages)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Steps != null)
            {
                // ImAddresses3 is fed from Steps.
                writer.WriteStartElement("t", "ImAddresses3", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Steps)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            // Postal addresses use the attributed-address serializer, with business, home and
            // other addresses kept in separate wrappers.
            if (value.Places != null)
            {
                // BusinessAddresses is fed from Places, each PlaceList going to the postal-address
                // serializer.
                writer.WriteStartElement("t", "BusinessAddresses", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (PlaceList place in value.Places)
                {
                    this.attributedAddressSerializer = AttributedAddressSerializer.GetOrCreate("PostalAddressAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedAddressSerializer.WriteXml(writer, place);
                }
                writer.WriteEndElement();
            }
            if (value.Routes != null)
            {
                // HomeAddresses is fed from Routes.
                writer.WriteStartElement("t", "HomeAddresses", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (PlaceList place in value.Routes)
                {
                    this.attributedAddressSerializer = AttributedAddressSerializer.GetOrCreate("PostalAddressAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedAddressSerializer.WriteXml(writer, place);
                }
                writer.WriteEndElement();
            }
            if (value.Regions != null)
            {
                // OtherAddresses is fed from Regions. The singular Region property supplies FileAs
                // instead.
                writer.WriteStartElement("t", "OtherAddresses", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (PlaceList place in value.Regions)
                {
                    this.attributedAddressSerializer = AttributedAddressSerializer.GetOrCreate("PostalAddressAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedAddressSerializer.WriteXml(writer, place);
                }
                writer.WriteEndElement();
            }
            if (value.Zones != null)
            {
                // Titles is fed from Zones, returning to the StringAttributedValue pattern after
                // the addresses.
                writer.WriteStartElement("t", "Titles", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Zones)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Areas != null)
            {
                // Departments is fed from Areas.
                writer.WriteStartElement("t", "Departments", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Areas)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Levels != null)
            {
                // CompanyNames is fed from Levels.
                writer.WriteStartElement("t", "CompanyNames", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Levels)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Grades != null)
            {
                // Managers is fed from Grades.
                writer.WriteStartElement("t", "Managers", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Grades)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Ranks != null)
            {
                // AssistantNames is fed from Ranks.
                writer.WriteStartElement("t", "AssistantNames", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Ranks)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Scores != null)
            {
                // Professions is fed from Scores.
                writer.WriteStartElement("t", "Professions", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Scores)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Weights != null)
            {
                // SpouseNames is fed from Weights.
                writer.WriteStartElement("t", "SpouseNames", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Weights)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            // Children is the only collection written as string arrays, with
            // StringArrayAttributedValue children, so every entry in Ranges can carry more than
            // one string.
            if (value.Ranges != null)
            {
                // Children is fed from Ranges. Each RangeList goes through StringListSerializer
                // rather than the single-string serializer used around it.
                writer.WriteStartElement("t", "Children", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (RangeList range in value.Ranges)
                {
                    this.stringListSerializer = StringListSerializer.GetOrCreate("StringArrayAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // One StringArrayAttributedValue is written per RangeList, so a range holding
                    // three strings still produces one child element here.
                    this.stringListSerializer.WriteXml(writer, range);
                }
                writer.WriteEndElement();
            }
            if (value.Limits != null)
            {
                // Schools is fed from Limits.
                writer.WriteStartElement("t", "Schools", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Limits)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Quotas != null)
            {
                // Hobbies is fed from Quotas.
                writer.WriteStartElement("t", "Hobbies", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Quotas)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Thresholds != null)
            {
                // WeddingAnniversaries is fed from Thresholds and written as string values. Unlike
                // CreationTime, it never goes through WriteDateTime.
                writer.WriteStartElement("t", "WeddingAnniversaries", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Thresholds)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Budgets != null)
            {
                // Birthdays is fed from Budgets, again as StringAttributedValue children rather
                // than dates.
                writer.WriteStartElement("t", "Birthdays", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Budgets)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            if (value.Allowances != null)
            {
                // Locations is fed from Allowances. The singular Location element came earlier,
                // from Token.
                writer.WriteStartElement("t", "Locations", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (NameList entry in value.Allowances)
                {
                    this.attributedStringSerializer = AttributedStringSerializer.GetOrCreate("StringAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    this.attributedStringSerializer.WriteXml(writer, entry);
                }
                writer.WriteEndElement();
            }
            // Extended properties are written last, just before the closing tag, one
            // ExtendedPropertyAttributedValue per entry.
            if (value.Conditions != null)
            {
                // ExtendedProperties is fed from Conditions, with each ConditionList written as
                // one ExtendedPropertyAttributedValue.
                writer.WriteStartElement("t", "ExtendedProperties", "http://schemas.microsoft.com/exchange/services/2006/types");
                foreach (ConditionList condition in value.Conditions)
                {
                    this.attributedEntitySerializer = AttributedEntitySerializer.GetOrCreate("ExtendedPropertyAttributedValue", "http://schemas.microsoft.com/exchange/services/2006/types");
                    // Each ConditionList is passed whole to AttributedEntitySerializer, in
                    // enumeration order.
                    this.attributedEntitySerializer.WriteXml(writer, condition);
                }
                writer.WriteEndElement();
            }
            // This end tag closes the element opened at the top only when that one was opened;
            // removing the guard here or there leaves the caller's XML unbalanced.
            if (this.ElementName != null)
            {
                // When an outer element was opened, this is the final write of the call.
                // ExtendedProperties, if present, is therefore always the last child of the
                // persona element.
                writer.WriteEndElement();
            }
        }
    }
}
