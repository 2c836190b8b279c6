// Stand-in: the operations of the model server, which is not to be had here. It keeps each
// started operation and its log for both server stand-ins: stubs/AltaVex/APIClass.cs (the COM
// services server) and stubs/AutomationService (the automation web service).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;

internal sealed class OperationStore
{
    private const int Steps = 4;
    private const int StepMilliseconds = 500;

    private sealed class Operation
    {
        public string Name;
        public string Status = "RUNNING";
        public readonly List<string> Messages = new List<string>();
        public readonly ManualResetEvent Cancelled = new ManualResetEvent(false);
    }

    private readonly Dictionary<string, Operation> m_Operations = new Dictionary<string, Operation>();

    /// <summary>
    /// Starts the named operation in the background and returns its key. Each step goes to
    /// onMessage and into the log; onComplete gets 1 at the end, or 0 once it was cancelled.
    /// </summary>
    public string Start(string name, string server, string user, string config,
        Action<string, string> onMessage, Action<string, int> onComplete)
    {
        XmlDocument configDoc = new XmlDocument();
        configDoc.XmlResolver = null;
        configDoc.LoadXml(config);
        string model = configDoc.DocumentElement.Name;

        string key = Guid.NewGuid().ToString();
        Operation operation = new Operation();
        operation.Name = name;
        lock (m_Operations)
            m_Operations.Add(key, operation);

        ThreadPool.QueueUserWorkItem(delegate
        {
            for (int step = 1; step <= Steps && !operation.Cancelled.WaitOne(StepMilliseconds); step++)
            {
                string message = String.Format("{0}: step {1} of {2} on {3} for {4} on server {5}",
                    name, step, Steps, model, user, server);
                lock (operation)
                    operation.Messages.Add(message);
                onMessage(key, message);
            }
            int result = operation.Cancelled.WaitOne(0) ? 0 : 1;
            lock (operation)
                operation.Status = result == 1 ? "SUCCEEDED" : "CANCELLED";
            onComplete(key, result);
        });
        return key;
    }

    public void Cancel(string key)
    {
        Find(key).Cancelled.Set();
    }

    /// <summary>
    /// The operation's log as one XML document: its messages and its end state.
    /// </summary>
    public string GetLog(string key)
    {
        Operation operation = Find(key);
        XmlDocument log = new XmlDocument();
        XmlElement root = log.CreateElement("OperationLog");
        log.AppendChild(root);
        root.SetAttribute("Key", key);
        root.SetAttribute("Operation", operation.Name);
        lock (operation)
        {
            root.SetAttribute("Status", operation.Status);
            foreach (string message in operation.Messages)
                root.AppendChild(log.CreateElement("Message")).InnerText = message;
        }
        return log.OuterXml;
    }

    private Operation Find(string key)
    {
        Operation operation;
        lock (m_Operations)
            if (key == null || !m_Operations.TryGetValue(key, out operation))
                throw new ArgumentException("Unknown operation key: " + key);
        return operation;
    }
}
