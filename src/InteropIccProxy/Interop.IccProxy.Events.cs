/*
 * Exposes the outgoing clock-change interface as a .NET event. ComEventInterfaceAttribute links
 * the event interface to its provider, and the provider's event accessors pass each handler to
 * add_IccLibClockChanged and remove_IccLibClockChanged. The provider holds a connection point and
 * a list of sink helpers, each keeping the cookie it was advised with.
 */
namespace Interop.IccProxy {
    
    
    /// <summary>
    /// The event view of the outgoing interface. The runtime routes its event to the event
    /// provider, which connects a sink per handler.
    /// </summary>
    [System.Runtime.InteropServices.ComEventInterfaceAttribute(typeof(_IIccProxyClockManipulationsEvents), typeof(_IIccProxyClockManipulationsEvents_EventProvider))]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface _IIccProxyClockManipulationsEvents_Event {
        
        event _IIccProxyClockManipulationsEvents_IccLibClockChangedEventHandler IccLibClockChanged;
    }
    
    internal sealed partial class _IIccProxyClockManipulationsEvents_EventProvider {
        
        /// <summary>
        /// This is an explicit implementation, so handlers reach the event only through the
        /// _IIccProxyClockManipulationsEvents_Event interface.
        /// </summary>
        event _IIccProxyClockManipulationsEvents_IccLibClockChangedEventHandler _IIccProxyClockManipulationsEvents_Event.IccLibClockChanged {
            add {
                this.add_IccLibClockChanged(value);
            }
            remove {
                this.remove_IccLibClockChanged(value);
            }
        }
        
        /// <summary>
        /// The finalizer releases any connections that handlers left in place.
        /// </summary>
        ~_IIccProxyClockManipulationsEvents_EventProvider() {
            this.ReleaseConnections();
        }
        
        /// <summary>
        /// Unadvises every sink still connected and releases the connection point.
        /// </summary>
        private void ReleaseConnections() {
            // Locks on the provider itself so the sink list and connection point are released in
            // one step; any exception is swallowed, and finally always exits the monitor.
            System.Threading.Monitor.Enter(this);
            try {
                // A null connection point means nothing is connected or it was already released,
                // so a repeated call does nothing.
                if ((this.m_ConnectionPoint != null)) {
                    foreach (_IIccProxyClockManipulationsEvents_SinkHelper sinkHelper in this.m_aEventSinkHelpers) {
                        this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                    }
                    this.m_aEventSinkHelpers.Clear();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                }
            }
            catch (System.Exception) {
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
