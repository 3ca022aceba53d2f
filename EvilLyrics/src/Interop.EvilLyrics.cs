/*
 * Declares the managed view of a COM lyrics component: a creatable class, its dispatch interfaces,
 * an outgoing event interface, a status enum, and the helpers that turn COM connection-point
 * callbacks into .NET events. Callers create LyricsRequestClass, set ArtistName and SongName, and
 * call members such as FindLyrics or GetNextResult, and the runtime forwards each extern member to
 * the COM object. Subscribing to LyricsStatus or LyricsReceived makes
 * __LyricsRequest_EventProvider find the component's connection point for __LyricsRequest, advise
 * a new __LyricsRequest_SinkHelper, and keep that sink with its cookie. Calls into a sink go on to
 * its stored delegate. Removing a handler unadvises its sink, and removing the last one releases
 * the connection point.
 */
namespace EvilLyrics {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    
    /// <summary>
    /// ComImport with extern members means no managed bodies exist: the runtime creates the COM
    /// object by this class's GUID and routes every call to it. ComSourceInterfaces names
    /// __LyricsRequest as the event source, and the trailing nulls end that name list.
    /// ClassInterfaceType.None means no class interface is generated, so members are reached
    /// through the implemented interfaces.
    /// </summary>
    [GuidAttribute("7D9322EF-FF49-4CB0-B7A5-821FAF4A0359")]
    [ComSourceInterfacesAttribute("EvilLyrics.__LyricsRequest\0\0")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    [ComImportAttribute()]
    public class LyricsRequestClass : _LyricsRequest, LyricsRequest, __LyricsRequest_Event {
        
        /// <summary>
        /// Each DispId here must equal the one on the same member in LyricsRequest and
        /// _LyricsRequest, since late-bound callers find members by these numbers rather than by
        /// name.
        /// </summary>
        [DispId(1610809344)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void HideWindow();
        
        /// <summary>
        /// The BSTR result is converted into a managed string on return.
        /// </summary>
        [DispId(1610809345)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        public virtual extern string FindLyrics();
        
        /// <summary>
        /// The id travels one way only ([In], BSTR), so nothing the component does to it comes back
        /// to the caller.
        /// </summary>
        [DispId(1610809346)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RegisterClient([MarshalAsAttribute(UnmanagedType.BStr)] [InAttribute()] string id);
        
        [DispId(1610809347)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ShowWindowE();
        
        [DispId(1610809348)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void MinimizeWindow();
        
        [DispId(1610809349)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RestoreWindow();
        
        [DispId(1610809352)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ExitApp();
        
        [DispId(1610809353)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetNextResult();
        
        /// <summary>
        /// ToTray is marshalled both in and out, so the component may overwrite the caller's
        /// variable; read it after the call instead of assuming it still holds the value passed in.
        /// </summary>
        [DispId(1610809354)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetTrayMode([InAttribute()] [OutAttribute()] ref bool ToTray);
        
        /// <summary>
        /// Getter and setter share the property's DispId; COM tells them apart by invoke kind, not
        /// by number.
        /// </summary>
        [DispId(1073938432)]
        public virtual extern string ArtistName {
            [DispId(1073938432)]
            [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
            // The new value is passed in as a BSTR; the caller's string is not written back.
            [DispId(1073938432)]
            [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [param: InAttribute()]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(1073938433)]
        public virtual extern string SongName {
            [DispId(1073938433)]
            [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
            [DispId(1073938433)]
            [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [param: InAttribute()]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(1073938434)]
        public virtual extern bool Registered {
            [DispId(1073938434)]
            [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(1073938434)]
            [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [param: InAttribute()]
            set;
        }
        
        /// <summary>
        /// These events are served by __LyricsRequest_EventProvider through the ComEventInterface
        /// attribute on __LyricsRequest_Event; each subscription opens its own connection to the
        /// COM object.
        /// </summary>
        public virtual extern event __LyricsRequest_LyricsStatusEventHandler LyricsStatus;
        
        public virtual extern event __LyricsRequest_LyricsReceivedEventHandler LyricsReceived;
    }
    
    /// <summary>
    /// This interface adds the ArtistName, SongName and Registered properties, which _LyricsRequest
    /// doesn't declare.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("3C9A2529-A55E-40E4-8C0B-ADDEC0516C07")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    public interface LyricsRequest {
        
        /// <summary>
        /// For a ComImport interface, vtable slots follow declaration order, so members must stay
        /// in this order and keep the same DispIds as _LyricsRequest.
        /// </summary>
        [DispId(1610809344)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void HideWindow();
        
        [DispId(1610809345)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        string FindLyrics();
        
        [DispId(1610809346)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RegisterClient([MarshalAsAttribute(UnmanagedType.BStr)] [InAttribute()] string id);
        
        [DispId(1610809347)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ShowWindowE();
        
        [DispId(1610809348)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void MinimizeWindow();
        
        [DispId(1610809349)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RestoreWindow();
        
        [DispId(1610809352)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ExitApp();
        
        [DispId(1610809353)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetNextResult();
        
        [DispId(1610809354)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetTrayMode([InAttribute()] [OutAttribute()] ref bool ToTray);
        
        [DispId(1073938432)]
        string ArtistName {
            [DispId(1073938432)]
            [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
            [DispId(1073938432)]
            [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [param: InAttribute()]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(1073938433)]
        string SongName {
            [DispId(1073938433)]
            [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
            [DispId(1073938433)]
            [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [param: InAttribute()]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(1073938434)]
        bool Registered {
            [DispId(1073938434)]
            [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
            [DispId(1073938434)]
            [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [param: InAttribute()]
            set;
        }
    }
    
    /// <summary>
    /// FDual makes the interface reachable through both its vtable and IDispatch, so both the
    /// member order and the DispIds must stay as declared.
    /// </summary>
    [GuidAttribute("97ABDD55-CAF3-43CD-8B14-FA607FB1EC7F")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FHidden)]
    [ComImportAttribute()]
    public interface _LyricsRequest {
        
        [DispId(1610809344)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void HideWindow();
        
        [DispId(1610809345)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        string FindLyrics();
        
        [DispId(1610809346)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RegisterClient([MarshalAsAttribute(UnmanagedType.BStr)] [InAttribute()] string id);
        
        [DispId(1610809347)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ShowWindowE();
        
        [DispId(1610809348)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void MinimizeWindow();
        
        [DispId(1610809349)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RestoreWindow();
        
        [DispId(1610809352)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ExitApp();
        
        [DispId(1610809353)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetNextResult();
        
        [DispId(1610809354)]
        [MethodImplAttribute(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetTrayMode([InAttribute()] [OutAttribute()] ref bool ToTray);
    }
    
    /// <summary>
    /// The signature mirrors __LyricsRequest.LyricsStatus so that the sink helper can pass its
    /// argument straight on; ComVisible(false) keeps the delegate out of COM.
    /// </summary>
    [ComVisibleAttribute(false)]
    public delegate void __LyricsRequest_LyricsStatusEventHandler([InAttribute()] elstatus Status);
    
    /// <summary>
    /// Mirrors __LyricsRequest.LyricsReceived parameter for parameter; the lyrics text arrives as a
    /// BSTR converted to a managed string.
    /// </summary>
    [ComVisibleAttribute(false)]
    public delegate void __LyricsRequest_LyricsReceivedEventHandler([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string LyricsText, [InAttribute()] bool TrustedSource);
    
    /// <summary>
    /// The component calls this dispatch-only interface by DispId 1 and 2, so those numbers must
    /// not change. PreserveSig stops the runtime from turning returned HRESULTs into exceptions.
    /// </summary>
    [TypeLibTypeAttribute(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FHidden)]
    [GuidAttribute("E8CE90D5-24A9-42E8-8C0D-9BD39FF6ECC1")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImportAttribute()]
    public interface __LyricsRequest {
        
        [DispId(1)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void LyricsStatus([InAttribute()] elstatus Status);
        
        [DispId(2)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void LyricsReceived([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string LyricsText, [InAttribute()] bool TrustedSource);
    }
    
    /// <summary>
    /// The events of __LyricsRequest as .NET events; __LyricsRequest_EventProvider connects them.
    /// </summary>
    [ComEventInterfaceAttribute(typeof(__LyricsRequest), typeof(__LyricsRequest_EventProvider))]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ComVisibleAttribute(false)]
    public interface __LyricsRequest_Event {
        
        event __LyricsRequest_LyricsStatusEventHandler LyricsStatus;
        
        event __LyricsRequest_LyricsReceivedEventHandler LyricsReceived;
    }
    
    /// <summary>
    /// Status values cross COM as plain integers, so each member must keep the number shown, from
    /// elSearching at 0 to eldone at 3.
    /// </summary>
    [GuidAttribute("456BD4E0-B353-4198-955E-01CDA042C26F")]
    public enum elstatus {
        
        elSearching = 0,
        
        elDownloadingLyrics = 1,
        
        elError = 2,
        
        eldone = 3,
    }
    
    /// <summary>
    /// Each instance is one connection advised on the component. The provider fills only one of the
    /// two delegate fields, so the other stays null and calls for that event are dropped.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    public sealed class __LyricsRequest_SinkHelper : __LyricsRequest {
        
        /// <summary>
        /// Cookie returned by Advise; Unadvise needs it to end this sink's connection.
        /// </summary>
        public int m_dwCookie;
        
        public __LyricsRequest_LyricsStatusEventHandler m_LyricsStatusDelegate;
        
        public __LyricsRequest_LyricsReceivedEventHandler m_LyricsReceivedDelegate;
        
        internal __LyricsRequest_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_LyricsStatusDelegate = null;
            this.m_LyricsReceivedDelegate = null;
        }
        
        /// <summary>
        /// The null check is needed because a connection point sends every event of the interface
        /// to every sink, so a sink made for LyricsReceived also gets LyricsStatus calls.
        /// </summary>
        public void LyricsStatus(elstatus Status) {
            if ((this.m_LyricsStatusDelegate != null)) {
                this.m_LyricsStatusDelegate(Status);
            }
        }
        
        /// <summary>
        /// Forwards only when this sink was advised for LyricsReceived, by the same null check as
        /// LyricsStatus.
        /// </summary>
        public void LyricsReceived(string LyricsText, bool TrustedSource) {
            if ((this.m_LyricsReceivedDelegate != null)) {
                this.m_LyricsReceivedDelegate(LyricsText, TrustedSource);
            }
        }
    }
    
    internal sealed partial class __LyricsRequest_EventProvider : __LyricsRequest_Event, IDisposable {
        
        /// <summary>
        /// The component passed to the constructor; it is only asked for a connection point, inside
        /// Init.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Sinks in subscription order; null before the first subscription and again after the last
        /// one is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null means not connected; each add method tests it to decide whether Init must run
        /// first.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Asks the container for the connection point matching the GUID of __LyricsRequest and
        /// starts a new empty sink list. It runs on the first subscription and again after a
        /// removal has reset both fields to null.
        /// </summary>
        private void Init() {
            IConnectionPoint pCP = null;
            System.Guid g = typeof(__LyricsRequest).GUID;
            this.m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            this.m_ConnectionPoint = pCP;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        public void add_LyricsStatus(__LyricsRequest_LyricsStatusEventHandler handler) {
            // Locking on this makes add and remove run one at a time, so the sink list and the
            // connection point always change together.
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                __LyricsRequest_SinkHelper eventSinkHelper = new __LyricsRequest_SinkHelper();
                int cookie = 0;
                // Advise runs before the sink is stored. If it throws, the sink is never added to
                // the list, and the finally block still releases the lock.
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // Only the status delegate is set, so this sink ignores LyricsReceived calls.
                eventSinkHelper.m_LyricsStatusDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        public void remove_LyricsStatus(__LyricsRequest_LyricsStatusEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < count)) {
                        for (
                        ; (index < count); 
                        index = (index + 1)) {
                            __LyricsRequest_SinkHelper eventSinkHelper = ((__LyricsRequest_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // Finds the first sink whose delegate equals the handler. Each
                            // subscription has its own sink, so a handler added twice needs two
                            // removals; a handler never added leaves everything unchanged.
                            if (((eventSinkHelper.m_LyricsStatusDelegate != null) 
                                        && eventSinkHelper.m_LyricsStatusDelegate.Equals(handler))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                // count was read before RemoveAt, so count <= 1 means the list is
                                // now empty. Example: one sink, count is 1, it is removed, the
                                // connection point is released and both fields are nulled, and the
                                // next add calls Init again.
                                if ((count <= 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                // Stopping here is required: RemoveAt shifted the remaining items,
                                // so count and index no longer match the list.
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Works like add_LyricsStatus, but the new sink carries only the LyricsReceived delegate.
        /// </summary>
        public void add_LyricsReceived(__LyricsRequest_LyricsReceivedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                __LyricsRequest_SinkHelper eventSinkHelper = new __LyricsRequest_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_LyricsReceivedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Works like remove_LyricsStatus, matching sinks by their LyricsReceived delegate instead.
        /// </summary>
        public void remove_LyricsReceived(__LyricsRequest_LyricsReceivedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < count)) {
                        for (
                        ; (index < count); 
                        index = (index + 1)) {
                            __LyricsRequest_SinkHelper eventSinkHelper = ((__LyricsRequest_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_LyricsReceivedDelegate != null) 
                                        && eventSinkHelper.m_LyricsReceivedDelegate.Equals(handler))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                // Same rule as for LyricsStatus: count comes from before RemoveAt,
                                // so this fires when the last sink of either kind has gone.
                                if ((count <= 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// The cast throws if the object does not implement IConnectionPointContainer. No
        /// connection is made until the first handler subscribes.
        /// </summary>
        public __LyricsRequest_EventProvider(object pContainer) {
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pContainer));
        }
        
        /// <summary>
        /// Cleanup is left to ReleaseEventSinks; SuppressFinalize then tells the garbage collector
        /// not to finalize this object.
        /// </summary>
        public void Dispose() {
            this.ReleaseEventSinks();
            System.GC.SuppressFinalize(this);
        }
    }
}
