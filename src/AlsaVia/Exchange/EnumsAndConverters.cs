using System.Xml;
using SysEnum = System.Enum;
namespace AlsaVia.Exchange;

/// <summary>
/// Parses CreateActionType values.
/// </summary>
internal class CreateActionTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>CreateActionType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static CreateActionType Parse(string value) {
		// Matching is exact and case-sensitive, so "createnew" or " CreateNew" falls through to
		// the exception. A null value also reaches the discard arm and is shown as an empty pair
		// of quotes in the message. Every parser in this file follows the same rule.
		return value switch {
			"CreateNew" => CreateActionType.CreateNew,
			"Update" => CreateActionType.Update,
			"UpdateOrCreate" => CreateActionType.UpdateOrCreate,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'CreateActionType'.", value)),
		};
	}
}

/// <summary>
/// Parses UMCDRGroupByType values.
/// </summary>
internal class UMCDRGroupByTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>UMCDRGroupByType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static UMCDRGroupByType Parse(string value) {
		// Only the three listed spellings are accepted; any other string, including null, throws
		// InvalidOperationException.
		return value switch {
			"Day" => UMCDRGroupByType.Day,
			"Month" => UMCDRGroupByType.Month,
			"Total" => UMCDRGroupByType.Total,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'UMCDRGroupByType'.", value)),
		};
	}
}

/// <summary>
/// Parses UMCDRFilterByType values.
/// </summary>
internal class UMCDRFilterByTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>UMCDRFilterByType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static UMCDRFilterByType Parse(string value) {
		// Two accepted spellings; anything else throws, so callers must pass the wire text
		// unchanged.
		return value switch {
			"FilterByUser" => UMCDRFilterByType.FilterByUser,
			"FilterByDate" => UMCDRFilterByType.FilterByDate,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'UMCDRFilterByType'.", value)),
		};
	}
}

/// <summary>
/// Parses UserPhotoSizeType values.
/// </summary>
internal class UserPhotoSizeTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>UserPhotoSizeType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static UserPhotoSizeType Parse(string value) {
		// Each size name carries its pixel dimensions in the text; a size with no arm here, such
		// as "HR32x32", throws rather than mapping to a nearest size.
		return value switch {
			"HR48x48" => UserPhotoSizeType.HR48x48,
			"HR64x64" => UserPhotoSizeType.HR64x64,
			"HR96x96" => UserPhotoSizeType.HR96x96,
			"HR120x120" => UserPhotoSizeType.HR120x120,
			"HR240x240" => UserPhotoSizeType.HR240x240,
			"HR360x360" => UserPhotoSizeType.HR360x360,
			"HR432x432" => UserPhotoSizeType.HR432x432,
			"HR504x504" => UserPhotoSizeType.HR504x504,
			"HR648x648" => UserPhotoSizeType.HR648x648,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'UserPhotoSizeType'.", value)),
		};
	}
}

/// <summary>
/// Parses DisableReasonType values.
/// </summary>
internal class DisableReasonTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>DisableReasonType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static DisableReasonType Parse(string value) {
		// Unknown reasons throw instead of defaulting to NoReason, so an unexpected server value
		// surfaces as an error.
		return value switch {
			"NoReason" => DisableReasonType.NoReason,
			"OutlookClientPerformance" => DisableReasonType.OutlookClientPerformance,
			"OWAClientPerformance" => DisableReasonType.OWAClientPerformance,
			"MobileClientPerformance" => DisableReasonType.MobileClientPerformance,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'DisableReasonType'.", value)),
		};
	}
}
/// <summary>
/// Parses ConversationNodeSortOrder values.
/// </summary>
internal class ConversationNodeSortOrderParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>ConversationNodeSortOrder.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static ConversationNodeSortOrder Parse(string value) {
		// Four sort orders are accepted; text with other casing throws.
		return value switch {
			"TreeOrderAscending" => ConversationNodeSortOrder.TreeOrderAscending,
			"TreeOrderDescending" => ConversationNodeSortOrder.TreeOrderDescending,
			"DateOrderAscending" => ConversationNodeSortOrder.DateOrderAscending,
			"DateOrderDescending" => ConversationNodeSortOrder.DateOrderDescending,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ConversationNodeSortOrder'.", value)),
		};
	}
}
/// <summary>
/// Parses SearchPageDirectionType values.
/// </summary>
internal class SearchPageDirectionTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>SearchPageDirectionType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static SearchPageDirectionType Parse(string value) {
		// Only "Previous" and "Next" are valid page directions.
		return value switch {
			"Previous" => SearchPageDirectionType.Previous,
			"Next" => SearchPageDirectionType.Next,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'SearchPageDirectionType'.", value)),
		};
	}
}

/// <summary>
/// Parses HoldActionType values.
/// </summary>
internal class HoldActionTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>HoldActionType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static HoldActionType Parse(string value) {
		// "Update" here maps to HoldActionType, separate from the identically spelled
		// CreateActionType value above.
		return value switch {
			"Create" => HoldActionType.Create,
			"Update" => HoldActionType.Update,
			"Remove" => HoldActionType.Remove,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'HoldActionType'.", value)),
		};
	}
}
/// <summary>
/// Parses SearchItemKindType values.
/// </summary>
internal class SearchItemKindTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>SearchItemKindType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static SearchItemKindType Parse(string value) {
		// Spellings must match exactly, including "Im" and "Rssfeeds" in their mixed case.
		return value switch {
			"Email" => SearchItemKindType.Email,
			"Meetings" => SearchItemKindType.Meetings,
			"Tasks" => SearchItemKindType.Tasks,
			"Notes" => SearchItemKindType.Notes,
			"Docs" => SearchItemKindType.Docs,
			"Journals" => SearchItemKindType.Journals,
			"Contacts" => SearchItemKindType.Contacts,
			"Im" => SearchItemKindType.Im,
			"Voicemail" => SearchItemKindType.Voicemail,
			"Faxes" => SearchItemKindType.Faxes,
			"Posts" => SearchItemKindType.Posts,
			"Rssfeeds" => SearchItemKindType.Rssfeeds,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'SearchItemKindType'.", value)),
		};
	}
}
/// <summary>
/// Parses MessageTrackingReportTemplateType values.
/// </summary>
internal class MessageTrackingReportTemplateTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>MessageTrackingReportTemplateType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static MessageTrackingReportTemplateType Parse(string value) {
		// Two templates are accepted; any other value throws.
		return value switch {
			"Summary" => MessageTrackingReportTemplateType.Summary,
			"RecipientPath" => MessageTrackingReportTemplateType.RecipientPath,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'MessageTrackingReportTemplateType'.", value)),
		};
	}
}
/// <summary>
/// Parses ServiceConfigurationType values.
/// </summary>
internal class ServiceConfigurationTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>ServiceConfigurationType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static ServiceConfigurationType Parse(string value) {
		// Unrecognised configuration names throw instead of being ignored.
		return value switch {
			"MailTips" => ServiceConfigurationType.MailTips,
			"UnifiedMessagingConfiguration" => ServiceConfigurationType.UnifiedMessagingConfiguration,
			"ProtectionRules" => ServiceConfigurationType.ProtectionRules,
			"PolicyNudges" => ServiceConfigurationType.PolicyNudges,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ServiceConfigurationType'.", value)),
		};
	}
}
/// <summary>
/// Parses GetRemindersTypeReminderType values.
/// </summary>
internal class GetRemindersTypeReminderTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>GetRemindersTypeReminderType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static GetRemindersTypeReminderType Parse(string value) {
		// Three reminder filters are accepted; anything else throws.
		return value switch {
			"All" => GetRemindersTypeReminderType.All,
			"Current" => GetRemindersTypeReminderType.Current,
			"Old" => GetRemindersTypeReminderType.Old,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'GetRemindersTypeReminderType'.", value)),
		};
	}
}

/// <summary>
/// Parses TeamMailboxLifecycleStateType values.
/// </summary>
internal class TeamMailboxLifecycleStateTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>TeamMailboxLifecycleStateType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static TeamMailboxLifecycleStateType Parse(string value) {
		// Lifecycle states not listed here throw InvalidOperationException.
		return value switch {
			"Active" => TeamMailboxLifecycleStateType.Active,
			"Closed" => TeamMailboxLifecycleStateType.Closed,
			"Unlinked" => TeamMailboxLifecycleStateType.Unlinked,
			"PendingDelete" => TeamMailboxLifecycleStateType.PendingDelete,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'TeamMailboxLifecycleStateType'.", value)),
		};
	}
}
/// <summary>
/// Parses UserConfigurationPropertyType values.
/// </summary>
internal class UserConfigurationPropertyTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>UserConfigurationPropertyType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static UserConfigurationPropertyType Parse(string value) {
		// "All" is parsed like any other member; this method does not combine the other values.
		return value switch {
			"Id" => UserConfigurationPropertyType.Id,
			"Dictionary" => UserConfigurationPropertyType.Dictionary,
			"XmlData" => UserConfigurationPropertyType.XmlData,
			"BinaryData" => UserConfigurationPropertyType.BinaryData,
			"All" => UserConfigurationPropertyType.All,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'UserConfigurationPropertyType'.", value)),
		};
	}
}
/// <summary>
/// Parses SharingDataType values.
/// </summary>
internal class SharingDataTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>SharingDataType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static SharingDataType Parse(string value) {
		// Only calendar and contacts sharing are recognised.
		return value switch {
			"Calendar" => SharingDataType.Calendar,
			"Contacts" => SharingDataType.Contacts,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'SharingDataType'.", value)),
		};
	}
}
/// <summary>
/// Parses SyncFolderItemsScopeType values.
/// </summary>
internal class SyncFolderItemsScopeTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>SyncFolderItemsScopeType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static SyncFolderItemsScopeType Parse(string value) {
		// Two scopes are accepted; anything else throws.
		return value switch {
			"NormalItems" => SyncFolderItemsScopeType.NormalItems,
			"NormalAndAssociatedItems" => SyncFolderItemsScopeType.NormalAndAssociatedItems,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'SyncFolderItemsScopeType'.", value)),
		};
	}
}
/// <summary>
/// Parses ResolveNamesSearchScopeType values.
/// </summary>
internal class ResolveNamesSearchScopeTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>ResolveNamesSearchScopeType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static ResolveNamesSearchScopeType Parse(string value) {
		// The combined scopes are distinct values, so "ActiveDirectoryContacts" and
		// "ContactsActiveDirectory" map to different members.
		return value switch {
			"ActiveDirectory" => ResolveNamesSearchScopeType.ActiveDirectory,
			"ActiveDirectoryContacts" => ResolveNamesSearchScopeType.ActiveDirectoryContacts,
			"Contacts" => ResolveNamesSearchScopeType.Contacts,
			"ContactsActiveDirectory" => ResolveNamesSearchScopeType.ContactsActiveDirectory,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ResolveNamesSearchScopeType'.", value)),
		};
	}
}
/// <summary>
/// Parses ConversationQueryTraversalType values.
/// </summary>
internal class ConversationQueryTraversalTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>ConversationQueryTraversalType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static ConversationQueryTraversalType Parse(string value) {
		// Only "Shallow" and "Deep" are valid here; "SoftDeleted" is accepted by the item and
		// folder traversal parsers but throws in this one.
		return value switch {
			"Shallow" => ConversationQueryTraversalType.Shallow,
			"Deep" => ConversationQueryTraversalType.Deep,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ConversationQueryTraversalType'.", value)),
		};
	}
}
/// <summary>
/// Parses ViewFilterType values.
/// </summary>
internal class ViewFilterTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>ViewFilterType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static ViewFilterType Parse(string value) {
		// Ten filter names are accepted; any other string throws.
		return value switch {
			"All" => ViewFilterType.All,
			"Flagged" => ViewFilterType.Flagged,
			"HasAttachment" => ViewFilterType.HasAttachment,
			"ToOrCcMe" => ViewFilterType.ToOrCcMe,
			"Unread" => ViewFilterType.Unread,
			"TaskActive" => ViewFilterType.TaskActive,
			"TaskOverdue" => ViewFilterType.TaskOverdue,
			"TaskCompleted" => ViewFilterType.TaskCompleted,
			"NoClutter" => ViewFilterType.NoClutter,
			"Clutter" => ViewFilterType.Clutter,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ViewFilterType'.", value)),
		};
	}
}
/// <summary>
/// Parses ItemQueryTraversalType values.
/// </summary>
internal class ItemQueryTraversalTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>ItemQueryTraversalType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static ItemQueryTraversalType Parse(string value) {
		// This set has "Associated" but no "Deep", unlike the folder traversal parser.
		return value switch {
			"Shallow" => ItemQueryTraversalType.Shallow,
			"SoftDeleted" => ItemQueryTraversalType.SoftDeleted,
			"Associated" => ItemQueryTraversalType.Associated,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ItemQueryTraversalType'.", value)),
		};
	}
}
/// <summary>
/// Parses CalendarItemCreateOrDeleteOperationType values.
/// </summary>
internal class CalendarItemCreateOrDeleteOperationTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>CalendarItemCreateOrDeleteOperationType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static CalendarItemCreateOrDeleteOperationType Parse(string value) {
		// This create/delete set has no "changed" variants; those are accepted only by the update
		// operation parser.
		return value switch {
			"SendToNone" => CalendarItemCreateOrDeleteOperationType.SendToNone,
			"SendOnlyToAll" => CalendarItemCreateOrDeleteOperationType.SendOnlyToAll,
			"SendToAllAndSaveCopy" => CalendarItemCreateOrDeleteOperationType.SendToAllAndSaveCopy,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'CalendarItemCreateOrDeleteOperationType'.", value)),
		};
	}
}
/// <summary>
/// Parses AffectedTaskOccurrencesType values.
/// </summary>
internal class AffectedTaskOccurrencesTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>AffectedTaskOccurrencesType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static AffectedTaskOccurrencesType Parse(string value) {
		// Two occurrence options are accepted; anything else throws.
		return value switch {
			"AllOccurrences" => AffectedTaskOccurrencesType.AllOccurrences,
			"SpecifiedOccurrenceOnly" => AffectedTaskOccurrencesType.SpecifiedOccurrenceOnly,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'AffectedTaskOccurrencesType'.", value)),
		};
	}
}
/// <summary>
/// Parses ConflictResolutionType values.
/// </summary>
internal class ConflictResolutionTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>ConflictResolutionType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static ConflictResolutionType Parse(string value) {
		// Three resolution modes are accepted; anything else throws.
		return value switch {
			"NeverOverwrite" => ConflictResolutionType.NeverOverwrite,
			"AutoResolve" => ConflictResolutionType.AutoResolve,
			"AlwaysOverwrite" => ConflictResolutionType.AlwaysOverwrite,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ConflictResolutionType'.", value)),
		};
	}
}
/// <summary>
/// Parses MessageDispositionType values.
/// </summary>
internal class MessageDispositionTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>MessageDispositionType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static MessageDispositionType Parse(string value) {
		// Three dispositions are accepted; anything else throws.
		return value switch {
			"SaveOnly" => MessageDispositionType.SaveOnly,
			"SendOnly" => MessageDispositionType.SendOnly,
			"SendAndSaveCopy" => MessageDispositionType.SendAndSaveCopy,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'MessageDispositionType'.", value)),
		};
	}
}
/// <summary>
/// Parses CalendarItemUpdateOperationType values.
/// </summary>
internal class CalendarItemUpdateOperationTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>CalendarItemUpdateOperationType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static CalendarItemUpdateOperationType Parse(string value) {
		// This set adds "SendOnlyToChanged" and "SendToChangedAndSaveCopy" to the three
		// create/delete options.
		return value switch {
			"SendToNone" => CalendarItemUpdateOperationType.SendToNone,
			"SendOnlyToAll" => CalendarItemUpdateOperationType.SendOnlyToAll,
			"SendOnlyToChanged" => CalendarItemUpdateOperationType.SendOnlyToChanged,
			"SendToAllAndSaveCopy" => CalendarItemUpdateOperationType.SendToAllAndSaveCopy,
			"SendToChangedAndSaveCopy" => CalendarItemUpdateOperationType.SendToChangedAndSaveCopy,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'CalendarItemUpdateOperationType'.", value)),
		};
	}
}
/// <summary>
/// Parses FolderQueryTraversalType values.
/// </summary>
internal class FolderQueryTraversalTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>FolderQueryTraversalType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static FolderQueryTraversalType Parse(string value) {
		// Three traversal modes are accepted; anything else throws.
		return value switch {
			"Shallow" => FolderQueryTraversalType.Shallow,
			"Deep" => FolderQueryTraversalType.Deep,
			"SoftDeleted" => FolderQueryTraversalType.SoftDeleted,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'FolderQueryTraversalType'.", value)),
		};
	}
}
/// <summary>
/// Parses ExchangeVersionType values.
/// </summary>
internal class ExchangeVersionTypeParser {
	/// <summary>
	/// Parses the string value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>ExchangeVersionType.</returns>
	/// <exception cref="System.InvalidOperationException"></exception>
	public static ExchangeVersionType Parse(string value) {
		// Service pack versions are separate strings, with an underscore, as in
		// "Exchange2010_SP1"; a version with no arm here throws.
		return value switch {
			"Exchange2007" => ExchangeVersionType.Exchange2007,
			"Exchange2007_SP1" => ExchangeVersionType.Exchange2007_SP1,
			"Exchange2010" => ExchangeVersionType.Exchange2010,
			"Exchange2010_SP1" => ExchangeVersionType.Exchange2010_SP1,
			"Exchange2010_SP2" => ExchangeVersionType.Exchange2010_SP2,
			"Exchange2013" => ExchangeVersionType.Exchange2013,
			"Exchange2013_SP1" => ExchangeVersionType.Exchange2013_SP1,
			_ => throw new System.InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ExchangeVersionType'.", value)),
		};
	}
}
#region base strong-type
/// <summary>
/// Base class of the element serializers.
/// </summary>
internal class ElementSerializerBase {
	/// <summary>
	/// constructor
	/// </summary>
	/// <param name="elementName"></param>
	/// <param name="xmlNamespace"></param>
	public ElementSerializerBase(string elementName, string xmlNamespace) {
		// Each serializer gets its own value writer, which holds no state.
		ValueWriter = new XmlValueWriter();
		ElementName = elementName;
		XmlNamespace = xmlNamespace;
	}

	/// <summary>
	/// prop ElementName
	/// </summary>
	public string ElementName { get; private set; }
	/// <summary>
	/// prop XmlNamespace
	/// </summary>
	public string XmlNamespace { get; private set; }
	/// <summary>
	/// prop ValueWriter
	/// </summary>
	protected XmlValueWriter ValueWriter { get; private set; }
	/// <summary>
	/// Writes the instance as this serializer's element (the envelope's table calls it by type);
	/// ElementWriter&lt;T&gt; writes it, a serializer with only a typed method of its own does not.
	/// </summary>
	public virtual void WriteContent(System.Xml.XmlWriter writer, object instance) {
		throw new System.NotSupportedException(GetType().Name + " writes through its typed method.");
	}
}
#endregion

#region Helper classes
/// <summary>
/// Writes values as xml elements or attributes.
/// </summary>
internal class XmlValueWriter {
	/// <summary>
	/// constructor
	/// </summary>
	public XmlValueWriter() {
	}

	/// <summary>
	/// Writes a string value.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="value"></param>
	public void WriteString(System.Xml.XmlWriter writer, string value) {
		writer.WriteValue(value);
	}

	/// <summary>
	/// Writes an int value.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="value"></param>
	/// <param name="name"></param>
	/// <param name="xmlNamespace"></param>
	/// <param name="options"></param>
	public void WriteInt(System.Xml.XmlWriter writer, int value, string name, string xmlNamespace, WriteOptions options) {
		WriteStart(writer, name, xmlNamespace, options);
		writer.WriteValue(value);
		WriteEnd(writer, options);
	}

	/// <summary>
	/// Writes a long value.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="value"></param>
	/// <param name="name"></param>
	/// <param name="xmlNamespace"></param>
	/// <param name="options"></param>
	public void WriteLong(System.Xml.XmlWriter writer, long value, string name, string xmlNamespace, WriteOptions options) {
		WriteStart(writer, name, xmlNamespace, options);
		writer.WriteValue(value);
		WriteEnd(writer, options);
	}

	/// <summary>
	/// Writes a double value.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="value"></param>
	/// <param name="name"></param>
	/// <param name="xmlNamespace"></param>
	/// <param name="options"></param>
	internal void WriteDouble(System.Xml.XmlWriter writer, double value, string name, string xmlNamespace, WriteOptions options) {
		WriteStart(writer, name, xmlNamespace, options);
		// WriteValue uses the XML schema text form for the double, independent of the current
		// culture.
		writer.WriteValue(value);
		WriteEnd(writer, options);
	}

	/// <summary>
	/// Writes a boolean value.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="value"></param>
	/// <param name="name"></param>
	/// <param name="xmlNamespace"></param>
	/// <param name="options"></param>
	public void WriteBoolean(System.Xml.XmlWriter writer, bool value, string name, string xmlNamespace, WriteOptions options) {
		WriteStart(writer, name, xmlNamespace, options);
		writer.WriteValue(value);
		WriteEnd(writer, options);
	}

	/// <summary>
	/// Writes a date time value.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="value"></param>
	/// <param name="name"></param>
	/// <param name="xmlNamespace"></param>
	/// <param name="options"></param>
	public void WriteDateTime(System.Xml.XmlWriter writer, System.DateTime value, string name, string xmlNamespace, WriteOptions options) {
		WriteStart(writer, name, xmlNamespace, options);
		// WriteValue writes the DateTime in the XML schema dateTime form.
		writer.WriteValue(value);
		WriteEnd(writer, options);
	}

	/// <summary>
	/// Writes a string value unless it is null.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="value"></param>
	/// <param name="name"></param>
	/// <param name="xmlNamespace"></param>
	/// <param name="options"></param>
	public void WriteNullableString(System.Xml.XmlWriter writer, string value, string name, string xmlNamespace, WriteOptions options) {
		// A null string writes nothing at all, not even an empty element, while an empty string
		// still writes an empty element.
		if (value != null) {
			WriteStart(writer, name, xmlNamespace, options);
			writer.WriteValue(value);
			WriteEnd(writer, options);
		}
	}

	/// <summary>
	/// Writes a byte array as base64 unless it is null or empty.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="value"></param>
	/// <param name="name"></param>
	/// <param name="xmlNamespace"></param>
	/// <param name="options"></param>
	public void WriteBytes(System.Xml.XmlWriter writer, byte[] value, string name, string xmlNamespace, WriteOptions options) {
		// Both null and zero-length arrays are skipped, so an empty byte array cannot be told
		// apart from a missing one in the output.
		if (value != null && value.Length > 0) {
			WriteStart(writer, name, xmlNamespace, options);
			// The bytes are written as base64 text, for example three bytes become four
			// characters.
			writer.WriteBase64(value, 0, value.Length);
			WriteEnd(writer, options);
		}
	}

	/// <summary>
	/// Writes an enum value.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="value"></param>
	/// <param name="name"></param>
	/// <param name="xmlNamespace"></param>
	/// <param name="options"></param>
	public void WriteEnum(System.Xml.XmlWriter writer, SysEnum value, string name, string xmlNamespace, WriteOptions options) {
		WriteStart(writer, name, xmlNamespace, options);
		// The enum text comes from EnumXmlWriter rather than from this class.
		EnumXmlWriter.WriteEnumValue(writer, value);
		WriteEnd(writer, options);
	}

	/// <summary>
	/// Writes a nil value.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="name"></param>
	/// <param name="xmlNamespace"></param>
	/// <param name="options"></param>
	// The generated writers call the methods above under these other names too.
	public void WriteString(System.Xml.XmlWriter writer, string value, string name, string xmlNamespace, WriteOptions options) { WriteNullableString(writer, value, name, xmlNamespace, options); }
	public void WriteStringXml(System.Xml.XmlWriter writer, string value, string name, string xmlNamespace, WriteOptions options) { WriteNullableString(writer, value, name, xmlNamespace, options); }
	public void WriteStringElement(System.Xml.XmlWriter writer, string value, string name, string xmlNamespace, WriteOptions options) { WriteNullableString(writer, value, name, xmlNamespace, options); }
	public void PutString(System.Xml.XmlWriter writer, string value, string name, string xmlNamespace, WriteOptions options) { WriteNullableString(writer, value, name, xmlNamespace, options); }
	public void PutText(System.Xml.XmlWriter writer, string value) { WriteString(writer, value); }
	public void WriteText(System.Xml.XmlWriter writer, string value) { WriteString(writer, value); }
	public void WriteValue(System.Xml.XmlWriter writer, string value) { WriteString(writer, value); }
	public void WriteInt32(System.Xml.XmlWriter writer, int value, string name, string xmlNamespace, WriteOptions options) { WriteInt(writer, value, name, xmlNamespace, options); }
	public void WriteIntXml(System.Xml.XmlWriter writer, int value, string name, string xmlNamespace, WriteOptions options) { WriteInt(writer, value, name, xmlNamespace, options); }
	public void WriteDoubleXml(System.Xml.XmlWriter writer, double value, string name, string xmlNamespace, WriteOptions options) { WriteDouble(writer, value, name, xmlNamespace, options); }
	public void WriteBool(System.Xml.XmlWriter writer, bool value, string name, string xmlNamespace, WriteOptions options) { WriteBoolean(writer, value, name, xmlNamespace, options); }
	public void WriteBooleanXml(System.Xml.XmlWriter writer, bool value, string name, string xmlNamespace, WriteOptions options) { WriteBoolean(writer, value, name, xmlNamespace, options); }
	public void WriteBooleanElement(System.Xml.XmlWriter writer, bool value, string name, string xmlNamespace, WriteOptions options) { WriteBoolean(writer, value, name, xmlNamespace, options); }
	public void PutBoolean(System.Xml.XmlWriter writer, bool value, string name, string xmlNamespace, WriteOptions options) { WriteBoolean(writer, value, name, xmlNamespace, options); }
	public void WriteDateTimeXml(System.Xml.XmlWriter writer, System.DateTime value, string name, string xmlNamespace, WriteOptions options) { WriteDateTime(writer, value, name, xmlNamespace, options); }
	public void PutDateTime(System.Xml.XmlWriter writer, System.DateTime value, string name, string xmlNamespace, WriteOptions options) { WriteDateTime(writer, value, name, xmlNamespace, options); }
	public void WriteBase64(System.Xml.XmlWriter writer, byte[] value, string name, string xmlNamespace, WriteOptions options) { WriteBytes(writer, value, name, xmlNamespace, options); }
	public void WriteBase64Binary(System.Xml.XmlWriter writer, byte[] value, string name, string xmlNamespace, WriteOptions options) { WriteBytes(writer, value, name, xmlNamespace, options); }
	public void WriteBase64BinaryXml(System.Xml.XmlWriter writer, byte[] value, string name, string xmlNamespace, WriteOptions options) { WriteBytes(writer, value, name, xmlNamespace, options); }
	public void WriteBinary(System.Xml.XmlWriter writer, byte[] value, string name, string xmlNamespace, WriteOptions options) { WriteBytes(writer, value, name, xmlNamespace, options); }
	public void WriteEnumXml(System.Xml.XmlWriter writer, SysEnum value, string name, string xmlNamespace, WriteOptions options) { WriteEnum(writer, value, name, xmlNamespace, options); }
	public void PutEnumValue(System.Xml.XmlWriter writer, SysEnum value, string name, string xmlNamespace, WriteOptions options) { WriteEnum(writer, value, name, xmlNamespace, options); }

	public void WriteNil(System.Xml.XmlWriter writer, string name, string xmlNamespace, WriteOptions options) {
		// The nil marker is written as an attribute in the xsi namespace inside the element just
		// started, using the xsi prefix registered at startup.
		WriteStart(writer, name, xmlNamespace, options);
		writer.WriteStartAttribute(XmlNamespaceRegistry.XsiPrefix, "nil", XmlNamespaceRegistry.XsiNamespace);
		// A bool is written as the XML text "true".
		writer.WriteValue(true);
		WriteEnd(writer, WriteOptions.NameOnly);
		WriteEnd(writer, options);
	}

	/// <summary>
	/// Starts an element or attribute.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="name"></param>
	/// <param name="xmlNamespace"></param>
	/// <param name="options"></param>
	private void WriteStart(System.Xml.XmlWriter writer, string name, string xmlNamespace, WriteOptions options) {
		// The prefix is looked up before the options are checked. An unregistered namespace
		// therefore throws ApplicationException even when only an attribute is being written.
		string text = XmlNamespaceRegistry.GetPrefixForNamespace(xmlNamespace);
		// Only Default2, which writes a prefixed element, and NameOnly, which writes an attribute
		// by local name alone, produce output. Any other option writes no start, and WriteEnd then
		// writes no end, so only the bare value is emitted.
		switch (options) {
			case WriteOptions.Default2:
				writer.WriteStartElement(text, name, xmlNamespace);
				break;
			case WriteOptions.NameOnly:
				writer.WriteStartAttribute(name);
				break;
		}
	}

	/// <summary>
	/// Ends an element or attribute.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="options"></param>
	private void WriteEnd(System.Xml.XmlWriter writer, WriteOptions options) {
		// The option passed here must match the one given to WriteStart, or the writer closes the
		// wrong kind of node.
		switch (options) {
			case WriteOptions.Default2:
				writer.WriteEndElement();
				break;
			case WriteOptions.NameOnly:
				writer.WriteEndAttribute();
				break;
		}
	}
}
#endregion

#region XmlNamespaceRegistry
/// <summary>
/// Maps xml namespace prefixes to namespaces and back.
/// </summary>
internal class XmlNamespaceRegistry {
	/// <summary>
	/// XsiPrefix
	/// </summary>
	public const string XsiPrefix = "xsi";
	/// <summary>
	/// SoapPrefix
	/// </summary>
	public const string SoapPrefix = "soap";
	/// <summary>
	/// MessagesPrefix
	/// </summary>
	public const string MessagesPrefix = "m";
	/// <summary>
	/// TypesPrefix
	/// </summary>
	public const string TypesPrefix = "t";
	/// <summary>
	/// XsiNamespace
	/// </summary>
	public const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";
	/// <summary>
	/// SoapEnvelopeNamespace
	/// </summary>
	public const string SoapEnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
	/// <summary>
	/// MessagesNamespace
	/// </summary>
	public const string MessagesNamespace = "http://schemas.microsoft.com/exchange/services/2006/messages";
	/// <summary>
	/// TypesNamespace
	/// </summary>
	public const string TypesNamespace = "http://schemas.microsoft.com/exchange/services/2006/types";

	/// <summary>
	/// The two maps must stay exact inverses: every prefix maps to one namespace and back.
	/// </summary>
	private static System.Collections.Generic.Dictionary<string, string> prefixToNamespace;
	private static System.Collections.Generic.Dictionary<string, string> namespaceToPrefix;

	/// <summary>
	/// static constructor
	/// </summary>
	static XmlNamespaceRegistry() {
		// The maps are created before any registration, because RegisterNamespace adds to them
		// directly.
		prefixToNamespace = [];
		namespaceToPrefix = [];
		// These four registrations give the fixed prefixes xsi, soap, m and t used in all written
		// output.
		RegisterNamespace(XsiPrefix, XsiNamespace);
		RegisterNamespace(SoapPrefix, SoapEnvelopeNamespace);
		RegisterNamespace(MessagesPrefix, MessagesNamespace);
		RegisterNamespace(TypesPrefix, TypesNamespace);
	}

	/// <summary>
	/// Registers a prefix for a namespace.
	/// </summary>
	/// <param name="prefix"></param>
	/// <param name="xmlNamespace"></param>
	public static void RegisterNamespace(string prefix, string xmlNamespace) {
		// Dictionary.Add throws ArgumentException on a duplicate key. Registering a prefix or a
		// namespace a second time therefore fails, and if only the namespace is a duplicate, the
		// prefix has already been added.
		prefixToNamespace.Add(prefix, xmlNamespace);
		namespaceToPrefix.Add(xmlNamespace, prefix);
	}

	/// <summary>
	/// Gets the prefix registered for a namespace.
	/// </summary>
	/// <param name="xmlNamespace"></param>
	/// <returns>System.String.</returns>
	/// <exception cref="System.ApplicationException"></exception>
	public static string GetPrefixForNamespace(string xmlNamespace) {
		// Lookups do not fall back to a generated prefix; every namespace written must be
		// registered first.
		if (!namespaceToPrefix.ContainsKey(xmlNamespace)) {
			throw new System.ApplicationException(string.Format("Xml namespace '{0}' is not registered.", xmlNamespace));
		}
		return namespaceToPrefix[xmlNamespace];
	}

	/// <summary>
	/// Gets the namespace registered for a prefix.
	/// </summary>
	/// <param name="prefix"></param>
	/// <returns>System.String.</returns>
	/// <exception cref="System.ApplicationException"></exception>
	public static string GetNamespaceForPrefix(string prefix) {
		// An unknown prefix throws instead of returning null.
		if (!prefixToNamespace.ContainsKey(prefix)) {
			throw new System.ApplicationException(string.Format("Prefix '{0}' is not registered.", prefix));
		}
		return prefixToNamespace[prefix];
	}
}
#endregion

#region Serializers
#region A StringElementSerializer
/// <summary>
/// Writes an element holding a string value.
/// </summary>
internal class StringElementSerializer : ElementWriter<ExtensibleElement> {
	/// <summary>
	/// constructor
	/// </summary>
	/// <param name="elementName"></param>
	/// <param name="xmlNamespace"></param>
	public StringElementSerializer(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace) {
	}

	/// <summary>
	/// Gets the registered serializer or creates and registers one.
	/// </summary>
	/// <param name="elementName"></param>
	/// <param name="xmlNamespace"></param>
	/// <returns>StringElementSerializer.</returns>
	public static StringElementSerializer GetOrCreate(string elementName, string xmlNamespace) {
		StringElementSerializer serializer = NamespacedObjectRegistry.FindObject<StringElementSerializer>(xmlNamespace + "/" + elementName);
		if (serializer == null) {
			serializer = new StringElementSerializer(elementName, xmlNamespace);
			// Once registered, later calls with the same name and namespace return this instance.
			NamespacedObjectRegistry.RegisterObject(serializer);
		}
		return serializer;
	}

	/// <summary>
	/// Writes the element.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="element"></param>
	public override void WriteContent(System.Xml.XmlWriter writer, ExtensibleElement element) {
		// A null element name writes only the value, with no wrapping element.
		if (ElementName != null) {
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
		}
		// The value is written as text content, so the surrounding element, if any, must already
		// be open.
		ValueWriter.WriteString(writer, element.Value);
		if (ElementName != null) {
			writer.WriteEndElement();
		}
	}
}
#endregion
#region B ResponseMessageContainerSerializer
/// <summary>
/// Writes an element holding a response message.
/// </summary>
internal class ResponseMessageContainerSerializer : ElementWriter<ResponseEnvelope> {
	/// <summary>
	/// responseMessageSerializer
	/// </summary>
	private ResponseMessageSerializer2 responseMessageSerializer;

	/// <summary>
	/// constructor
	/// </summary>
	/// <param name="elementName"></param>
	/// <param name="xmlNamespace"></param>
	public ResponseMessageContainerSerializer(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace) {
	}

	/// <summary>
	/// Gets the registered serializer or creates and registers one.
	/// </summary>
	/// <param name="elementName"></param>
	/// <param name="xmlNamespace"></param>
	/// <returns>ResponseMessageContainerSerializer.</returns>
	public static ResponseMessageContainerSerializer GetOrCreate(string elementName, string xmlNamespace) {
		// Uses the same cache key form as the other serializers, namespace, then "/", then element
		// name.
		ResponseMessageContainerSerializer serializer = NamespacedObjectRegistry.FindObject<ResponseMessageContainerSerializer>(xmlNamespace + "/" + elementName);
		if (serializer == null) {
			serializer = new ResponseMessageContainerSerializer(elementName, xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(serializer);
		}
		return serializer;
	}

	/// <summary>
	/// Writes the element.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="envelope"></param>
	public override void WriteContent(System.Xml.XmlWriter writer, ResponseEnvelope envelope) {
		// With a null element name the inner response message is written straight into the current
		// parent.
		if (ElementName != null) {
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
		}
		// A null response leaves the container empty; when an element name is set it is still
		// written as an empty element.
		if (envelope.Response != null) {
			// The inner serializer is fetched from the shared cache on each call and kept in a
			// field.
			responseMessageSerializer = ResponseMessageSerializer2.GetOrCreate("ResponseMessage", "http://schemas.microsoft.com/exchange/services/2006/messages");
			responseMessageSerializer.WriteContent(writer, envelope.Response);
		}
		if (ElementName != null) {
			writer.WriteEndElement();
		}
	}
}
#endregion
#region C ResponseMessageSerializer2
/// <summary>
/// Writes a response message element.
/// </summary>
internal class ResponseMessageSerializer2 : ElementWriter<ResponseBase> {
	/// <summary>
	/// messageXmlWriter
	/// </summary>
	private EmptyElementWriter messageXmlWriter;

	/// <summary>
	/// constructor
	/// </summary>
	/// <param name="elementName"></param>
	/// <param name="xmlNamespace"></param>
	public ResponseMessageSerializer2(string elementName, string xmlNamespace)
		: base(elementName, xmlNamespace) {
	}

	/// <summary>
	/// Gets the registered serializer or creates and registers one.
	/// </summary>
	/// <param name="elementName"></param>
	/// <param name="xmlNamespace"></param>
	/// <returns>ResponseMessageSerializer2.</returns>
	public static ResponseMessageSerializer2 GetOrCreate(string elementName, string xmlNamespace) {
		ResponseMessageSerializer2 serializer = NamespacedObjectRegistry.FindObject<ResponseMessageSerializer2>(xmlNamespace + "/" + elementName);
		if (serializer == null) {
			serializer = new ResponseMessageSerializer2(elementName, xmlNamespace);
			NamespacedObjectRegistry.RegisterObject(serializer);
		}
		return serializer;
	}

	/// <summary>
	/// Writes the element.
	/// </summary>
	/// <param name="writer"></param>
	/// <param name="response"></param>
	public override void WriteContent(System.Xml.XmlWriter writer, ResponseBase response) {
		// The response element is opened first so that the ResponseClass attribute below attaches
		// to it.
		if (ElementName != null) {
			writer.WriteStartElement(XmlNamespaceRegistry.GetPrefixForNamespace(XmlNamespace), ElementName, XmlNamespace);
		}
		// ResponseClass must be written before any child element. XmlWriter accepts attributes
		// only while the start tag is still open.
		ValueWriter.WriteEnum(writer, response.ResponseClass, "ResponseClass", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.NameOnly);
		// MessageText is left out entirely when it is null.
		ValueWriter.WriteNullableString(writer, response.MessageText, "MessageText", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
		// ResponseCode is written only when IsSuccess is true.
		if (response.IsSuccess) {
			ValueWriter.WriteEnum(writer, response.ResponseCode, "ResponseCode", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
		}
		if (response.HasWarnings) {
			// DescriptiveLinkKey carries the response's Index and is written only when HasWarnings
			// is true.
			ValueWriter.WriteInt(writer, response.Index, "DescriptiveLinkKey", "http://schemas.microsoft.com/exchange/services/2006/messages", WriteOptions.Default2);
		}
		// MessageXml is written only when Details is not null, and always after the other
		// children, so the element order is fixed.
		if (response.Details != null) {
			messageXmlWriter = EmptyElementWriter.GetOrCreate("MessageXml", "http://schemas.microsoft.com/exchange/services/2006/messages");
			messageXmlWriter.WriteXml(writer, response.Details);
		}
		// Closes the element opened at the start; with a null element name neither the start nor
		// the end is written.
		if (ElementName != null) {
			writer.WriteEndElement();
		}
	}
	#endregion
}
#endregion
