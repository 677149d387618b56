/*
 * Defines two enums: a channel's lifecycle stage and a proxy attempt's outcome.
 */
namespace AlsaVia
{
    enum ChannelStage
    {
        Idle = 0,
        Opened = 1,
        Closed = 2,
    }


    enum ProxyResult
    {
        Success = 0,
        Retry = 1,
        Failed = 2,
        Cancelled = 3,
    }
}
