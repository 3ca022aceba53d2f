/*
 * Ties the __LyricsRequest_Event events to a COM connection point, one sink per subscription, and
 * undoes them all on release.
 */
namespace EvilLyrics {
    using System;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// The events of __LyricsRequest_Event, handed to the add_ and remove_ methods, and the release
    /// of every sink that Dispose calls.
    /// </summary>
    internal sealed partial class __LyricsRequest_EventProvider {
        
        /// <summary>
        /// Explicit interface events, reachable only through __LyricsRequest_Event; each forwards
        /// to the add_ or remove_ method of the same name.
        /// </summary>
        event __LyricsRequest_LyricsStatusEventHandler __LyricsRequest_Event.LyricsStatus {
            add { this.add_LyricsStatus(value); }
            remove { this.remove_LyricsStatus(value); }
        }
        
        event __LyricsRequest_LyricsReceivedEventHandler __LyricsRequest_Event.LyricsReceived {
            add { this.add_LyricsReceived(value); }
            remove { this.remove_LyricsReceived(value); }
        }
        
        private void ReleaseEventSinks() {
            // Holds the object's monitor for the whole release, and finally frees it even when
            // Unadvise throws.
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    foreach (__LyricsRequest_SinkHelper eventSinkHelper in this.m_aEventSinkHelpers) {
                        // Each sink's cookie ends its subscription before the list is dropped; the
                        // connection point is released only afterwards, since Unadvise needs it.
                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    }
                    this.m_aEventSinkHelpers = null;
                }
                if ((this.m_ConnectionPoint != null)) {
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
