namespace AlsaVia.Net
{
	/// <summary>
	/// The listing format an FtpItem was parsed from (FtpItem.ItemType).
	/// </summary>
	internal enum FtpItemType2
	{
		NameOnly,
		Unknown,
		Custom,
		Unix,
		Vms,
		VmsPartial,
		Dos,
		Eplf,
		Mlsd,
		Tandem,
		Mailbox,
		MvsDataset,
		VxWorks,
		As400
	}
}
