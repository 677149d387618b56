namespace AlsaVia.Net;

using System;

/// <summary>
/// Every combination includes the Id bit 0x1; for example, Envelope 0xD is Fast 0x5 plus bit 0x8.
/// </summary>
[Flags]
public enum MsExchangeItemFields
{
	Id = 0x1,
	Default = 0x3,
	Fast = 0x5,
	Envelope = 0xD,
	Body = 0x11,
	AttachmentInfo = 0x21,
	Info = 0x6D,
	Full = 0xFF
}
