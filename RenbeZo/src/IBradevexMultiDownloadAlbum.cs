/*
 * Declares an album multi-download call that returns nothing and passes image matches through the
 * callback's NotifyClient.
 */
namespace RenbeZo
{
    public interface IBradevexMultiDownloadAlbum
    {
        void MultiDownloadAlbum(int page, string artist, string album,
            IBradevexPluginCallback callback);
    }
}
