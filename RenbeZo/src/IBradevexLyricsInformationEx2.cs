namespace RenbeZo
{
	/// <summary>
	/// A two-step lookup. The search lists matches, and the chosen item's ID and Data are passed
	/// back to GetLyricsResult.
	/// </summary>
	public interface IBradevexLyricsInformationEx2
	{
		/// <summary>
		/// Method to get a lyrics search result for given parameters
		/// </summary>
		/// <param name="title">TrackTitle</param>
		/// <param name="artist">Track performer name</param>
		/// <param name="page">Requisited page (only one page is expected for this search)</param>
		/// <returns></returns>
		string GetLyricsSearch(string title, string artist, int page);

		/// <summary>
		/// Method to get a lyrics result for given parameters
		/// </summary>
		/// <param name="itemID">ID passed back as SearchResultItem.ID from a call
		/// to GetLyricsSearch method</param>
		/// <param name="data">Data passed back as SearchResultItem.Data from a call
		/// to GetLyricsSearch method</param> 
		/// <returns></returns>
		string GetLyricsResult(string itemID, string data);
	}
}
