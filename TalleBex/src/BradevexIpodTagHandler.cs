/*
 * Holds one track's tags as plain settable properties, with no checks or conversions, and exposes
 * them to COM under its ProgId. ClassInterfaceType.None generates no class interface, so COM
 * clients reach these members only through IBradevexIpodTagHandler.
 */
using System;
using System.Runtime.InteropServices;

namespace TalleBex
{
    /// <summary>
    /// One track's tags: what the client sends, or what a device track holds.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3F0A6C52-8B1D-4E7A-9C35-2D8E6B41F907")]
    [ProgId("Bradevex.IpodTagHandler")]
    public class BradevexIpodTagHandler : IBradevexIpodTagHandler
    {
        /// <summary>
        /// A tag that is never set stays null if it is a string and 0 or false otherwise, so a
        /// reader cannot tell a missing tag from a zero or empty one.
        /// </summary>
        public string Filename { get; set; }
        public string Album { get; set; }
        public string AlbumArtist { get; set; }
        public int TotalTracks { get; set; }
        public string Artist { get; set; }
        public int Bitrate { get; set; }
        public string Comment { get; set; }
        public string Composer { get; set; }
        public int CurrentCD { get; set; }
        public string Genre { get; set; }
        public int SongLength { get; set; }
        public string Title { get; set; }
        public int TotalCDs { get; set; }
        public int CurrentTrack { get; set; }
        public int Year { get; set; }
        public int ID { get; set; }
        public double LastPlayed { get; set; }
        public int Size { get; set; }
        public bool IsCompilation { get; set; }
        public int PlayedCount { get; set; }
        public int Rating { get; set; }
        public int SampleRate { get; set; }
        public string ArtistSortOrder { get; set; }
        public bool HasLyrics { get; set; }
    }
}
