/*
 * Declares the COM interop surface for a component that gets and sets per-clock settings, with
 * each clock identified by a byte id. It contains a dual interface of twenty status-returning
 * methods, a two-method debug interface, their creatable classes, the marshalled structs and enums
 * they exchange, and the plumbing for one outgoing event. Callers create the component through an
 * interface marked CoClass and call methods that return an _ICC_LIB_STATUS value. The COM object's
 * change event reaches managed code through a sink helper that forwards to a delegate. An event
 * provider creates one sink per added handler, finds the connection point lazily on the first add,
 * and releases it after the last remove, guarding its shared fields with a lock on itself.
 */
#pragma warning disable 108
#pragma warning disable 114

namespace Interop.IccProxy {
    
    
    /// <summary>
    /// Sequential layout with Pack=4 fixes the native offsets. The two uints take bytes 0-7 and the
    /// five flag bytes take 8-12. One padding byte puts UsageMask at 14, SscHaltAllowed sits at 16,
    /// and the size rounds up to 20. Field order and types must stay in step with the native
    /// struct, or every later field reads the wrong bytes.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
    public struct _ICC_CLOCK_RANGES {
        
        /// <summary>
        /// Read together with FrequencyMax as the bounds reported for one clock. In the code shown,
        /// this struct is only ever filled through the out parameter of IccLibGetClockRanges and
        /// never sent to the library.
        /// </summary>
        public uint FrequencyMin;
        
        public uint FrequencyMax;
        
        /// <summary>
        /// These flags are declared as byte, not bool, so each takes exactly one byte in the
        /// layout. Changing them to bool would marshal each as a four-byte value by default and
        /// shift every field after it.
        /// </summary>
        public byte SscChangeAllowed;
        
        public byte SscUpAllowed;
        
        public byte SscCenterAllowed;
        
        public byte SscDownAllowed;
        
        /// <summary>
        /// SscPercentMax is the last of the five consecutive bytes, at offset 12; the padding byte
        /// after it comes from UsageMask needing two-byte alignment.
        /// </summary>
        public byte SscPercentMax;
        
        public ushort UsageMask;
        
        /// <summary>
        /// SscHaltAllowed follows the ushort rather than sitting with the other flag bytes, so it
        /// lands at offset 16. Moving it next to them would change the offsets of UsageMask and the
        /// struct size.
        /// </summary>
        public byte SscHaltAllowed;
    }

    /// <summary>
    /// Implements the outgoing event interface so the COM object can call into managed code. The
    /// event provider creates one instance per handler added, and the instance does nothing but
    /// forward calls to its stored delegate. ClassInterfaceType.None exposes it to COM only through
    /// the interface it implements.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    public sealed class _IIccProxyClockManipulationsEvents_SinkHelper : _IIccProxyClockManipulationsEvents {

        /// <summary>
        /// Set by add_IccLibClockChanged after Advise succeeds. remove_IccLibClockChanged compares
        /// it with the handler using Equals to find which sink to drop.
        /// </summary>
        public _IIccProxyClockManipulationsEvents_IccLibClockChangedEventHandler m_IccLibClockChangedDelegate;
        
        /// <summary>
        /// Holds the cookie returned by IConnectionPoint.Advise for this sink; remove passes it
        /// back to Unadvise. It is 0 from construction until add stores the Advise result, and it
        /// must not change while the sink is advised.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// Called by the COM object through the event interface; the three arguments go to the
        /// delegate unchanged, with the settings struct passed by value.
        /// </summary>
        public void IccLibClockChanged(byte clockId, bool runtimeChange, _ICC_CLOCK_SETTINGSEx clockSettings) {
            // The null check turns a callback on a sink with no delegate into a no-op rather than
            // a NullReferenceException raised back into the COM caller.
            if ((this.m_IccLibClockChangedDelegate != null)) {
                // Nothing here catches exceptions, so an exception thrown by the handler leaves
                // this method and returns to the COM caller.
                this.m_IccLibClockChangedDelegate(clockId, runtimeChange, clockSettings);
            }
        }
        
        /// <summary>
        /// The constructor is internal, so sinks can only be created inside this assembly, as the
        /// event provider does.
        /// </summary>
        internal _IIccProxyClockManipulationsEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_IccLibClockChangedDelegate = null;
        }
    }
    
    internal sealed partial class _IIccProxyClockManipulationsEvents_EventProvider : _IIccProxyClockManipulationsEvents_Event, System.IDisposable {

        /// <summary>
        /// Holds the source object cast in the constructor. Init asks it for the event connection
        /// point whenever m_ConnectionPoint is null.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds one sink helper per handler added and not yet removed, in the order they were
        /// added. It is null before the first add and again after the last sink is removed, at the
        /// same moments as m_ConnectionPoint.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null until the first add and after the last remove. add treats null as the signal to run
        /// Init before advising.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Looks up the connection point and starts an empty sink list. It runs only under add's
        /// lock and only when m_ConnectionPoint is null, which is also when the list is null, so no
        /// list holding advised sinks is replaced.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tmp = null;
            // The connection point is looked up by the identifier built from these sixteen bytes
            // with the Guid(byte[]) constructor, which throws unless the array holds exactly 16
            // bytes.
            System.Guid eventGuid = new System.Guid(new byte[] { 119, 193, 2, 22, 219, 1, 127, 76, 150, 63, 208, 26, 217, 140, 210, 135 });
            // ComTypes declares FindConnectionPoint with no return value, so a failing HRESULT
            // surfaces here as an exception. Both fields are then left as they were, and add's
            // finally still releases the lock.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref eventGuid, out tmp);
            this.m_ConnectionPoint = tmp;
            // ArrayList is untyped, which is why remove casts each element back to the sink helper
            // type.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Adds one handler by connecting lazily to the event source, advising a new sink helper
        /// and recording it. Adding the same handler twice advises two sinks, so the handler runs
        /// twice per event until it has been removed twice.
        /// </summary>
        public void add_IccLibClockChanged(_IIccProxyClockManipulationsEvents_IccLibClockChangedEventHandler handler) {
            // Locking on the provider instance serialises add and remove, which both read and
            // replace m_ConnectionPoint and m_aEventSinkHelpers.
            System.Threading.Monitor.Enter(this);
            try {
                // This is true on the first add and on the first add after the last remove. In
                // both cases the sink list is also null, and Init recreates it.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IIccProxyClockManipulationsEvents_SinkHelper sinkHelper = new _IIccProxyClockManipulationsEvents_SinkHelper();
                int cookie = 0;
                // Advise is called before the cookie and delegate are stored. A callback that
                // arrives between Advise and the delegate assignment below finds a null delegate, and the
                // sink helper ignores it.
                this.m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_IccLibClockChangedDelegate = handler;
                // The sink is recorded only after Advise returns. If Advise throws, the list is
                // unchanged and no cookie is kept.
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally {
                // Exit in finally releases the lock even when Init, Advise or the list update
                // throws.
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Removes at most one sink whose delegate equals the handler, and unadvises it. An unknown
        /// handler, or a call before any add, changes nothing.
        /// </summary>
        public void remove_IccLibClockChanged(_IIccProxyClockManipulationsEvents_IccLibClockChangedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                // Null here means no add has run since construction, or the last sink has already
                // been removed.
                if ((this.m_aEventSinkHelpers != null)) {
                    // count is read once before the loop. That is only sound because the loop
                    // breaks right after its single RemoveAt.
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1)) {
                        _IIccProxyClockManipulationsEvents_SinkHelper sinkHelper = ((_IIccProxyClockManipulationsEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        // Delegate equality compares target and method, so a new delegate for the
                        // same method on the same instance matches the one added. Example: after
                        // adding h, h and g there are three sinks. Removing h drops only the
                        // first, leaving h and g advised.
                        if (((sinkHelper.m_IccLibClockChangedDelegate != null) 
                                    && sinkHelper.m_IccLibClockChangedDelegate.Equals(handler))) {
                            // RemoveAt shifts the later sinks down one index, another reason the
                            // loop must stop instead of continuing with the old count.
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // count is the size before RemoveAt, so 1 means the list has just
                            // become empty. With three sinks, count is 3 and the connection point
                            // is kept.
                            if ((count == 1)) {
                                // Releases the runtime callable wrapper for the connection point.
                                // After this the old reference must not be used, and the next add
                                // fetches a new one through Init.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // Nulling both fields restores the state before the first add,
                                // which add's null check and the null check at the top of this
                                // method rely on.
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// The argument must be castable to IConnectionPointContainer, or this cast throws
        /// InvalidCastException. No connection is made until the first handler is added.
        /// </summary>
        public _IIccProxyClockManipulationsEvents_EventProvider(object connectionPointContainerObject) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(connectionPointContainerObject));
        }
        
        /// <summary>
        /// Dispose runs the finalizer's release and then SuppressFinalize, so the release runs at
        /// most once per object.
        /// </summary>
        public void Dispose() {
            this.ReleaseConnections();
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// This is a dual, dispatchable ComImport interface, so declaration order sets the vtable
    /// slots: methods must not be reordered, inserted or removed, and DispIds must match the type
    /// library. Without PreserveSig, a failing HRESULT from any method becomes an exception, and
    /// the library status, marshalled as a four-byte integer, comes back as the managed result.
    /// Callers therefore need to handle both.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("71DDF0D4-8AA9-4F69-80D3-031879DA4D2C")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IIccProxyClockManipulations {

        /// <summary>
        /// Returns the version struct and a count through out parameters. The count is a byte, the
        /// same type the other methods take for a clock id.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibGetInfo(out _ICC_LIB_VERSION version, out byte clockCount);

        /// <summary>
        /// Takes a usage value marshalled as a four-byte integer and returns a uint mask, the same
        /// type that IccLibRegisterClockChangeNotification takes as clockIdMask.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibGetClockId([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)] _ICC_CLOCK_USAGE clockUsage, out uint clockMask);

        /// <summary>
        /// Fills the 20-byte ranges struct for one clock id. This is the only method shown that
        /// produces _ICC_CLOCK_RANGES.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibGetClockRanges([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_RANGES clockRange);

        /// <summary>
        /// The current, boot and default getters and both non-Ex setters all use the same 16-byte
        /// settings struct. A value read by any of these getters can therefore be passed straight
        /// to either setter.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibGetCurrentClockSettings([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_SETTINGS clockSettings);

        /// <summary>
        /// The settings struct goes in by value with [In], so nothing the callee writes to it comes
        /// back. Only the returned status tells whether the change was accepted.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibSetCurrentClockSettings([System.Runtime.InteropServices.InAttribute()] byte clockId, [System.Runtime.InteropServices.InAttribute()] _ICC_CLOCK_SETTINGS clockSettings);

        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibGetBootClockSettings([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_SETTINGS clockSettings);

        /// <summary>
        /// The setter is named in the singular while the matching getter is plural; the Ex setter
        /// at DispId 19 follows the same pattern. Callers must use the names exactly as declared.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibSetBootClockSetting([System.Runtime.InteropServices.InAttribute()] byte clockId, [System.Runtime.InteropServices.InAttribute()] _ICC_CLOCK_SETTINGS clockSettings);

        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibGetDefaultBootSettings([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_SETTINGS clockSettings);

        /// <summary>
        /// Takes only a clock id and returns no data, only a status.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibResetClockBootSettingsToDefaults([System.Runtime.InteropServices.InAttribute()] byte clockId);

        /// <summary>
        /// Has no parameters; like every method here, its outcome is carried only by the returned
        /// status.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibResetAllClocksBootSettingsToDefaults();

        /// <summary>
        /// Passes a frequency in and returns a neighbouring value through the out parameter,
        /// without reading or writing a settings struct. IccLibGetPreviousFrequency has the same
        /// shape in the other direction.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibGetNextFrequency([System.Runtime.InteropServices.InAttribute()] byte clockId, [System.Runtime.InteropServices.InAttribute()] uint Frequency, out uint nextFrequency);

        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibGetPreviousFrequency([System.Runtime.InteropServices.InAttribute()] byte clockId, [System.Runtime.InteropServices.InAttribute()] uint Frequency, out uint prevFrequency);

        /// <summary>
        /// Reports its result as the _ICC_RECORD_INVALIDATION_REASON enum, where 0 means the record
        /// is valid.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibGetBootClockSettingsInvalidationReason(out _ICC_RECORD_INVALIDATION_REASON invalidationReason);

        /// <summary>
        /// Registers an object marshalled as IUnknown for the clocks selected by a uint mask, and
        /// returns a cookie that IccLibUnregisterClockChangeNotification takes back. This path is
        /// separate from the connection-point events handled by the event provider.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibRegisterClockChangeNotification([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object notificationInterface, [System.Runtime.InteropServices.InAttribute()] uint clockIdMask, out uint cookie);

        /// <summary>
        /// The only argument is the cookie from IccLibRegisterClockChangeNotification; it must be
        /// passed back exactly as returned.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibUnregisterClockChangeNotification([System.Runtime.InteropServices.InAttribute()] uint cookie);

        /// <summary>
        /// The Ex methods mirror DispIds 4 and 6-8 but use the 28-byte extended settings struct,
        /// the same type the change event delivers.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibGetCurrentClockSettingsEx([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_SETTINGSEx clockSettings);

        /// <summary>
        /// Takes the extended struct by value with [In]; as with the non-Ex setter, nothing written
        /// by the callee is copied back.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibSetCurrentClockSettingsEx([System.Runtime.InteropServices.InAttribute()] byte clockId, [System.Runtime.InteropServices.InAttribute()] _ICC_CLOCK_SETTINGSEx clockSettings);

        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibGetBootClockSettingsEx([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_SETTINGSEx clockSettings);

        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibSetBootClockSettingEx([System.Runtime.InteropServices.InAttribute()] byte clockId, [System.Runtime.InteropServices.InAttribute()] _ICC_CLOCK_SETTINGSEx clockSettings);

        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibGetDefaultBootSettingsEx([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_SETTINGSEx clockSettings);
    }

    /// <summary>
    /// Follows the same dual-interface rules as the clock interface: two parameterless methods in
    /// fixed slots, each returning only a status.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("64609F30-9552-4FF9-B3B4-E928CA8038A2")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface IIccProxyDebug {

        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibUseFwSim();

        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        _ICC_LIB_STATUS IccLibUseRealFw();
    }

    /// <summary>
    /// Shares its GUID with IccProxyClockManipulationsClass and carries CoClass, which lets C# code
    /// write new IccProxyClockManipulations() to create that class. It combines the method
    /// interface with the event interface and adds no members of its own.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("7B33B0B5-F719-4B0B-B48A-0B8F20CA08A5")]
    [System.Runtime.InteropServices.CoClassAttribute(typeof(IccProxyClockManipulationsClass))]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public interface IccProxyClockManipulations : IIccProxyClockManipulations, _IIccProxyClockManipulationsEvents_Event {
    }
    
    /// <summary>
    /// Creatable COM class in which every member is extern with InternalCall, so each call goes to
    /// the COM object and no managed bodies exist. ComSourceInterfaces names the outgoing event
    /// interface in a list ended by a double null. The runtime uses that interface to back the
    /// IccLibClockChanged event.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("7B33B0B5-F719-4B0B-B48A-0B8F20CA08A5")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("Interop.IccProxy._IIccProxyClockManipulationsEvents\0\0")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public class IccProxyClockManipulationsClass : IIccProxyClockManipulations, IccProxyClockManipulations, _IIccProxyClockManipulationsEvents_Event {
        
        /// <summary>
        /// The DispIds repeat the interface's numbering one for one. Changing one side without the
        /// other would send late-bound calls to a different method.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibGetInfo(out _ICC_LIB_VERSION version, out byte clockCount);
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibGetClockId([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)] _ICC_CLOCK_USAGE clockUsage, out uint clockMask);
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibGetClockRanges([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_RANGES clockRange);
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibGetCurrentClockSettings([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_SETTINGS clockSettings);
        
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibSetCurrentClockSettings([System.Runtime.InteropServices.InAttribute()] byte clockId, [System.Runtime.InteropServices.InAttribute()] _ICC_CLOCK_SETTINGS clockSettings);
        
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibGetBootClockSettings([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_SETTINGS clockSettings);
        
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibSetBootClockSetting([System.Runtime.InteropServices.InAttribute()] byte clockId, [System.Runtime.InteropServices.InAttribute()] _ICC_CLOCK_SETTINGS clockSettings);
        
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibGetDefaultBootSettings([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_SETTINGS clockSettings);
        
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibResetClockBootSettingsToDefaults([System.Runtime.InteropServices.InAttribute()] byte clockId);
        
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibResetAllClocksBootSettingsToDefaults();
        
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibGetNextFrequency([System.Runtime.InteropServices.InAttribute()] byte clockId, [System.Runtime.InteropServices.InAttribute()] uint Frequency, out uint nextFrequency);
        
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibGetPreviousFrequency([System.Runtime.InteropServices.InAttribute()] byte clockId, [System.Runtime.InteropServices.InAttribute()] uint Frequency, out uint prevFrequency);
        
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibGetBootClockSettingsInvalidationReason(out _ICC_RECORD_INVALIDATION_REASON invalidationReason);
        
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibRegisterClockChangeNotification([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object notificationInterface, [System.Runtime.InteropServices.InAttribute()] uint clockIdMask, out uint cookie);
        
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibUnregisterClockChangeNotification([System.Runtime.InteropServices.InAttribute()] uint cookie);
        
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibGetCurrentClockSettingsEx([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_SETTINGSEx clockSettings);
        
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibSetCurrentClockSettingsEx([System.Runtime.InteropServices.InAttribute()] byte clockId, [System.Runtime.InteropServices.InAttribute()] _ICC_CLOCK_SETTINGSEx clockSettings);
        
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibGetBootClockSettingsEx([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_SETTINGSEx clockSettings);
        
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibSetBootClockSettingEx([System.Runtime.InteropServices.InAttribute()] byte clockId, [System.Runtime.InteropServices.InAttribute()] _ICC_CLOCK_SETTINGSEx clockSettings);
        
        /// <summary>
        /// This is the last of the twenty forwarded methods. Any method added to the interface also
        /// needs a matching extern member here with the same DispId.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibGetDefaultBootSettingsEx([System.Runtime.InteropServices.InAttribute()] byte clockId, out _ICC_CLOCK_SETTINGSEx clockSettings);
        
        /// <summary>
        /// The event accessors are extern, so the runtime supplies add and remove and subscribes
        /// through the source interface named in ComSourceInterfaces.
        /// </summary>
        public virtual extern event _IIccProxyClockManipulationsEvents_IccLibClockChangedEventHandler IccLibClockChanged;
    }
    
    /// <summary>
    /// Shares its GUID with IccProxyDebugClass, and CoClass lets new IccProxyDebug() create that
    /// class. Unlike the clock coclass, it has no event interface.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("33A86FA9-EBB6-449A-81A2-2BC3B2527A49")]
    [System.Runtime.InteropServices.CoClassAttribute(typeof(IccProxyDebugClass))]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public interface IccProxyDebug : IIccProxyDebug {
    }
    
    /// <summary>
    /// The class exposes only the two debug methods, with no event source, so it needs no event
    /// provider.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("33A86FA9-EBB6-449A-81A2-2BC3B2527A49")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    public class IccProxyDebugClass : IIccProxyDebug, IccProxyDebug {
        
        /// <summary>
        /// The DispIds mirror IIccProxyDebug, and both methods return only a status.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibUseFwSim();
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I4)]
        public virtual extern _ICC_LIB_STATUS IccLibUseRealFw();
    }

    /// <summary>
    /// The outgoing interface that the COM object calls and the sink helper implements. Its single
    /// method has DispId 1.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("1602C177-01DB-4C7F-963F-D01AD98CD287")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface _IIccProxyClockManipulationsEvents {

        /// <summary>
        /// The signature must stay identical to the delegate's, because the sink helper forwards
        /// these arguments unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void IccLibClockChanged(byte clockId, bool runtimeChange, _ICC_CLOCK_SETTINGSEx clockSettings);
    }

    /// <summary>
    /// ComVisible(false) keeps the delegate out of COM exports. Its parameters must match
    /// IccLibClockChanged exactly so the sink helper can pass them through.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _IIccProxyClockManipulationsEvents_IccLibClockChangedEventHandler(byte clockId, bool runtimeChange, _ICC_CLOCK_SETTINGSEx clockSettings);

    /// <summary>
    /// With Pack=4, Frequency takes bytes 0-3 and SscMode, an int-sized enum, takes 4-7. SscPercent
    /// is at 8, followed by three padding bytes, so DmiPegRatio sits at 12 and the struct is 16
    /// bytes.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
    public struct _ICC_CLOCK_SETTINGS {
        
        /// <summary>
        /// Frequency is a uint, the same type as the frequency argument and results of
        /// IccLibGetNextFrequency and IccLibGetPreviousFrequency.
        /// </summary>
        public uint Frequency;
        
        public _ICC_SSC_MODE SscMode;
        
        /// <summary>
        /// The three padding bytes after this field exist only in the native layout. Adding a field
        /// here would change DmiPegRatio's offset.
        /// </summary>
        public byte SscPercent;
        
        public _ICC_DMI_PEG_RATIO DmiPegRatio;
    }
    
    /// <summary>
    /// With Pack=4, the four uints take bytes 0-15 and SscMode takes 16-19. The two percent bytes
    /// sit at 20 and 21, the flags at 22 and 24, and the size rounds up to 28.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=4)]
    public struct _ICC_CLOCK_SETTINGSEx {
        
        public uint Frequency;
        
        /// <summary>
        /// UserFrequency, MaxFrequency and MinFrequency follow Frequency at offsets 4, 8 and 12;
        /// the order must match the native struct.
        /// </summary>
        public uint UserFrequency;
        
        public uint MaxFrequency;
        
        public uint MinFrequency;
        
        public _ICC_SSC_MODE SscMode;
        
        /// <summary>
        /// SscPercent and MaxSscPercent are single bytes, so each holds 0-255; they are adjacent,
        /// so CurrentFlags needs no padding.
        /// </summary>
        public byte SscPercent;
        
        public byte MaxSscPercent;
        
        /// <summary>
        /// CurrentFlags and SupportFlags are 16-bit fields at offsets 22 and 24. The struct ends at
        /// byte 26 and is padded to 28.
        /// </summary>
        public ushort CurrentFlags;
        
        public ushort SupportFlags;
    }

    /// <summary>
    /// With Pack=2, the four ushorts lie back to back in 8 bytes, so the packing value adds no
    /// padding here.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=2)]
    public struct _ICC_LIB_VERSION {
        
        public ushort Major;
        
        public ushort Minor;
        
        public ushort Hotfix;
        
        public ushort Build;
    }
    
    /// <summary>
    /// The underlying type is int, passed to IccLibGetClockId as a four-byte value. Values 4 and 5
    /// are reserved slots, and no member may be renumbered, since the number itself is what crosses
    /// the boundary.
    /// </summary>
    public enum _ICC_CLOCK_USAGE {
        
        ICC_CLOCK_USAGE_BCLK = 0,
        
        ICC_CLOCK_USAGE_DMI = 1,
        
        ICC_CLOCK_USAGE_PEG = 2,
        
        ICC_CLOCK_USAGE_PCIE = 3,
        
        ICC_CLOCK_USAGE_RESERVED0 = 4,
        
        ICC_CLOCK_USAGE_RESERVED1 = 5,
        
        ICC_CLOCK_USAGE_SATA = 6,
        
        ICC_CLOCK_USAGE_USB3 = 7,
    }

    /// <summary>
    /// The default value 0 is the 5:5 ratio, so a zero-initialised _ICC_CLOCK_SETTINGS carries
    /// ICC_DMI_PEG_RATIO_5_TO_5 unless it is set explicitly.
    /// </summary>
    public enum _ICC_DMI_PEG_RATIO {
        
        ICC_DMI_PEG_RATIO_5_TO_5 = 0,
        
        ICC_DMI_PEG_RATIO_5_TO_4 = 1,
        
        ICC_DMI_PEG_RATIO_5_TO_3 = 2,
        
        ICC_DMI_PEG_RATIO_5_TO_2 = 3,
    }

    /// <summary>
    /// Only 0 means success, and every other value is a failure the caller has to handle. The
    /// values run 0-31 without gaps, then jump to 65535 for the unspecified error.
    /// </summary>
    public enum _ICC_LIB_STATUS {
        
        ICC_LIB_STATUS_SUCCESS = 0,
        
        ICC_LIB_STATUS_INVALID_PARAMS = 1,
        
        ICC_LIB_STATUS_INVALID_CLOCK_NUMBER = 2,
        
        ICC_LIB_STATUS_CLOCK_NOT_FOUND = 3,
        
        ICC_LIB_STATUS_INVALID_FREQ_VALUE = 4,
        
        ICC_LIB_STATUS_FREQ_TOO_LOW = 5,
        
        ICC_LIB_STATUS_FREQ_TOO_HIGH = 6,
        
        ICC_LIB_STATUS_FREQ_MUST_HAVE_ZERO_SSC = 7,
        
        ICC_LIB_STATUS_SSC_CHANGE_NOT_ALLOWED = 8,
        
        ICC_LIB_STATUS_INVALID_SSC_MODE = 9,
        
        ICC_LIB_STATUS_SSC_MODE_NOT_SUPPORTED = 10,
        
        ICC_LIB_STATUS_SSC_OUT_OF_RANGE = 11,
        
        ICC_LIB_STATUS_SSC_TOO_HIGH = 12,
        
        ICC_LIB_STATUS_SSC_TOO_LOW = 13,
        
        ICC_LIB_STATUS_SSC_CHANGE_NOT_ALLOWED_SSC_DISABLED = 14,
        
        ICC_LIB_STATUS_DYNAMIC_CHANGE_NOT_ALLOWED = 15,
        
        ICC_LIB_STATUS_INVALID_DMI_PEG_RATIO = 16,
        
        ICC_LIB_STATUS_REGISTER_IS_LOCKED = 17,
        
        /// <summary>
        /// Values 18 and 19 are the MEI initialisation and connection failures the library can
        /// report.
        /// </summary>
        ICC_LIB_STATUS_MEI_INITIALIZATION_FAILED = 18,
        
        ICC_LIB_STATUS_MEI_CONNECTION_FAILED = 19,
        
        ICC_LIB_STATUS_UNEXPECTED_FW_ERROR = 20,
        
        ICC_LIB_STATUS_UNSUPPORTED_HW = 21,
        
        ICC_LIB_STATUS_CLOCK_DISABLED_FAILED_PROGRAMMING = 22,
        
        ICC_LIB_STATUS_FREQ_AND_SSC_NOT_MATCH = 23,
        
        ICC_LIB_STATUS_WAITING_FOR_WARM_RESET = 24,
        
        ICC_LIB_STATUS_NOT_ALLOWED_IN_USER_MODE = 25,
        
        ICC_LIB_STATUS_TOO_MANY_CONNECTIONS = 26,
        
        /// <summary>
        /// This status is the one whose name refers to a cookie.
        /// </summary>
        ICC_LIB_STATUS_INVALID_COOKIE = 27,
        
        ICC_LIB_STATUS_DMI_PEG_RATIO_CHANGE_NOT_ALLOWED = 28,
        
        ICC_LIB_STATUS_NO_USAGE_DEFINED_FOR_THE_CLOCK = 29,
        
        ICC_LIB_STATUS_DATA_NOT_AVAILABLE = 30,
        
        ICC_LIB_STATUS_INVALID_PLATFORM = 31,
        
        ICC_LIB_STATUS_UNSPECIFIED_ERROR = 65535,
    }

    /// <summary>
    /// 0 means the record is valid, and the other values name the reason it was invalidated. This
    /// enum comes back from IccLibGetBootClockSettingsInvalidationReason.
    /// </summary>
    public enum _ICC_RECORD_INVALIDATION_REASON {
        
        ICC_LIB_RIR_RECORD_VALID = 0,
        
        ICC_LIB_RIR_AC_POWER_LOSS = 1,
        
        ICC_LIB_RIR_CMOS_BATTERY_REMOVED = 2,
        
        ICC_LIB_RIR_PLATFORM_BOOT_TIMEOUT = 3,
        
        ICC_LIB_RIR_WDT_EXPIRED = 4,
        
        ICC_LIB_RIR_RESERVED = 5,
        
        ICC_LIB_RIR_INVALIDATE_BY_REQUEST = 6,
        
        ICC_LIB_RIR_FW_BUG = 7,
    }

    /// <summary>
    /// 0 is ICC_SSC_UP, not NONE, so a default-initialised settings struct carries SscMode UP. Code
    /// that wants no spread spectrum must set ICC_SSC_NONE (3) explicitly.
    /// </summary>
    public enum _ICC_SSC_MODE {
        
        ICC_SSC_UP = 0,
        
        ICC_SSC_CENTER = 1,
        
        ICC_SSC_DOWN = 2,
        
        ICC_SSC_NONE = 3,
    }
}
