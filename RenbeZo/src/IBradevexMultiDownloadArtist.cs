/*
 * Declares the artist counterpart, taking no album name, with the same page and callback
 * parameters.
 */
namespace RenbeZo
{
    public interface IBradevexMultiDownloadArtist
    {
        void MultiDownloadArtist(int page, string artist,
            IBradevexPluginCallback callback);
    }
}
