/*
 * Extends ResponseBase with one DateTime, DateTime.MinValue until assigned.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class TimeStampResponse : ResponseBase
    {
        public DateTime Timestamp;
    }
}
