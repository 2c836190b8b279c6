// Stand-in for APIClass, the COM class of the services server, which needs COM and that
// server. It runs operations through stubs/OperationStore.cs and raises their events through
// the interop event provider, on the thread that created it, as COM does for an STA client.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
namespace AltaVex
{
    public class APIClass : _IAPIEvents_Event, UCOMIConnectionPointContainer, UCOMIConnectionPoint
    {
        private readonly SynchronizationContext m_Context = SynchronizationContext.Current;
        private readonly _IAPIEvents_EventProvider m_Events;
        private readonly Dictionary<int, _IAPIEvents> m_Sinks = new Dictionary<int, _IAPIEvents>();
        private readonly OperationStore m_Operations = new OperationStore();
        private int m_NextCookie;
        private string m_Server;
        private string m_User;

        public APIClass()
        {
            m_Events = new _IAPIEvents_EventProvider(this);
        }

        public event _IAPIEvents_OnOperationMessageEventHandler OnOperationMessage
        {
            add { m_Events.add_OnOperationMessage(value); }
            remove { m_Events.remove_OnOperationMessage(value); }
        }

        public event _IAPIEvents_OnOperationCompleteEventHandler OnOperationComplete
        {
            add { m_Events.add_OnOperationComplete(value); }
            remove { m_Events.remove_OnOperationComplete(value); }
        }

        public void Connect(string Server, string User, string Password)
        {
            m_Server = Server;
            m_User = User;
        }

        public void Disconnect()
        {
            m_User = null;
        }

        public string ExportModelData(string Config) { return Start("ExportModelData", Config); }
        public string ImportModelData(string Config) { return Start("ImportModelData", Config); }
        public string Calculate(string Config) { return Start("Calculate", Config); }
        public string ExportReportData(string Config) { return Start("ExportReportData", Config); }
        public string ValidateModel(string Config) { return Start("ValidateModel", Config); }
        public string CopyModelData(string Config) { return Start("CopyModelData", Config); }

        public void CancelOperation(string OperationKey)
        {
            m_Operations.Cancel(OperationKey);
        }

        public string GetOperationLog(string OperationKey)
        {
            return m_Operations.GetLog(OperationKey);
        }

        private string Start(string operation, string config)
        {
            if (m_User == null)
                throw new InvalidOperationException("Not connected to the services server.");
            return m_Operations.Start(operation, m_Server, m_User, config,
                (key, message) => Raise(sink => sink.OnOperationMessage(key, message)),
                (key, result) => Raise(sink => sink.OnOperationComplete(key, result)));
        }

        private void Raise(Action<_IAPIEvents> call)
        {
            m_Context.Post(delegate
            {
                List<_IAPIEvents> sinks;
                lock (m_Sinks)
                    sinks = new List<_IAPIEvents>(m_Sinks.Values);
                foreach (_IAPIEvents sink in sinks)
                    call(sink);
            }, null);
        }

        public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
        {
            if (riid != typeof(_IAPIEvents).GUID)
                throw new COMException("No connection point for " + riid, unchecked((int)0x80040200));
            ppCP = this;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (m_Sinks)
            {
                pdwCookie = ++m_NextCookie;
                m_Sinks.Add(pdwCookie, (_IAPIEvents)pUnkSink);
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (m_Sinks)
                m_Sinks.Remove(dwCookie);
        }

        public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }
        public void GetConnectionInterface(out Guid pIID) { throw new NotSupportedException(); }
        public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC) { throw new NotSupportedException(); }
        public void EnumConnections(out UCOMIEnumConnections ppEnum) { throw new NotSupportedException(); }
    }
}
