/*
 * Translates between the library's public enums and the Exchange schema enums used in requests and
 * replies. Each method is a plain switch with no shared state. Methods that turn a caller's value
 * into a request value throw an argument-out-of-range error from ArgumentErrors for any unlisted
 * value. The two that read server values, ToMailPriority and ToBodyFormat, throw
 * MsExchangeException with ParsingError instead, so a bad reply surfaces as a parsing failure
 * rather than as a caller mistake.
 */
using AlsaVia.Exchange;
using AlsaVia.Mail;
namespace AlsaVia.Net
{
    static class ExchangeEnumMapper
    {
        /// <summary>
        /// Only Shallow and Deep are accepted; any other value, including an integer cast to the
        /// enum, reaches the default and throws.
        /// </summary>
        public static FolderQueryTraversalType ToFolderQueryTraversalType(MsExchangeTraversalScope ewsTraversalScope)
        {
            switch (ewsTraversalScope)
            {
                case MsExchangeTraversalScope.Shallow:
                    return FolderQueryTraversalType.Shallow;
                case MsExchangeTraversalScope.Deep:
                    return FolderQueryTraversalType.Deep;
                default:
                    throw ArgumentErrors.ArgumentOutOfRange("mode", ewsTraversalScope, "Argument is out of range of valid values.");
            }
        }

        /// <summary>
        /// The three levels map one to one, so a value passed through this method and then
        /// ToMailPriority comes back unchanged.
        /// </summary>
        public static ImportanceChoicesType ToImportanceChoice(MailPriority mailPriority)
        {
            switch (mailPriority)
            {
                case MailPriority.Low:
                    return ImportanceChoicesType.Low;
                case MailPriority.Normal:
                    return ImportanceChoicesType.Normal;
                case MailPriority.High:
                    return ImportanceChoicesType.High;
                default:
                    throw ArgumentErrors.ArgumentOutOfRange("importance", mailPriority, "Argument is out of range of valid values.");
            }
        }

        /// <summary>
        /// Reads an importance value from a server reply; anything outside Low, Normal and High is
        /// treated as malformed data rather than a bad argument.
        /// </summary>
        public static MailPriority ToMailPriority(ImportanceChoicesType importanceChoicesType)
        {
            switch (importanceChoicesType)
            {
                case ImportanceChoicesType.Low:
                    return MailPriority.Low;
                case ImportanceChoicesType.Normal:
                    return MailPriority.Normal;
                case ImportanceChoicesType.High:
                    return MailPriority.High;
                default:
                    // The ParsingError status marks the failure as coming from the reply content.
                    throw new MsExchangeException(
                        "Unexpected importance value received from the server.",
                        MsExchangeExceptionStatus.ParsingError);
            }
        }

        /// <summary>
        /// Root becomes msgfolderroot and PublicFolders becomes publicfoldersroot; every other
        /// listed folder keeps its name in lower case.
        /// </summary>
        public static DistinguishedFolderIdNameType ToDistinguishedFolderId(MsExchangeSpecialFolder ewsSpecialFolder)
        {
            switch (ewsSpecialFolder)
            {
                case MsExchangeSpecialFolder.Root:
                    return DistinguishedFolderIdNameType.msgfolderroot;
                case MsExchangeSpecialFolder.Inbox:
                    return DistinguishedFolderIdNameType.inbox;
                case MsExchangeSpecialFolder.Drafts:
                    return DistinguishedFolderIdNameType.drafts;
                case MsExchangeSpecialFolder.Calendar:
                    return DistinguishedFolderIdNameType.calendar;
                case MsExchangeSpecialFolder.Tasks:
                    return DistinguishedFolderIdNameType.tasks;
                case MsExchangeSpecialFolder.Contacts:
                    return DistinguishedFolderIdNameType.contacts;
                case MsExchangeSpecialFolder.DeletedItems:
                    return DistinguishedFolderIdNameType.deleteditems;
                case MsExchangeSpecialFolder.JunkEmail:
                    return DistinguishedFolderIdNameType.junkemail;
                case MsExchangeSpecialFolder.Outbox:
                    return DistinguishedFolderIdNameType.outbox;
                case MsExchangeSpecialFolder.SentItems:
                    return DistinguishedFolderIdNameType.sentitems;
                case MsExchangeSpecialFolder.PublicFolders:
                    return DistinguishedFolderIdNameType.publicfoldersroot;
                default:
                    throw ArgumentErrors.ArgumentOutOfRange("specialFolder", ewsSpecialFolder, "Argument is out of range of valid values.");
            }
        }

        /// <summary>
        /// Called from IndexedPageView's constructor, so an invalid origin fails when the page view
        /// is created, not when the request is sent.
        /// </summary>
        public static IndexBasePointType ToIndexBasePoint(MsExchangeIndexOrigin ewsIndexOrigin)
        {
            switch (ewsIndexOrigin)
            {
                case MsExchangeIndexOrigin.Beginning:
                    return IndexBasePointType.Beginning;
                case MsExchangeIndexOrigin.End:
                    return IndexBasePointType.End;
                default:
                    throw ArgumentErrors.ArgumentOutOfRange(
                        "indexOrigin",
                        ewsIndexOrigin,
                        "Argument is out of range of valid values.");
            }
        }

        /// <summary>
        /// Text maps to Text and Html to HTML; ToBodyFormat is the inverse for values read back
        /// from the server.
        /// </summary>
        public static BodyTypeType ToBodyType(MsExchangeBodyFormat ewsBodyFormat)
        {
            switch (ewsBodyFormat)
            {
                case MsExchangeBodyFormat.Text:
                    return BodyTypeType.Text;
                case MsExchangeBodyFormat.Html:
                    return BodyTypeType.HTML;
                default:
                    throw ArgumentErrors.ArgumentOutOfRange("format", ewsBodyFormat, "Argument is out of range of valid values.");
            }
        }

        public static MsExchangeBodyFormat ToBodyFormat(BodyTypeType bodyTypeType)
        {
            switch (bodyTypeType)
            {
                case BodyTypeType.Text:
                    return MsExchangeBodyFormat.Text;
                case BodyTypeType.HTML:
                    return MsExchangeBodyFormat.Html;
                default:
                    throw new MsExchangeException(
                        "Unexpected body type value received from the server.",
                        MsExchangeExceptionStatus.ParsingError);
            }
        }

        /// <summary>
        /// Permanent is sent as HardDelete, while MoveToDeletedItems keeps the same name on both
        /// sides.
        /// </summary>
        public static DisposalType ToDisposalType(MsExchangeDeleteMode ewsDeleteMode)
        {
            switch (ewsDeleteMode)
            {
                case MsExchangeDeleteMode.MoveToDeletedItems:
                    return DisposalType.MoveToDeletedItems;
                case MsExchangeDeleteMode.Permanent:
                    return DisposalType.HardDelete;
                default:
                    throw ArgumentErrors.ArgumentOutOfRange("deleteMode", ewsDeleteMode, "Argument is out of range of valid values.");
            }
        }

        /// <summary>
        /// Returns the decimal text of the enum's underlying integer, not its name. The switch only
        /// guards the range: None, Completed and Flagged pass through, and any other value throws.
        /// </summary>
        public static string ToFlagStatusString(MsExchangeFlagStatus ewsFlagStatus)
        {
            switch (ewsFlagStatus)
            {
                case MsExchangeFlagStatus.None:
                case MsExchangeFlagStatus.Completed:
                case MsExchangeFlagStatus.Flagged:
                    return ((int)ewsFlagStatus).ToString();
                default:
                    throw ArgumentErrors.ArgumentOutOfRange("flagStatus", ewsFlagStatus, "Argument is out of range of valid values.");
            }
        }
    }
}
