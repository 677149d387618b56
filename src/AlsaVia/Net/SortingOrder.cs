namespace AlsaVia.Net
{
	/// <summary>
	/// The order of a sort (used by the item comparers).
	/// </summary>
	public enum SortingOrder
	{
		Ascending,
		Descending
	}
}
