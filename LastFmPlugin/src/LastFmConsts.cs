namespace LastFmPlugin
{
	/// <summary>
	/// Values shared by the plugin's requests.
	/// </summary>
	public class LastFmConsts
	{
		/// <summary>
		/// Language codes by LanguageIndex; index 0 is the service's default language.
		/// </summary>
		private static readonly string[] languageCodes = { "", "en", "de", "es", "fr", "it", "ja", "pl", "pt", "ru", "sv", "tr", "zh" };

		/// <summary>
		/// The request's language argument ("&amp;lang=" and the code), or "" for the default
		/// language.
		/// </summary>
		public static string getLanguageArg()
		{
			int index = LastFmPluginConfig.Default.LanguageIndex;
			if (index <= 0 || index >= languageCodes.Length)
				return string.Empty;
			return "&lang=" + languageCodes[index];
		}
	}
}
