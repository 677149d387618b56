using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security.Authentication.ExtendedProtection;
using System.Xml;
using System.Xml.Serialization;
namespace AlsaVia.Exchange
{
	[GeneratedCode("wsdl", "4.0.30319.33440")]
	internal enum UserConfigurationPropertyType
    {
        All,
        
        BinaryData,
        
        Id,
        
        Dictionary,
        
        XmlData,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages")]
	[XmlRoot("UMCDRGroupByType", Namespace = "", IsNullable = false)]
	internal enum UMCDRGroupByType
    {
        Day,
        
        Month,
        
        Total,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages")]
	[XmlRoot("UMCDRFilterByType", Namespace = "", IsNullable = false)]
	internal enum UMCDRFilterByType
    {
        FilterByUser,
        
        FilterByDate,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages")]
	internal enum UserPhotoSizeType
    {
        HR48x48,
        
        HR64x64,
        
        HR96x96,
        
        HR120x120,
        
        HR240x240,
        
        HR360x360,
        
        HR432x432,
        
        HR504x504,
        
        HR648x648,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum DisableReasonType
    {
        NoReason,
        
        OutlookClientPerformance,
        
        OWAClientPerformance,
        
        MobileClientPerformance,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum ConversationNodeSortOrder
    {
        TreeOrderAscending,
        
        TreeOrderDescending,
        
        DateOrderAscending,
        
        DateOrderDescending,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages", IsNullable = false)]
	internal enum SearchPageDirectionType
    {
        Previous,
        
        Next,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum HoldActionType
    {
        Create,
        
        Update,
        
        Remove,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages", IsNullable = false)]
	internal enum SearchItemKindType
    {
        Email,
        
        Meetings,
        
        Tasks,
        
        Notes,
        
        Docs,
        
        Journals,
        
        Contacts,
        
        Im,
        
        Voicemail,
        
        Faxes,
        
        Posts,
        
        Rssfeeds,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum MessageTrackingReportTemplateType
    {
        Summary,
        
        RecipientPath,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages", IsNullable = false)]
	internal enum ServiceConfigurationType
    {
        PolicyNudges,
        
        MailTips,
        
        UnifiedMessagingConfiguration,
        
        ProtectionRules,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum GetRemindersTypeReminderType
    {
        All,
        
        Current,
        
        Old,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum TeamMailboxLifecycleStateType
    {
        Active,
        
        Closed,
        
        Unlinked,
        
        PendingDelete,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	internal enum SharingDataType
    {
        Calendar,
        
        Contacts,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages", IsNullable = false)]
	internal enum SyncFolderItemsScopeType
    {
        NormalItems,
        
        NormalAndAssociatedItems,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages", IsNullable = false)]
	internal enum ResolveNamesSearchScopeType
    {
        ActiveDirectory,
        
        ActiveDirectoryContacts,
        
        Contacts,
        
        ContactsActiveDirectory,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/messages", IsNullable = false)]
	internal enum ConversationQueryTraversalType
    {
        Shallow,
        
        Deep,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum ViewFilterType
    {
        All,
        
        Flagged,
        
        HasAttachment,
        
        ToOrCcMe,
        
        Unread,
        
        TaskActive,
        
        TaskOverdue,
        
        TaskCompleted,
        
        NoClutter,
        
        Clutter,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum ItemQueryTraversalType
    {
        Shallow,
        
        SoftDeleted,
        
        Associated,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum CalendarItemCreateOrDeleteOperationType
    {
        SendToNone,
        
        SendOnlyToAll,
        
        SendToAllAndSaveCopy,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum AffectedTaskOccurrencesType
    {
        AllOccurrences,
        
        SpecifiedOccurrenceOnly,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum ConflictResolutionType
    {
        NeverOverwrite,
        
        AutoResolve,
        
        AlwaysOverwrite,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum MessageDispositionType
    {
        SaveOnly,
        
        SendOnly,
        
        SendAndSaveCopy,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum CalendarItemUpdateOperationType
    {
        SendToNone,
        
        SendOnlyToAll,
        
        SendOnlyToChanged,
        
        SendToAllAndSaveCopy,
        
        SendToChangedAndSaveCopy,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum FolderQueryTraversalType
    {
        Shallow,
        
        Deep,
        
        SoftDeleted,
    }

	[GeneratedCode("wsdl", "4.0.30319.33440")]
	[Serializable()]
	[XmlType(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
	[XmlRoot(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types", IsNullable = false)]
	internal enum ExchangeVersionType
    {
        Exchange2007,
        
        Exchange2007_SP1,
        
        Exchange2010,
        
        Exchange2010_SP1,
        
        Exchange2010_SP2,
        
        Exchange2013,
        
        Exchange2013_SP1,
    }

	internal class UmcdrGroupByTypeSerializer
    {
        public static void WriteGroupByType(XmlWriter writer, UMCDRGroupByType value)
        {
            switch (value)
            {
                case UMCDRGroupByType.Day:
                case UMCDRGroupByType.Month:
                case UMCDRGroupByType.Total:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class UmcdrFilterByTypeSerializer
    {
        public static void WriteFilterByType(XmlWriter writer, UMCDRFilterByType value)
        {
            switch (value)
            {
                case UMCDRFilterByType.FilterByUser:
                case UMCDRFilterByType.FilterByDate:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class UserPhotoSizeTypeSerializer
    {
        public static void WritePhotoSizeType(XmlWriter writer, UserPhotoSizeType value)
        {
            switch (value)
            {
                case UserPhotoSizeType.HR48x48:
                case UserPhotoSizeType.HR64x64:
                case UserPhotoSizeType.HR96x96:
                case UserPhotoSizeType.HR120x120:
                case UserPhotoSizeType.HR240x240:
                case UserPhotoSizeType.HR360x360:
                case UserPhotoSizeType.HR432x432:
                case UserPhotoSizeType.HR504x504:
                case UserPhotoSizeType.HR648x648:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class DisableReasonTypeSerializer
    {
        public static void WriteDisableReason(XmlWriter writer, DisableReasonType value)
        {
            switch (value)
            {
                case DisableReasonType.NoReason:
                case DisableReasonType.OutlookClientPerformance:
                case DisableReasonType.OWAClientPerformance:
                case DisableReasonType.MobileClientPerformance:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class ConversationNodeSortOrderSerializer
    {
        public static void WriteNodeSortOrder(XmlWriter writer, ConversationNodeSortOrder value)
        {
            switch (value)
            {
                case ConversationNodeSortOrder.TreeOrderAscending:
                case ConversationNodeSortOrder.TreeOrderDescending:
                case ConversationNodeSortOrder.DateOrderAscending:
                case ConversationNodeSortOrder.DateOrderDescending:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class SearchPageDirectionTypeSerializer
    {
        public static void WritePageDirection(XmlWriter writer, SearchPageDirectionType value)
        {
            switch (value)
            {
                case SearchPageDirectionType.Previous:
                case SearchPageDirectionType.Next:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class HoldActionTypeSerializer
    {
        public static void WriteHoldAction(XmlWriter writer, HoldActionType value)
        {
            switch (value)
            {
                case HoldActionType.Create:
                case HoldActionType.Update:
                case HoldActionType.Remove:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class SearchItemKindTypeSerializer
    {
        public static void WriteSearchItemKind(XmlWriter writer, SearchItemKindType value)
        {
            switch (value)
            {
                case SearchItemKindType.Email:
                case SearchItemKindType.Meetings:
                case SearchItemKindType.Tasks:
                case SearchItemKindType.Notes:
                case SearchItemKindType.Docs:
                case SearchItemKindType.Journals:
                case SearchItemKindType.Contacts:
                case SearchItemKindType.Im:
                case SearchItemKindType.Voicemail:
                case SearchItemKindType.Faxes:
                case SearchItemKindType.Posts:
                case SearchItemKindType.Rssfeeds:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class MessageTrackingReportTemplateTypeSerializer
    {
        public static void WriteReportTemplate(XmlWriter writer, MessageTrackingReportTemplateType value)
        {
            switch (value)
            {
                case MessageTrackingReportTemplateType.Summary:
                case MessageTrackingReportTemplateType.RecipientPath:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class ServiceConfigurationTypeSerializer
    {
        public static void WriteServiceConfiguration(XmlWriter writer, ServiceConfigurationType value)
        {
            switch (value)
            {
                case ServiceConfigurationType.PolicyNudges:
                case ServiceConfigurationType.MailTips:
                case ServiceConfigurationType.UnifiedMessagingConfiguration:
                case ServiceConfigurationType.ProtectionRules:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class GetRemindersTypeReminderTypeSerializer
    {
        public static void WriteReminderType(XmlWriter writer, GetRemindersTypeReminderType value)
        {
            switch (value)
            {
                case GetRemindersTypeReminderType.All:
                case GetRemindersTypeReminderType.Current:
                case GetRemindersTypeReminderType.Old:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class TeamMailboxLifecycleStateTypeSerializer
    {
        public static void WriteLifecycleState(XmlWriter writer, TeamMailboxLifecycleStateType value)
        {
            switch (value)
            {
                case TeamMailboxLifecycleStateType.Active:
                case TeamMailboxLifecycleStateType.Closed:
                case TeamMailboxLifecycleStateType.Unlinked:
                case TeamMailboxLifecycleStateType.PendingDelete:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class UserConfigurationPropertyTypeSerializer
    {
        public static void WriteConfigurationProperty(XmlWriter writer, UserConfigurationPropertyType value)
        {
            switch (value)
            {
                case UserConfigurationPropertyType.All:
                case UserConfigurationPropertyType.BinaryData:
                case UserConfigurationPropertyType.Id:
                case UserConfigurationPropertyType.Dictionary:
                case UserConfigurationPropertyType.XmlData:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class SharingDataTypeSerializer
    {
        public static void WriteSharingData(XmlWriter writer, SharingDataType value)
        {
            switch (value)
            {
                case SharingDataType.Calendar:
                case SharingDataType.Contacts:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class SyncFolderItemsScopeTypeSerializer
    {
        public static void WriteSyncItemsScope(XmlWriter writer, SyncFolderItemsScopeType value)
        {
            switch (value)
            {
                case SyncFolderItemsScopeType.NormalItems:
                case SyncFolderItemsScopeType.NormalAndAssociatedItems:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class ResolveNamesSearchScopeTypeSerializer
    {
        public static void WriteResolveNamesScope(XmlWriter writer, ResolveNamesSearchScopeType value)
        {
            switch (value)
            {
                case ResolveNamesSearchScopeType.ActiveDirectory:
                case ResolveNamesSearchScopeType.ActiveDirectoryContacts:
                case ResolveNamesSearchScopeType.Contacts:
                case ResolveNamesSearchScopeType.ContactsActiveDirectory:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class ConversationQueryTraversalTypeSerializer
    {
        public static void WriteConversationTraversal(XmlWriter writer, ConversationQueryTraversalType value)
        {
            switch (value)
            {
                case ConversationQueryTraversalType.Shallow:
                case ConversationQueryTraversalType.Deep:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class ViewFilterTypeSerializer
    {
        public static void WriteViewFilter(XmlWriter writer, ViewFilterType value)
        {
            switch (value)
            {
                case ViewFilterType.All:
                case ViewFilterType.Flagged:
                case ViewFilterType.HasAttachment:
                case ViewFilterType.ToOrCcMe:
                case ViewFilterType.Unread:
                case ViewFilterType.TaskActive:
                case ViewFilterType.TaskOverdue:
                case ViewFilterType.TaskCompleted:
                case ViewFilterType.NoClutter:
                case ViewFilterType.Clutter:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class ItemQueryTraversalTypeSerializer
    {
        public static void WriteItemTraversal(XmlWriter writer, ItemQueryTraversalType value)
        {
            switch (value)
            {
                case ItemQueryTraversalType.Shallow:
                case ItemQueryTraversalType.SoftDeleted:
                case ItemQueryTraversalType.Associated:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class CalendarItemCreateOrDeleteOperationTypeSerializer
    {
        public static void WriteCalendarItemCreateOrDelete(XmlWriter writer, CalendarItemCreateOrDeleteOperationType value)
        {
            switch (value)
            {
                case CalendarItemCreateOrDeleteOperationType.SendToNone:
                case CalendarItemCreateOrDeleteOperationType.SendOnlyToAll:
                case CalendarItemCreateOrDeleteOperationType.SendToAllAndSaveCopy:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class AffectedTaskOccurrencesTypeSerializer
    {
        public static void WriteAffectedTaskOccurrences(XmlWriter writer, AffectedTaskOccurrencesType value)
        {
            switch (value)
            {
                case AffectedTaskOccurrencesType.AllOccurrences:
                case AffectedTaskOccurrencesType.SpecifiedOccurrenceOnly:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class ConflictResolutionTypeSerializer
    {
        public static void WriteConflictResolution(XmlWriter writer, ConflictResolutionType value)
        {
            switch (value)
            {
                case ConflictResolutionType.NeverOverwrite:
                case ConflictResolutionType.AutoResolve:
                case ConflictResolutionType.AlwaysOverwrite:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class MessageDispositionTypeSerializer
    {
        public static void WriteMessageDisposition(XmlWriter writer, MessageDispositionType value)
        {
            switch (value)
            {
                case MessageDispositionType.SaveOnly:
                case MessageDispositionType.SendOnly:
                case MessageDispositionType.SendAndSaveCopy:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class CalendarItemUpdateOperationTypeSerializer
    {
        public static void WriteCalendarItemUpdate(XmlWriter writer, CalendarItemUpdateOperationType value)
        {
            switch (value)
            {
                case CalendarItemUpdateOperationType.SendToNone:
                case CalendarItemUpdateOperationType.SendOnlyToAll:
                case CalendarItemUpdateOperationType.SendOnlyToChanged:
                case CalendarItemUpdateOperationType.SendToAllAndSaveCopy:
                case CalendarItemUpdateOperationType.SendToChangedAndSaveCopy:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class FolderQueryTraversalTypeSerializer
    {
        public static void WriteFolderTraversal(XmlWriter writer, FolderQueryTraversalType value)
        {
            switch (value)
            {
                case FolderQueryTraversalType.Shallow:
                case FolderQueryTraversalType.Deep:
                case FolderQueryTraversalType.SoftDeleted:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }

	internal class ExchangeVersionTypeSerializer
    {
        public static void WriteExchangeVersion(XmlWriter writer, ExchangeVersionType value)
        {
            switch (value)
            {
                case ExchangeVersionType.Exchange2007:
                case ExchangeVersionType.Exchange2007_SP1:
                case ExchangeVersionType.Exchange2010:
                case ExchangeVersionType.Exchange2010_SP1:
                case ExchangeVersionType.Exchange2010_SP2:
                case ExchangeVersionType.Exchange2013:
                case ExchangeVersionType.Exchange2013_SP1:
                    writer.WriteValue(value.ToString());
                    break;
                default:
                    throw new ArgumentOutOfRangeException("value", string.Format("Argument value '{0}' is out of range of valid values.", value));
            }
        }
    }
}
