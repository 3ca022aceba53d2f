namespace RenbeZo
{
    /// <summary>
    /// Returns an XML result string built the same way as BradevexPluginResult.toXML.
    /// </summary>
    public interface IBradevexAlbumInformationByMBID
    {
        /// <summary>
        /// Method to get album results by Musicbrainz id
        /// </summary>
        /// <param name="id">Musicbrainz id for the requested album</param>
        /// <param name="isPUID">
        /// Defines if passed identifier is a PUID (true) or
        /// a Musicbrainz track id (false)
        /// </param>
        /// <returns></returns>
        string GetAlbumResultByMBID(string id, string albumName, bool isPUID, bool noDialogs);
    }
}
