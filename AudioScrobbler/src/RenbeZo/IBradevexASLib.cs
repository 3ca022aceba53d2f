using System;
using System.Runtime.InteropServices;


namespace RenbeZo
{
    /// <summary>
    /// COM clients find this interface by this GUID through IDispatch; changing it breaks clients
    /// registered against the old one.
    /// </summary>
    [Guid("C53AE4F7-7AF9-47ba-A3A2-C8F15164018E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface IBradevexASLib
    {
       

        /// <summary>
        /// Marks the track as loved on Audioscrobbler
        /// </summary>
        /// <param name="artist">Artist Name</param>
        /// <param name="title">Track's title</param>
        [DispId(1)]
        void LoveTrack(string artist, string title);


        /// <summary>
        /// Marks the track as banned on Audioscrobbler
        /// </summary>
        /// <param name="artist">Artist name</param>
        /// <param name="title">Track Title</param>
        [DispId(2)]
        void BanTrack(string artist, string title);


        /// <summary>
        /// Append to the track the specified tag on Audioscrobbler
        /// </summary>
        /// <param name="artist">The artist</param>
        /// <param name="title">The title of the Track</param>
        /// <param name="tag">The tag of the track</param>
        [DispId(3)]
        void TagTrack(string artist, string title, string tag);

        /// <summary>
        /// TagArtist also takes a title, as it stands.
        /// </summary>
        [DispId(4)]
        void TagArtist(string artist, string title, string tag);


        /// <summary>
        /// Sets user data.
        /// </summary>
        /// <param name="userName">Audioscrobbler user name</param>
        /// <param name="password">user password</param>
        [DispId(5)]
        void SetUserData(string userName, string password);


        /// <summary>
        /// Adds the track to last.fm playlist.
        /// </summary>
        /// <param name="artist">artist</param>
        /// <param name="title">title</param>
        [DispId(6)]
        void AddToLastFMPlaylist(string artist, string title);



        /// <summary>
        /// DispIds must stay unique here; clients that cached a number keep calling by it, so keep
        /// numbers when renaming members.
        /// </summary>
        [DispId(7)]
        void UpdateTwitter(string username, string password, string tweet);

        [DispId(8)]
        string getMachineIP();



    }
}
