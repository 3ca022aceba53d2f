namespace RenbeZo
{
    /// <summary>
    /// Interface to be implemented if you want album reviews
    /// </summary>
    public interface IBradevexAlbumReview
    {
        /// <summary>
        /// Method to get an album review with title and artist
        /// </summary>
        /// <param name="title">Album title</param>
        /// <param name="artist">Album artist</param>
        /// <returns></returns>
        string GetAlbumReview(string title, string artist);
    }
}
