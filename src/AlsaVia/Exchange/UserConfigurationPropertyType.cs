namespace AlsaVia.Exchange;


/// <summary>
/// Gives each property its own bit, and All is the separate bit 0x10 rather than the OR of the
/// other four.
/// </summary>
internal enum UserConfigurationPropertyType
{
	Id = 0x1,
	Dictionary = 0x2,
	XmlData = 0x4,
	BinaryData = 0x8,
	All = 0x10
}
