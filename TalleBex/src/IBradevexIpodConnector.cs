using System;
using System.Runtime.InteropServices;
using SharePodLib.Parsers.iTunesDB;
using SharePodLib;
using System.Xml.XPath;
using System.Xml.Serialization;

using Cri = System.Runtime.InteropServices.ComInterfaceType;
using TagLib;

namespace TalleBex
{
    /// <summary>
    /// IDispatch-only COM interface. The DispIds are the late-bound contract with clients, so
    /// renumbering or reusing one breaks existing callers.
    /// </summary>
    [InterfaceType(Cri.InterfaceIsIDispatch)]
    [Guid("E388EE52-E981-4a00-92EE-49C9D3BD31BD")]
    public interface IBradevexIpodConnector
    {
        [DispId(1)]
        int NumberOfConnectedDevices();
        [DispId(2)]
        string DeviceName(int deviceIndex);
        [DispId(3)]
        string ExportDeviceInformation(int deviceIndex);
        /// <summary>
        /// tagObject supplies the track tags. The new track's ID can then be read from
        /// LastAddedTrackID.
        /// </summary>
        [DispId(4)]
        int SendFileToDevice(int deviceIndex, string fileName, IBradevexIpodTagHandler tagObject, int addToPlaylistIndex);
        [DispId(5)]
        string GetFileList(int deviceIndex);
        /// <summary>
        /// Holds the message of the last failed call, for clients that cannot catch .NET
        /// exceptions.
        /// </summary>
        [DispId(6)]
        string LastError
        {
            get;
        }
        /// <summary>
        /// Looks for a track by these tags, so the client can avoid sending a duplicate.
        /// </summary>
        [DispId(7)]
        bool TrackExists(int deviceIndex, string title, string artist, string album, int currentTrack, int length);
        /// <summary>
        /// LockDevice and UnlockDevice bracket a batch of changes. SaveDatabaseChanges writes them
        /// to the device.
        /// </summary>
        [DispId(8)]
        void LockDevice(int deviceIndex);
        [DispId(9)]
        void UnlockDevice(int deviceIndex);
        [DispId(10)]
        void SaveDatabaseChanges(int deviceIndex);
        [DispId(11)]
        int NumberOfTracks(int deviceIndex);
        [DispId(12)]
        IBradevexIpodTagHandler GetTrack(int deviceIndex, int trackIndex);
        [DispId(13)]
        int FreeSpaceAvailable(int deviceIndex);
        [DispId(14)]
        bool IsWritable(int deviceIndex);
        /// <summary>
        /// xmlListOfTracks is an XML list naming the tracks. lockDevice says whether the call locks
        /// the device itself.
        /// </summary>
        [DispId(15)]
        void DeleteTracks(int deviceIndex, string xmlListOfTracks, bool lockDevice);
        /// <summary>
        /// The ID of the track most recently sent. Pass it as trackID to the AddArt calls.
        /// </summary>
        [DispId(16)]
        int LastAddedTrackID
        {
            get;
        }
        [DispId(17)]
        int AddArtFromFile(int deviceIndex, string artFile, int trackID);
        /// <summary>
        /// Reuses art already on the device, given by artID, rather than sending a new image.
        /// </summary>
        [DispId(18)]
        void AddArtFromLink(int deviceIndex, int artID, int trackID);
        [DispId(19)]
        void EjectDevice(int deviceIndex);
        /// <summary>
        /// The native window handle, passed as an int, used to own any windows the library shows.
        /// </summary>
        [DispId(20)]
        void SetOwnerWindowHandle(int hWndUnmanaged);
        [DispId(21)]
        void SetNotificationObject(IBradevexIPodNotificationObjectEx notificationObject);
        [DispId(22)]
        void RemoveListeners();
        [DispId(23)]
        void CopyTracksFromDevice(int deviceIndex, string xmlListOfTracks, string destinationDir);

        [DispId(24)]
        //Returns the number of user playlists (returns 0 for masterPlaylist)
        int PlaylistsCount(int deviceIndex);

        [DispId(25)]


        //Returns the playlist info 
        //This function does NOT return info on the OTG playlist
        //To get said info, use the OTG specific functions
        void GetPlaylistInfo(int deviceIndex, int playlistIndex, out int numberOfTracks, out string playlistName, out bool isMaster);

        [DispId(26)]
        IBradevexIpodTagHandler GetTrackFromPlaylist(int deviceIndex, int playlistIndex, int trackIndex);

        [DispId(27)]
        void CopyTrackFromDevice(int deviceIndex, int trackID, string destinationDir);

        /// <summary>
        /// xmlListOfTracks gives the new track order for the playlist.
        /// </summary>
        [DispId(28)]
        void UpdatePlaylistOrder(int deviceIndex, int playlistIndex, string xmlListOfTracks);

        [DispId(29)]
        void CreateNewPlaylist(int deviceIndex, string newName);

        [DispId(30)]
        void DeletePlaylist(int deviceIndex, int playlistIndex);

        [DispId(31)]
        void ChangePlaylistName(int deviceIndex, int playlistIndex, string newName);

        [DispId(32)]
        void DeleteTracksFromPlaylist(int deviceIndex, int playlistIndex, string xmlListOfTracks, bool lockDevice);

        [DispId(33)]
        void CopyFilesToPlaylist(int deviceIndex, int playlistIndex, string xmlListOfTracks);
        
        //Gets the number of On The Go playlist tracks in an On The Go playlist
        //Returns 0 for playlistIndex == 0 (masterPlaylist)
        [DispId(34)]
        int NumberOfTracksInOTGPlaylist(int deviceIndex, int playlistIndex);
        
        //Gets the ID of the i'th track in the On The Go playlist 
        //playlistIndex and trackNumber start from zero
        //trackNumber must be less than the result of NumberOfTracksInOTGPlaylist
        [DispId(35)]
        int OTGTrackID(int deviceIndex, int playlistIndex, int trackNumber);
        /// <summary>
        /// trackID is the device track ID, not a position in a playlist.
        /// </summary>
        [DispId(36)]
        IBradevexIpodTagHandler GetTrackByID(int deviceIndex, int trackID);
        
        /// <summary>
        /// playlistIndex is an On The Go playlist index, as counted by NumberOfOTGPlaylists.
        /// </summary>
        [DispId(37)]
        void CreatePlaylistFromOTG(int deviceIndex, int playlistIndex, string playlistName);
        
        [DispId(38)]
        string SuggestedOTGName(int deviceIndex);
        
        [DispId(39)]
        void DeleteOTGPlaylist(int deviceIndex, int playlistIndex);

        //This will only be called from the .NET Framework C# interface
        //This function must be called once before any call to the device(s);
        [DispId(40)]
        void InitControl(string name, string key);
        
        [DispId(41)]
        int NumberOfOTGPlaylists(int deviceIndex);

        //Returns the last added playlist ID (and sets the variable to 0 ready for next one)
        //Returns 0 if none added recently
        //This serves as confirmation a playlist has been added
        //rather than remove the playlist again
        [DispId(42)]
        int LastAddedPlaylistID
        {
            get;
        }
        /// <summary>
        /// Single-track form of CopyFilesToPlaylist.
        /// </summary>
        [DispId(43)]
        void CopyFileToPlaylist(int deviceIndex, int playlistIndex, int trackID);

        [DispId(44)]
        void DeleteTrackFromPlaylist(int deviceIndex, int playlistIndex, int trackID, string playlistsListXML);
        //Determines if a specified device supports the OnTheGo playlists
        [DispId(45)]
        bool SupportsOTG(int deviceIndex);
        //Sets the device that was last diosconnected or connected to the computer.
        //This can be used when a value is returned from notification client to find out
        //which device was removed
        //If both a device was connected and another removed, this shows the last of these interactions, not both
        //If no device operations have happened since the DLL was loaded, it will return an empty string
        [DispId(46)]
        string LastNotificationDevice
        {
            get;
        }
        /// <summary>
        /// Rescans connected devices. deviceIndex values taken before this call may then refer to a
        /// different device.
        /// </summary>
        [DispId(47)]
        void refreshDeviceList();

        //Determins whether a iDevice is still alive and connected
        //We do not use this ourseles, but expose it in case a client program wants to know that the device is still connected
        [DispId(48)]
        bool DeviceIsAlive(int deviceIndex);

        //As of 4.0.0.1, these functions do nothing. However, they are potentially useful for a device that needs synchronizing with other hardware. As such, they have been retained for future use.
        [DispId(49)]
        void StartSync(int deviceIndex);
        [DispId(50)]
        void EndSync(int deviceIndex);
        //A debugging fucntion
        [DispId(51)]
        void TestSync(int deviceIndex);

    }
}
