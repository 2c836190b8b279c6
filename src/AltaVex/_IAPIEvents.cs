/*
 * Declares the dispatch source interface of the API's two events and the .NET event surface over
 * it, which the ComEventInterface attribute ties to _IAPIEvents_EventProvider. Handlers added or
 * removed through _IAPIEvents_Event pass through the explicit accessors here to the provider's
 * add_ and remove_ methods. Finalize unadvises every sink helper from the connection point and
 * then releases it.
 */
using System;
using System.Runtime.InteropServices;
namespace AltaVex
{
    /// <summary>
    /// Source interface of the services API: the connection point that the event provider
    /// finds by this Guid calls these on every advised sink.
    /// </summary>
    [Guid("40F22CD1-EF26-4D1E-AE5C-CF03A2DEA886")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IAPIEvents
    {
        /// <summary>
        /// An IDispatch caller picks the event by these DispIds, not by method name, so 1 and 2
        /// must match the source's dispatch numbering.
        /// </summary>
        [DispId(1)]
        void OnOperationMessage(string Operation, string Message);
        [DispId(2)]
        void OnOperationComplete(string Operation, int Result);
    }

    public delegate void _IAPIEvents_OnOperationMessageEventHandler(string Operation, string Message);

    public delegate void _IAPIEvents_OnOperationCompleteEventHandler(string Operation, int Result);

    [ComEventInterface(typeof(_IAPIEvents), typeof(_IAPIEvents_EventProvider))]
    public interface _IAPIEvents_Event
    {
        event _IAPIEvents_OnOperationMessageEventHandler OnOperationMessage;
        event _IAPIEvents_OnOperationCompleteEventHandler OnOperationComplete;
    }

    internal sealed partial class _IAPIEvents_EventProvider
    {
        event _IAPIEvents_OnOperationMessageEventHandler _IAPIEvents_Event.OnOperationMessage
        {
            add { add_OnOperationMessage(value); }
            remove { remove_OnOperationMessage(value); }
        }

        event _IAPIEvents_OnOperationCompleteEventHandler _IAPIEvents_Event.OnOperationComplete
        {
            add { add_OnOperationComplete(value); }
            remove { remove_OnOperationComplete(value); }
        }

#pragma warning disable 465 // Dispose calls this by name; it is not the runtime's finalizer.
        public void Finalize()
#pragma warning restore 465
        {
            // The null check makes a second call return at once, because the connection point is
            // cleared at the end of the first.
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    return;
                // Each helper's cookie identifies its own connection, and unadvising comes before
                // the release so that the source stops calling sinks that are being dropped.
                foreach (_IAPIEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
            }
        }
    }
}
