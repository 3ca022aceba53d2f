/*
 * Exposes lyric lookup to COM clients by forwarding an artist and title to an EvilLyrics
 * LyricsRequestClass. On the first FindLyrics call it checks once whether the
 * EvilLyrics.LyricsRequest ProgID is registered. If it is, it creates the request object and
 * registers a fixed client string. The three fields hold that outcome for the object's lifetime.
 * FinalizeApp tells the component to exit and drops the reference.
 */
using EvilLyrics;
using System;
using System.Runtime.InteropServices;

namespace ElPlayerNet 
{
    [ProgId("Bradevex.ElPlayerNet")]
    [Guid("3315454B-F10B-4771-AE1A-444A2A3EC218")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class BradevexElPlayerNet : IBradevexElPlayerNet
    {
        private LyricsRequestClass lyricsRequest = null;
        /// <summary>
        /// Set even when the lookup fails, so the ProgID lookup runs at most once per instance.
        /// </summary>
        private bool availabilityChecked = false;
        private bool canUseEvilLyrics = false;

        private void CheckAvailability()
        {
            string progId = "EvilLyrics.LyricsRequest";
            Type type = Type.GetTypeFromProgID(progId);
            // Type.GetTypeFromProgID returns null for an unregistered ProgID, so a missing
            // component disables lookups instead of throwing.
            canUseEvilLyrics = (type != null);
            availabilityChecked = true;

            if (canUseEvilLyrics) {
                lyricsRequest = new LyricsRequestClass();
                lyricsRequest.RegisterClient("{00000609-0000-0010-8000-00AA006D2EA4}");
            }
        }

        public void FindLyrics(string artist, string title)
        {
            if (!availabilityChecked) {
                CheckAvailability();
            }

            // When the component is unavailable, the call silently does nothing.
            if (canUseEvilLyrics) {
                lyricsRequest.ArtistName = artist;
                lyricsRequest.SongName = title;
                lyricsRequest.FindLyrics();
            }
        }

        public void FinalizeApp()
        {
            if (lyricsRequest != null) {
                lyricsRequest.ExitApp();
                lyricsRequest = null;
            }
        }
    }

    [Guid("D0CA1F06-3DB1-42b4-BA5B-0E97AC3F849B")]
    [ComVisible(true)]
    public interface IBradevexElPlayerNet
    {
        /// <summary>
        /// Fixed dispatch IDs let late-bound callers invoke these members by number.
        /// </summary>
        [DispId(1)]
        void FindLyrics(string artist, string title);

        [DispId(2)]
        void FinalizeApp();
    }
}
