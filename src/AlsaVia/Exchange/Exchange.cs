namespace AlsaVia.Exchange
{
    /// <summary>
    /// Represents the type of the CalendarItemTypeType element.
    /// </summary>
    internal enum CalendarItemTypeType
    {
        Single,

        Occurrence,

        Exception,

        RecurringMaster,
    }

    /// <summary>
    /// Values are explicit, so Best (0) is what an unset field holds. HTML is 1 here but 0 in
    /// BodyTypeType, so a value must never be cast from one of these enums to the other.
    /// </summary>
    internal enum BodyTypeResponseType
    {
        Best = 0,
        HTML = 1,
        Text = 2
    }

    /// <summary>
    /// HTML is 0, so an unset field of this type means HTML.
    /// </summary>
    internal enum BodyTypeType
    {
        HTML = 0,
        Text = 1
    }

    /// <summary>
    /// Represents the type of the AggregateOn element.
    /// </summary>
    internal enum AggregateType
    {
        Minimum,

        Maximum,
    }
}

namespace AlsaVia
{
    /// <summary>
    /// Default is 0, the value of any field of this type that is never assigned.
    /// </summary>
    internal enum CacheMode
    {
        Default = 0,

        Primary = 1,

        Secondary = 2
    }

    /// <summary>
    /// Unspecified is first and so 0, the value of a field of this type until it is assigned.
    /// </summary>
    internal enum SortDirection
    {
        Unspecified,
        Ascending,
        Descending,
        Custom
    }
}
