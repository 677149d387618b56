/// <summary>
/// Internal contract for a data channel that reports its direction, writes with a flush mode, reads
/// into a buffer and completes. The enums that follow name reply stages, channel directions,
/// internal commands, session phases and data status.
/// </summary>
internal interface IDataTransferChannel
{
    DataChannelDirection Direction { get; }

    /// <summary>
    /// mode tells how far to flush the written bytes (None, Flush or Finish).
    /// </summary>
    void Write(byte[] buffer, int offset, int count, FlushMode mode);
    int Read(byte[] buffer, int offset, int count);
    int Complete();
}

internal enum ReplyStage
{
    None,
    Partial,
    Complete
}

internal enum DataChannelDirection
{
    Receive = 1,
    Send = 2,
    /// <summary>
    /// Both (3) is Receive | Send.
    /// </summary>
    Both = 3
}

internal enum InternalCommand
{
    Command1 = 1,
    Command2,
    Command3,
    Command4,
    Command5,
    Command6,
    Command7,
    Command8,
    Command9,
    Command10,
    Command11,
    Command12,
    Command13,
    Command14,
    Command15,
    Command16,
    Command17,
    Command18,
    Command19,
    Command20
}

internal enum SessionPhase
{
    Idle,
    Opening,
    Open,
    Closing
}

internal enum DataStatus
{
    None,
    Started,
    Active = 3,
    Paused,
    Aborted,
    Failed,
    /// <summary>
    /// Finished is set to 15 explicitly, while the other values are 0, 1 and then 3 to 6.
    /// </summary>
    Finished = 15
}
