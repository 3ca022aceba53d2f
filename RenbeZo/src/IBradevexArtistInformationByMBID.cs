namespace RenbeZo
{
	/// <summary>
	/// Returns an XML result string. isPUID selects how the id is interpreted.
	/// </summary>
	public interface IBradevexArtistInformationByMBID
	{
		/// <summary>
		/// Method to get artist results by Musicbrainz id
		/// </summary>
		/// <param name="id">Musicbrainz id for the requested artist</param>
		/// <returns></returns>
        string GetArtistResultByMBID(string id, bool isPUID);
	}
}
