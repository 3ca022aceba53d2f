/*
 * Defines the metadata a COM client fills in before sending a file to the device, as an IDispatch
 * interface and a class of plain auto-properties implementing it, together with the enums for
 * transfer kind, audio format and image format. BradevexMTPDevice.TransferToDevice passes the
 * object, along with the file name and parent ID, to ArgonDevice.TransferContentToDevice.
 */
using System;
using System.Runtime.InteropServices;

namespace ArgonLibrary
{
    /// <summary>
    /// IDispatch only, so script clients reach these members by name at run time.
    /// </summary>
    [Guid("D3602AE6-3898-4e8d-BFFC-ABAEEBB7B959")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IBradevexTransferObject
    {

        DataTransferTypes TransferType { get; set; }
        AudioFormatTypes AudioFormat { get; set; }
        ImageFormatTypes ImageFormat{ get; set; }
        string Artist { get; set; }
        string AlbumArtist { get; set; }
        uint Duration { get; set; }
        DateTime ReleaseYear { get; set; }
        uint SampleRate { get; set; }
        int Rating { get; set; }
        string Subtitle { get; set; }
        string Title { get; set; }
        uint Bitrate { get; set; }
        int PlayCounter { get; set; }
        string Album { get; set; }
        string Comment { get; set; }
        string Genre { get; set; }
        int TrackNumber { get; set; }

        uint BitDepth { get; set; }
        uint Height { get; set; }
        uint Width { get; set; }
        
    }
    /// <summary>
    /// What the client tells TransferToDevice about the file it sends.
    /// </summary>
    [ComVisible(true)]
    [Guid("6B1F3C2E-4D85-4A9B-9E27-3C5D8F1A7B40")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Bradevex.TransferObject")]
    public class BradevexTransferObject : IBradevexTransferObject
    {
        /// <summary>
        /// ClassInterfaceType.None leaves IBradevexTransferObject as the class's only COM view; the
        /// properties hold whatever the client sets, with no checks.
        /// </summary>
        public DataTransferTypes TransferType { get; set; }
        public AudioFormatTypes AudioFormat { get; set; }
        public ImageFormatTypes ImageFormat { get; set; }
        public string Artist { get; set; }
        public string AlbumArtist { get; set; }
        public uint Duration { get; set; }
        public DateTime ReleaseYear { get; set; }
        public uint SampleRate { get; set; }
        public int Rating { get; set; }
        public string Subtitle { get; set; }
        public string Title { get; set; }
        public uint Bitrate { get; set; }
        public int PlayCounter { get; set; }
        public string Album { get; set; }
        public string Comment { get; set; }
        public string Genre { get; set; }
        public int TrackNumber { get; set; }
        public uint BitDepth { get; set; }
        public uint Height { get; set; }
        public uint Width { get; set; }
    }

    /// <summary>
    /// The members are numbered explicitly because COM clients pass these as integers; 0 is the
    /// unknown member in each enum, so a property never set reads as unknown.
    /// </summary>
    public enum DataTransferTypes
    {
        ttUnknown = 0,
        ttAudio = 1,
        ttImage = 2,
        ttData = 3
    }

    public enum AudioFormatTypes
    {
        aftUnknown = 0,
        aftMP3 = 1,
        aftMP4 = 2,
        aftWMA = 3,
        aftOGG = 4,
        aftFLAC = 5,
        aftWAV = 6
    }

    public enum ImageFormatTypes
    {
        iftUnknown = 0,
        iftJPEG = 1,
        iftPNG = 2,
        iftBMP = 3
    }
}
