/*
 * Declares enums with no explicit values, so each member is numbered from 0 in the order written.
 * An unassigned field of these types therefore holds its first member, such as None,
 * SendCancellation, CallerIdentity, Everyone or Default. Reordering or inserting members changes
 * the stored numbers.
 */
using System;

namespace AlsaVia.Exchange
{
    internal enum ClientIntentMeetingInquiryActionType
    {

        SendCancellation,

        ReviveMeeting,

        SendUpdateForMaster,

        MeetingAlreadyExists,

        ExistingOccurrence,

        HasDelegates,

        DeletedVersionNotFound,

        PairedCancellationFound,

        FailedToRevive,
    }

    internal enum CalendarPermissionReadAccessType
    {

        None,

        TimeOnly,

        TimeAndSubjectAndLocation,

        FullDetails,
    }

    /// <summary>
    /// None is 0 and Custom is 11, counting the twelve members in the order declared.
    /// </summary>
    internal enum CalendarPermissionLevelType
    {

        None,

        Owner,

        PublishingEditor,

        Editor,

        PublishingAuthor,

        Author,

        NoneditingAuthor,

        Reviewer,

        Contributor,

        FreeBusyTimeOnly,

        FreeBusyTimeAndSubjectAndLocation,

        Custom,
    }

    internal enum ClientAccessTokenTypeType
    {

        CallerIdentity,

        ExtensionCallback,

        ScopedToken,
    }

    internal enum ClientExtensionScopeType
    {

        None,

        User,

        Organization,

        Default,
    }

    internal enum ClientExtensionProvidedToType
    {

        Everyone,

        SpecificUsers,
    }

    internal enum ClientExtensionTypeType
    {

        Default,

        Private,

        MarketPlace,
    }
}
