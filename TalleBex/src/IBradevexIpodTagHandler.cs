/*
 * Declares a COM dispatch interface that carries one track's tag values, which are text fields,
 * numeric counts and flags, each readable and writable. The connector interface returns it when
 * reading tracks from a device and accepts it when sending a file, so the same shape carries
 * metadata in both directions.
 */
using System;
using System.Runtime.InteropServices;

namespace TalleBex
{
    /// <summary>
    /// Dispatch-only binding means clients call members by DispId; changing the Guid or any DispId
    /// breaks clients already compiled against them.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("ED1A6500-4531-431c-8D21-46817855EF01")]
    public interface IBradevexIpodTagHandler
    {
        [DispId(1)]
        string Filename
        {
            get;
            set;
        }
        [DispId(2)]
        string Album
        {
            get;
            set;
        }
        [DispId(3)]
        string AlbumArtist
        {
            get;
            set;
        }
        /// <summary>
        /// TotalTracks pairs with CurrentTrack and TotalCDs with CurrentCD, but nothing here
        /// enforces that the current value stays within the total.
        /// </summary>
        [DispId(4)]
        int TotalTracks
        {
            get;
            set;
        }
        [DispId(5)]
        string Artist
        {
            get;
            set;
        }
        [DispId(6)]
        int Bitrate
        {
            get;
            set;
        }
        [DispId(7)]
        string Comment
        {
            get;
            set;
        }
        [DispId(8)]
        string Composer
        {
            get;
            set;
        }
        [DispId(9)]
        int CurrentCD
        {
            get;
            set;
        }
        [DispId(10)]
        string Genre
        {
            get;
            set;
        }
        [DispId(11)]
        int SongLength
        {
            get;
            set;
        }
        [DispId(12)]
        string Title
        {
            get;
            set;
        }
        [DispId(13)]
        int TotalCDs
        {
            get;
            set;
        }
        [DispId(14)]
        int CurrentTrack
        {
            get;
            set;
        }
        [DispId(15)]
        int Year
        {
            get;
            set;
        }
        /// <summary>
        /// Declared as a plain settable int, so the interface itself does not stop a client from
        /// changing it.
        /// </summary>
        [DispId(16)]
        int ID
        {
            get;
            set;
        }
        [DispId(17)]
        double LastPlayed
        {
            get;
            set;
        }
        [DispId(18)]
        int Size
        {
            get;
            set;
        }
        [DispId(19)]
        bool IsCompilation
        {
            get;
            set;
        }
        [DispId(20)]
        int PlayedCount
        {
            get;
            set;
        }
        [DispId(21)]
        int Rating
        {
            get;
            set;
        }
        [DispId(22)]
        int SampleRate
        {
            get;
            set;
        }
        [DispId(23)]
        string ArtistSortOrder
        {
            get;
            set;
        }
        /// <summary>
        /// A new member needs the next unused DispId, here 25, so existing numbers stay stable.
        /// </summary>
        [DispId(24)]
        bool HasLyrics
        {
            get;
            set;
        }
    }
}
