/*
 * Maps the name of a response element, such as "GetItemResponseMessage", onto the ItemsChoiceType4
 * member of the same name. A single string switch holds 71 labels, each spelled exactly like its
 * member, and returns on the first whole-string, case-sensitive match. Null skips the switch. Any
 * name without a label, such as a typo or differently cased text, falls out of the switch to an
 * InvalidOperationException that names ItemsChoiceType4 and quotes the rejected input.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class ResponseMessageKindParser
    {
        /// <summary>
        /// The method needs no instance or setup and keeps no state between calls; each result
        /// depends only on the argument.
        /// </summary>
        public static ItemsChoiceType4 ParseResponseMessageKind(string value)
        {
            string text = value;
            string key = text;
            // Null is tested first, so only non-null keys reach the switch; null goes directly to
            // the throw, with '' shown in the message.
            if (key != null)
            {
                // Labels run in ordinal alphabetical order, which makes a missing or new name easy
                // to place. The order does not change results, because C# does not allow two
                // identical case labels in one switch.
                switch (key)
                {
                    // Example: "ApplyConversationActionResponseMessage" returns the member of the
                    // same name, while "applyConversationActionResponseMessage", with a lower-case
                    // first letter, matches nothing and throws.
                    case "ApplyConversationActionResponseMessage":
                        return ItemsChoiceType4.ApplyConversationActionResponseMessage;
                    case "ArchiveItemResponseMessage":
                        return ItemsChoiceType4.ArchiveItemResponseMessage;
                    // "ConvertIdResponseMessage" spells "Id" with a lower-case "d";
                    // "ConvertIDResponseMessage" does not match.
                    case "ConvertIdResponseMessage":
                        return ItemsChoiceType4.ConvertIdResponseMessage;
                    case "CopyFolderResponseMessage":
                        return ItemsChoiceType4.CopyFolderResponseMessage;
                    case "CopyItemResponseMessage":
                        return ItemsChoiceType4.CopyItemResponseMessage;
                    case "CreateAttachmentResponseMessage":
                        return ItemsChoiceType4.CreateAttachmentResponseMessage;
                    // "CreateFolderPathResponseMessage" and "CreateFolderResponseMessage" are
                    // separate labels, and the whole string is compared, so neither can be picked
                    // for the other.
                    case "CreateFolderPathResponseMessage":
                        return ItemsChoiceType4.CreateFolderPathResponseMessage;
                    case "CreateFolderResponseMessage":
                        return ItemsChoiceType4.CreateFolderResponseMessage;
                    case "CreateItemResponseMessage":
                        return ItemsChoiceType4.CreateItemResponseMessage;
                    case "CreateManagedFolderResponseMessage":
                        return ItemsChoiceType4.CreateManagedFolderResponseMessage;
                    // The create, delete, get and update user-configuration responses each have
                    // their own label, and all four end in "UserConfigurationResponseMessage".
                    case "CreateUserConfigurationResponseMessage":
                        return ItemsChoiceType4.CreateUserConfigurationResponseMessage;
                    case "DeleteAttachmentResponseMessage":
                        return ItemsChoiceType4.DeleteAttachmentResponseMessage;
                    case "DeleteFolderResponseMessage":
                        return ItemsChoiceType4.DeleteFolderResponseMessage;
                    case "DeleteItemResponseMessage":
                        return ItemsChoiceType4.DeleteItemResponseMessage;
                    case "DeleteUserConfigurationResponseMessage":
                        return ItemsChoiceType4.DeleteUserConfigurationResponseMessage;
                    case "EmptyFolderResponseMessage":
                        return ItemsChoiceType4.EmptyFolderResponseMessage;
                    // "ExpandDLResponseMessage" keeps its upper-case "DL"; input of
                    // "ExpandDlResponseMessage" gets the exception, not this member.
                    case "ExpandDLResponseMessage":
                        return ItemsChoiceType4.ExpandDLResponseMessage;
                    case "ExportItemsResponseMessage":
                        return ItemsChoiceType4.ExportItemsResponseMessage;
                    case "FindFolderResponseMessage":
                        return ItemsChoiceType4.FindFolderResponseMessage;
                    case "FindItemResponseMessage":
                        return ItemsChoiceType4.FindItemResponseMessage;
                    // Long names such as "FindMailboxStatisticsByKeywordsResponseMessage" must
                    // arrive complete; a truncated or shortened form has no label and throws.
                    case "FindMailboxStatisticsByKeywordsResponseMessage":
                        return ItemsChoiceType4.FindMailboxStatisticsByKeywordsResponseMessage;
                    case "FindPeopleResponseMessage":
                        return ItemsChoiceType4.FindPeopleResponseMessage;
                    case "GetAppManifestsResponseMessage":
                        return ItemsChoiceType4.GetAppManifestsResponseMessage;
                    case "GetAttachmentResponseMessage":
                        return ItemsChoiceType4.GetAttachmentResponseMessage;
                    case "GetClientAccessTokenResponseMessage":
                        return ItemsChoiceType4.GetClientAccessTokenResponseMessage;
                    case "GetClientExtensionResponseMessage":
                        return ItemsChoiceType4.GetClientExtensionResponseMessage;
                    case "GetConversationItemsResponseMessage":
                        return ItemsChoiceType4.GetConversationItemsResponseMessage;
                    case "GetDiscoverySearchConfigurationResponseMessage":
                        return ItemsChoiceType4.GetDiscoverySearchConfigurationResponseMessage;
                    case "GetEncryptionConfigurationResponseMessage":
                        return ItemsChoiceType4.GetEncryptionConfigurationResponseMessage;
                    case "GetEventsResponseMessage":
                        return ItemsChoiceType4.GetEventsResponseMessage;
                    case "GetFolderResponseMessage":
                        return ItemsChoiceType4.GetFolderResponseMessage;
                    case "GetHoldOnMailboxesResponseMessage":
                        return ItemsChoiceType4.GetHoldOnMailboxesResponseMessage;
                    case "GetItemResponseMessage":
                        return ItemsChoiceType4.GetItemResponseMessage;
                    case "GetNonIndexableItemDetailsResponseMessage":
                        return ItemsChoiceType4.GetNonIndexableItemDetailsResponseMessage;
                    case "GetNonIndexableItemStatisticsResponseMessage":
                        return ItemsChoiceType4.GetNonIndexableItemStatisticsResponseMessage;
                    // Five labels end in "Response" without "Message": this one,
                    // "GetRemindersResponse", "GetRoomListsResponse", "GetRoomsResponse" and
                    // "PerformReminderActionResponse". Adding "Message" to any of them, as in
                    // "GetRoomsResponseMessage", matches no label and throws.
                    case "GetPasswordExpirationDateResponse":
                        return ItemsChoiceType4.GetPasswordExpirationDateResponse;
                    case "GetPersonaResponseMessage":
                        return ItemsChoiceType4.GetPersonaResponseMessage;
                    case "GetRemindersResponse":
                        return ItemsChoiceType4.GetRemindersResponse;
                    // "GetRoomListsResponse" and "GetRoomsResponse" differ only after "GetRoom",
                    // and each returns its own member.
                    case "GetRoomListsResponse":
                        return ItemsChoiceType4.GetRoomListsResponse;
                    case "GetRoomsResponse":
                        return ItemsChoiceType4.GetRoomsResponse;
                    case "GetSearchableMailboxesResponseMessage":
                        return ItemsChoiceType4.GetSearchableMailboxesResponseMessage;
                    case "GetServerTimeZonesResponseMessage":
                        return ItemsChoiceType4.GetServerTimeZonesResponseMessage;
                    case "GetSharingFolderResponseMessage":
                        return ItemsChoiceType4.GetSharingFolderResponseMessage;
                    case "GetSharingMetadataResponseMessage":
                        return ItemsChoiceType4.GetSharingMetadataResponseMessage;
                    // "GetEventsResponseMessage" and "GetStreamingEventsResponseMessage" are
                    // separate labels that return separate members.
                    case "GetStreamingEventsResponseMessage":
                        return ItemsChoiceType4.GetStreamingEventsResponseMessage;
                    case "GetUserConfigurationResponseMessage":
                        return ItemsChoiceType4.GetUserConfigurationResponseMessage;
                    case "GetUserPhotoResponseMessage":
                        return ItemsChoiceType4.GetUserPhotoResponseMessage;
                    case "GetUserRetentionPolicyTagsResponseMessage":
                        return ItemsChoiceType4.GetUserRetentionPolicyTagsResponseMessage;
                    case "MarkAllItemsAsReadResponseMessage":
                        return ItemsChoiceType4.MarkAllItemsAsReadResponseMessage;
                    case "MarkAsJunkResponseMessage":
                        return ItemsChoiceType4.MarkAsJunkResponseMessage;
                    case "MoveFolderResponseMessage":
                        return ItemsChoiceType4.MoveFolderResponseMessage;
                    case "MoveItemResponseMessage":
                        return ItemsChoiceType4.MoveItemResponseMessage;
                    case "PerformReminderActionResponse":
                        return ItemsChoiceType4.PerformReminderActionResponse;
                    case "RefreshSharingFolderResponseMessage":
                        return ItemsChoiceType4.RefreshSharingFolderResponseMessage;
                    case "ResolveNamesResponseMessage":
                        return ItemsChoiceType4.ResolveNamesResponseMessage;
                    case "SearchMailboxesResponseMessage":
                        return ItemsChoiceType4.SearchMailboxesResponseMessage;
                    case "SendItemResponseMessage":
                        return ItemsChoiceType4.SendItemResponseMessage;
                    case "SendNotificationResponseMessage":
                        return ItemsChoiceType4.SendNotificationResponseMessage;
                    // The three "Set..." labels here, for client extension, encryption
                    // configuration and holds on mailboxes, each pair with a "Get..." label
                    // earlier in the switch that maps to a different member.
                    case "SetClientExtensionResponseMessage":
                        return ItemsChoiceType4.SetClientExtensionResponseMessage;
                    case "SetEncryptionConfigurationResponseMessage":
                        return ItemsChoiceType4.SetEncryptionConfigurationResponseMessage;
                    case "SetHoldOnMailboxesResponseMessage":
                        return ItemsChoiceType4.SetHoldOnMailboxesResponseMessage;
                    case "SubscribeResponseMessage":
                        return ItemsChoiceType4.SubscribeResponseMessage;
                    // "SyncFolderHierarchyResponseMessage" and "SyncFolderItemsResponseMessage"
                    // return different members, so the two sync responses stay distinct after
                    // parsing.
                    case "SyncFolderHierarchyResponseMessage":
                        return ItemsChoiceType4.SyncFolderHierarchyResponseMessage;
                    case "SyncFolderItemsResponseMessage":
                        return ItemsChoiceType4.SyncFolderItemsResponseMessage;
                    case "UnsubscribeResponseMessage":
                        return ItemsChoiceType4.UnsubscribeResponseMessage;
                    case "UpdateFolderResponseMessage":
                        return ItemsChoiceType4.UpdateFolderResponseMessage;
                    // "UpdateItemInRecoverableItemsResponseMessage" and
                    // "UpdateItemResponseMessage" both begin with "UpdateItem" but are compared
                    // whole, so each returns its own member.
                    case "UpdateItemInRecoverableItemsResponseMessage":
                        return ItemsChoiceType4.UpdateItemInRecoverableItemsResponseMessage;
                    case "UpdateItemResponseMessage":
                        return ItemsChoiceType4.UpdateItemResponseMessage;
                    case "UpdateMailboxAssociationResponseMessage":
                        return ItemsChoiceType4.UpdateMailboxAssociationResponseMessage;
                    case "UpdateUserConfigurationResponseMessage":
                        return ItemsChoiceType4.UpdateUserConfigurationResponseMessage;
                    case "UploadItemsResponseMessage":
                        return ItemsChoiceType4.UploadItemsResponseMessage;
                }
            }
            // Reached for null, an empty string or any element name missing from the 71 labels. A
            // new response name therefore needs both a case here and a member in ItemsChoiceType4,
            // or it throws.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ItemsChoiceType4'.", value));
        }
    }
}
