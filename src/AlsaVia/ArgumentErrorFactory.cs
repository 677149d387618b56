namespace AlsaVia
{
	/// <summary>Messages the Ssh client's checks raise.</summary>
	internal static class ArgumentErrorFactory
	{
		/// <summary>The message for a component the licence does not cover.</summary>
		public static string GetComponentMessage(string component)
		{
			return string.Format("The licence does not cover the {0} component.", component);
		}
	}
}
