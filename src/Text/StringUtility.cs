namespace Zentevo.Text
{
	public sealed class StringUtility
	{
		StringUtility()
		{
		}

		public static bool IsNullOrEmpty(string text)
		{
			return text == null || text.Length == 0;
		}

		public static bool StartsWith(string text, char value)
		{
			return !IsNullOrEmpty(text) && text[0] == value;
		}

		/// <summary>
		/// Compares ordinally, so the current culture does not change the result.
		/// </summary>
		public static bool StartsWith(string text, string value)
		{
			return text != null && text.StartsWith(value, System.StringComparison.Ordinal);
		}
	}
}
