/*
 * Turns COM connection-point callbacks for the _IAPIEvents interface into .NET delegate calls. The
 * provider wraps a container object, and on the first handler added it finds the matching
 * connection point and starts a list of sink helpers. Each added handler gets its own helper,
 * which is advised to the component and stores its delegate and cookie; the component then calls
 * the helper, which forwards to whichever delegate it holds. Removing a handler finds its helper
 * by delegate equality and unadvises it, and removing the last one releases the connection point,
 * so the next add runs Init again.
 */
using System;
using System.Runtime.InteropServices;
namespace AltaVex
{
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IAPIEvents_SinkHelper : _IAPIEvents
    {
        /// <summary>
        /// A helper holds only one of these two delegates, set by the add method that created it;
        /// the other stays null.
        /// </summary>
        public _IAPIEvents_OnOperationMessageEventHandler m_OnOperationMessageDelegate;
        public _IAPIEvents_OnOperationCompleteEventHandler m_OnOperationCompleteDelegate;
        public int m_dwCookie;
        public void OnOperationMessage(string Operation, string Message)
        {
            // Every advised sink receives both kinds of callback, so a helper made for completion
            // events still gets message calls, and this check drops them.
            if (m_OnOperationMessageDelegate == null)
                return;
            m_OnOperationMessageDelegate(Operation, Message);
        }

        public void OnOperationComplete(string Operation, int Result)
        {
            if (m_OnOperationCompleteDelegate == null)
                return;
            m_OnOperationCompleteDelegate(Operation, Result);
        }

        internal _IAPIEvents_SinkHelper()
        {
            // Zero until Advise writes the real cookie.
            m_dwCookie = 0;
            m_OnOperationMessageDelegate = null;
            m_OnOperationCompleteDelegate = null;
        }
    }

    internal sealed partial class _IAPIEvents_EventProvider : _IAPIEvents_Event, IDisposable
    {
        /// <summary>
        /// The constructor's cast throws InvalidCastException if the object lacks this interface.
        /// </summary>
        private UCOMIConnectionPointContainer m_ConnectionPointContainer;
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means no sinks are advised; add checks it to decide whether Init must run.
        /// </summary>
        private UCOMIConnectionPoint m_ConnectionPoint;
        private void Init()
        {
            // The interface GUID selects which of the container's connection points to use.
            Guid guid = typeof(_IAPIEvents).GUID;
            m_ConnectionPointContainer.FindConnectionPoint(ref guid, out m_ConnectionPoint);
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public void add_OnOperationMessage(_IAPIEvents_OnOperationMessageEventHandler value)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();
                _IAPIEvents_SinkHelper sinkHelper = new _IAPIEvents_SinkHelper();
                // Every handler gets its own Advise, so the component calls back once per
                // registered handler. The cookie is kept because Unadvise needs it to cut this
                // exact sink.
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                // The delegate is stored after Advise; if Advise throws, the helper never reaches
                // the list.
                sinkHelper.m_OnOperationMessageDelegate = value;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        public void remove_OnOperationMessage(_IAPIEvents_OnOperationMessageEventHandler value)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    return;
                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IAPIEvents_SinkHelper aEventSinkHelper = (_IAPIEvents_SinkHelper)m_aEventSinkHelpers[index];
                    // Delegate Equals compares target and method, and only the first match is
                    // removed, so a handler added twice needs two removes.
                    if (aEventSinkHelper.m_OnOperationMessageDelegate != null && aEventSinkHelper.m_OnOperationMessageDelegate.Equals(value))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(aEventSinkHelper.m_dwCookie);
                        // count is the size before RemoveAt, so a value of 1 means the list is now
                        // empty. With one helper, count is 1, it is removed, and the connection
                        // point is released.
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            // A remove now returns at once until another add.
                            m_aEventSinkHelpers = null;
                        }
                        // Leaving here matters because index and count no longer fit the shortened
                        // list.
                        break;
                    }
                }
            }
        }

        public void add_OnOperationComplete(_IAPIEvents_OnOperationCompleteEventHandler value)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();
                _IAPIEvents_SinkHelper sinkHelper = new _IAPIEvents_SinkHelper();
                m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_OnOperationCompleteDelegate = value;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Works like remove_OnOperationMessage but matches the completion delegate.
        /// </summary>
        public void remove_OnOperationComplete(_IAPIEvents_OnOperationCompleteEventHandler value)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    return;
                int count = m_aEventSinkHelpers.Count;
                for (int index = 0; index < count; ++index)
                {
                    _IAPIEvents_SinkHelper aEventSinkHelper = (_IAPIEvents_SinkHelper)m_aEventSinkHelpers[index];
                    if (aEventSinkHelper.m_OnOperationCompleteDelegate != null && aEventSinkHelper.m_OnOperationCompleteDelegate.Equals(value))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(aEventSinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// No connection point is looked up here; that waits for the first add.
        /// </summary>
        public _IAPIEvents_EventProvider(object container)
        {
            m_ConnectionPointContainer = (UCOMIConnectionPointContainer)container;
        }

        public void Dispose()
        {
            // Finalize is called directly, then SuppressFinalize stops the runtime calling it
            // again.
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
