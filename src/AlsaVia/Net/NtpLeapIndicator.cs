namespace AlsaVia.Net
{
    /// <summary>
    /// Names the four NTP leap indicator values, numbered zero to three.
    /// </summary>
    public enum NtpLeapIndicator
    {
        NoLeap,
        OneSecondMore,
        OneSecondLess,
        AlarmCondition
    }
}
