namespace AlsaVia.Net;


/// <summary>
/// Code0 to Code11 have values matching their names, and Code99 is set explicitly to 99.
/// </summary>
internal enum ResultCode
{
	Code0,
	Code1,
	Code2,
	Code3,
	Code4,
	Code5,
	Code6,
	Code7,
	Code8,
	Code9,
	Code10,
	Code11,
	Code99 = 99
}
