namespace RenbeZo
{
	/// <summary>
	/// A two-step lookup. The search lists matches, then the chosen item's ID and Data are passed
	/// back for the full result.
	/// </summary>
	public interface IBradevexTrackInformationEx
	{
		/// <summary>
		/// Method to get a artist search result for given parameters
		/// </summary>
		/// <param name="title">Track title</param>
		/// <param name="artist">Track artist</param>
		/// <param name="extraData">Extra data whatsoever. If nothing applicable pass an empty string (not null)</param>
		/// <param name="page">Requisited page (only one page is possible)</param>
		/// <returns></returns>
		string GetTrackInformationSearch(string title, string artist,
			string extraData, int page);

		/// <summary>
		/// Method to get a track result for given parameters
		/// </summary>
		/// <param name="itemID">ID passed back as SearchResultItem.ID from a call
		/// to GetTrackInformationSearch method</param>
		/// <param name="data">Data passed back as SearchResultItem.Data from a call
		/// to GetTrackInformationSearch method</param> 
		/// <returns></returns>
		string GetTrackInformationResult(string itemID, string data);
	}
}
