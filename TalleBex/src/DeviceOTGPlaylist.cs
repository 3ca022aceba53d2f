/*
 * Collects the on-the-go playlist files found in a device's iTunes control folder, keeping only
 * those whose every track ID indexes an existing entry in the device's track list. ReadPlaylists
 * parses each non-empty matching file through OTGPlaylist and appends the accepted ones to an
 * in-memory list. The other methods address that list by zero-based position, and DeletePlaylist
 * shifts later positions down by one.
 */
using System;
using System.Collections.Generic;
using SharePodLib;
using System.IO;

namespace TalleBex
{
    public class DeviceOTGPlaylist
    {
        private List<OTGPlaylist> playlists;
        
        public DeviceOTGPlaylist()
        {
            playlists = new List<OTGPlaylist>();
        }

        public int NumberOfPlaylists()
        {
            return playlists.Count;
        }

        public void ReadPlaylists(IPod ipod)
        {
            //Read the iPod Control folder
            string iPodDir=ipod.FileSystem.DriveLetter+"iPod_Control\\iTunes";
            // The path is built by plain concatenation, so the drive letter string must already
            // end with a separator; a missing folder leaves the list unchanged.
            bool iPodDirExists = System.IO.Directory.Exists(iPodDir);
            if (!iPodDirExists)
            {
                return;
            }
            bool success = false;
            DirectoryInfo playlistDir = new DirectoryInfo(iPodDir);
            FileInfo[] allPlaylists = playlistDir.GetFiles("OTGPlaylistInfo*");
            foreach (FileInfo file in allPlaylists)
            {
                if (file.Length > 0)
                {
                    success = true;
                    OTGPlaylist playlist = new OTGPlaylist();
                    // An exception from reading the file is not caught here, so it ends the whole
                    // scan.
                    playlist.ReadOTGFile(iPodDir + "\\" + file.Name);
                    //Check that the playlist has all the tracks it should have
                    for (int i = 0; i < playlist.NumberOfTracks; i++)
                    {
                        int trackID = playlist.GetTrackID(i);
                        SharePodLib.Parsers.iTunesDB.Track track;
                        try
                        {
                            // A track ID counts as valid only if it indexes the device's track
                            // list; with 5 tracks, an ID of 5 falls outside the range and rejects
                            // the playlist.
                            if (trackID >= 0 && trackID < ipod.Tracks.Count)
                            {
                                track = ipod.Tracks[trackID];
                            }
                            else
                            {
                                track = null;
                            }
                        }
                        catch (Exception)
                        {
                            track = null;
                        }
                        if (track == null)
                        {
                            success = false;
                        }
                    }
                    // The loop keeps checking after a missing track, but one failure is enough; a
                    // valid file with zero tracks is still accepted.
                    if (success)
                    {
                        playlists.Add(playlist);
                    }
                }
            }
        }
        
        public void DeletePlaylist(int playlistIndex)
        {
            OTGPlaylist playlist = playlists[playlistIndex];
            Console.WriteLine(playlist.Filename);
            // The file is deleted before the list entry is removed, so a failed delete leaves the
            // list intact.
            File.Delete(playlist.Filename);
            playlists.Remove(playlist);
        }

        public OTGPlaylist GetPlaylist(int playlistIndex)
        {
            return playlists[playlistIndex];
        }
    }
}
