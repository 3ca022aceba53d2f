/*
 * Runs one iPod action against the folder given as the connected device. Run stores the folder's
 * full path in IPOD_FOLDERS before the connector is created and initialised, and returns 1 if no
 * device is found. Every later call addresses device index 0. The send and delete actions call
 * SaveDatabaseChanges afterwards. Whatever the action, a nonempty LastError is printed at the end,
 * and the exit code is 0 once a device was found.
 */
using System;
using System.IO;
using TalleBex;

namespace Example
{
    /// <summary>
    /// ipod IPOD-FOLDER info | tracks | send FILE ARTIST TITLE [PLAYLIST] | playlists | otg |
    ///     copy ID FOLDER | delete ID   (J30-J33): the folder is the connected iPod (IPOD_FOLDERS).
    /// </summary>
    static class Ipod
    {
        public static int Run(string[] args)
        {
            // Set before the connector is created; GetFullPath turns a relative folder into an
            // absolute one before it is stored.
            Environment.SetEnvironmentVariable("IPOD_FOLDERS", Path.GetFullPath(args[0]));
            BradevexIpodConnector ipod = new BradevexIpodConnector();
            ipod.InitControl("Example", string.Empty);
            // With no device found, Run returns 1 before any action is dispatched.
            if (ipod.NumberOfConnectedDevices() == 0)
            {
                Console.WriteLine("no iPod at " + args[0]);
                return 1;
            }
            switch (args[1])
            {
                case "info":
                    Console.WriteLine("{0}: alive {1}, writable {2}, {3} MB free, On-The-Go {4}", ipod.DeviceName(0), ipod.DeviceIsAlive(0),
                        ipod.IsWritable(0), ipod.FreeSpaceAvailable(0), ipod.SupportsOTG(0));
                    Console.WriteLine(ipod.ExportDeviceInformation(0));
                    break;
                case "tracks":
                    // Track indexes run from 0 to NumberOfTracks-1, and the count is read again on
                    // each pass.
                    for (int i = 0; i < ipod.NumberOfTracks(0); i++)
                    {
                        IBradevexIpodTagHandler track = ipod.GetTrack(0, i);
                        Console.WriteLine("{0}\t{1} - {2} ({3}, track {4})\t{5} ms, {6} kbps, {7} Hz\t{8}", track.ID, track.Artist, track.Title,
                            track.Album, track.CurrentTrack, track.SongLength, track.Bitrate, track.SampleRate, track.Filename);
                    }
                    break;
                case "send":
                    // 0 is what SendFileToDevice receives when no PLAYLIST argument is given.
                    int playlist = 0;
                    if (args.Length > 5)
                    {
                        // The search runs from index 1 up to PlaylistsCount, skipping index 0,
                        // unlike the playlists listing below. With duplicate names the last match
                        // wins, e.g. "Mix" at 2 and 4 gives 4.
                        for (int p = 1; p <= ipod.PlaylistsCount(0); p++)
                        {
                            int count; string name; bool master;
                            ipod.GetPlaylistInfo(0, p, out count, out name, out master);
                            if (name == args[5])
                                playlist = p;
                        }
                        // When no name matched, a playlist with that name is created, and its ID
                        // is read from LastAddedPlaylistID straight after CreateNewPlaylist.
                        if (playlist == 0)
                        {
                            ipod.CreateNewPlaylist(0, args[5]);
                            playlist = ipod.LastAddedPlaylistID;
                        }
                    }
                    // Only Artist and Title are set; every other tag keeps whatever the new
                    // handler holds.
                    BradevexIpodTagHandler tags = new BradevexIpodTagHandler();
                    tags.Artist = args[3];
                    tags.Title = args[4];
                    // A return of 0 means success; SaveDatabaseChanges runs either way, and the
                    // result line shows either LastAddedTrackID or LastError.
                    int sent = ipod.SendFileToDevice(0, Path.GetFullPath(args[2]), tags, playlist);
                    ipod.SaveDatabaseChanges(0);
                    Console.WriteLine(sent == 0 ? "sent as track " + ipod.LastAddedTrackID : "failed: " + ipod.LastError);
                    break;
                case "playlists":
                    // Runs from 0 through PlaylistsCount inclusive, so it prints one more entry
                    // than the count; e.g. a count of 2 lists indexes 0, 1 and 2.
                    for (int p = 0; p <= ipod.PlaylistsCount(0); p++)
                    {
                        int count; string name; bool master;
                        ipod.GetPlaylistInfo(0, p, out count, out name, out master);
                        Console.WriteLine("{0}\t{1}{2}, {3} tracks", p, name, master ? " (master)" : "", count);
                        for (int t = 0; t < count; t++)
                            Console.WriteLine("\t{0}\t{1}", ipod.GetTrackFromPlaylist(0, p, t).ID, ipod.GetTrackFromPlaylist(0, p, t).Title);
                    }
                    break;
                case "otg":
                    Console.WriteLine("On-The-Go: {0}, {1} playlists, suggested name \"{2}\"", ipod.SupportsOTG(0), ipod.NumberOfOTGPlaylists(0), ipod.SuggestedOTGName(0));
                    // OTG playlists are indexed from 0; each line prints the index followed by its
                    // track IDs separated by spaces, so an empty playlist prints only "p:".
                    for (int p = 0; p < ipod.NumberOfOTGPlaylists(0); p++)
                    {
                        Console.Write("{0}:", p);
                        for (int t = 0; t < ipod.NumberOfTracksInOTGPlaylist(0, p); t++)
                            Console.Write(" {0}", ipod.OTGTrackID(0, p, t));
                        Console.WriteLine();
                    }
                    break;
                case "copy":
                    ipod.CopyTrackFromDevice(0, int.Parse(args[2]), Path.GetFullPath(args[3]));
                    Console.WriteLine("copied into " + args[3]);
                    break;
                case "delete":
                    // The track is named inside a one-element XML list; the ID text is inserted as
                    // typed and is not parsed as a number.
                    ipod.DeleteTracks(0, "<tracks><track id=\"" + args[2] + "\"/></tracks>", true);
                    ipod.SaveDatabaseChanges(0);
                    Console.WriteLine("{0} tracks left", ipod.NumberOfTracks(0));
                    break;
            }
            // LastError is checked after every action, but it never changes the exit code.
            if (ipod.LastError.Length > 0)
                Console.WriteLine("LastError: " + ipod.LastError);
            return 0;
        }
    }
}
