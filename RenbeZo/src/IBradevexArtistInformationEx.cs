namespace RenbeZo
{
    /// <summary>
    /// A two-step lookup. The search returns results, then one chosen item's ID and Data are passed
    /// back to get the full result.
    /// </summary>
    public interface IBradevexArtistInformationEx
    {
        /// <summary>
        /// Method to get a artist search result for given parameters
        /// </summary>
        /// <param name="artist">Artist name</param>
        /// <param name="page">Requisited page (only one page is possible)</param>
        /// <returns></returns>
        string GetArtistSearch(string artist, int page);

        /// <summary>
        /// Method to get a album result for given parameters
        /// </summary>
        /// <param name="itemID">
        /// ID passed back as SearchResultItem.ID from a call
        /// to GetArtistSearch method
        /// </param>
        /// <param name="data">
        /// Data passed back as SearchResultItem.Data from a call
        /// to GetArtistSearch method
        /// </param> 
        /// <returns></returns>
        string GetArtistResult(string itemID, string data);
    }
}
