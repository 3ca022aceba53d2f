namespace RenbeZo
{
	/// <summary>
	/// A two-step lookup. GetAudioCDSearch lists candidate discs, then GetAudioCDResult takes back
	/// a chosen item's ID and Data.
	/// </summary>
	public interface IBradevexAudioCDInformationEx
	{
		/// <summary>
		/// Method to get a audio CD search result for given parameters
		/// </summary>
		/// <param name="cdDrive">CD drive letter</param>
		/// <param name="page">Requisited page (only one page
		/// is expected for this search)</param>
		/// <returns></returns>
		string GetAudioCDSearch(string cdDrive, int page);

		/// <summary>
		/// Method to get a album result for given parameters
		/// </summary>
		/// <param name="itemID">ID passed back as SearchResultItem.ID from a call
		/// to GetAudioCDSearch(string mediaArgExt, int page)</param>
		/// <param name="data">Data passed back as SearchResultItem.Data from a call
		/// to GetAudioCDSearch(string mediaArgExt, int page)</param> 
		/// <returns></returns>
		string GetAudioCDResult(string itemID, string data);
	}
}
