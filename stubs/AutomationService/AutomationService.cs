// Stand-in for the automation web service's operations: see Program.cs.
using System.Collections.Concurrent;
using System.ServiceModel;

[ServiceContract(Namespace = AutomationService.Namespace)]
public class AutomationService
{
    public const string Namespace = "http://tempuri.org/";

    private readonly ConcurrentDictionary<string, string> m_Users = new();
    private readonly OperationStore m_Operations = new();

    [OperationContract(Action = Namespace + nameof(ConnectService))]
    public string ConnectService(string userName, string password)
    {
        if (string.IsNullOrWhiteSpace(userName))
            throw new ArgumentException("Logon refused: no user name.");
        string serviceKey = Guid.NewGuid().ToString();
        m_Users[serviceKey] = userName;
        return serviceKey;
    }

    [OperationContract(Action = Namespace + nameof(ExportModelData))]
    public string ExportModelData(string serviceKey, string config) => Start(nameof(ExportModelData), serviceKey, config);

    [OperationContract(Action = Namespace + nameof(ImportModelData))]
    public string ImportModelData(string serviceKey, string config) => Start(nameof(ImportModelData), serviceKey, config);

    [OperationContract(Action = Namespace + nameof(Calculate))]
    public string Calculate(string serviceKey, string config) => Start(nameof(Calculate), serviceKey, config);

    [OperationContract(Action = Namespace + nameof(ExportReportData))]
    public string ExportReportData(string serviceKey, string config) => Start(nameof(ExportReportData), serviceKey, config);

    [OperationContract(Action = Namespace + nameof(ValidateModel))]
    public string ValidateModel(string serviceKey, string config) => Start(nameof(ValidateModel), serviceKey, config);

    [OperationContract(Action = Namespace + nameof(CopyModelData))]
    public string CopyModelData(string serviceKey, string config) => Start(nameof(CopyModelData), serviceKey, config);

    [OperationContract(Action = Namespace + nameof(CancelOperation))]
    public void CancelOperation(string serviceKey, string operationKey)
    {
        User(serviceKey);
        m_Operations.Cancel(operationKey);
    }

    [OperationContract(Action = Namespace + nameof(GetOperationLog))]
    public string GetOperationLog(string serviceKey, string operationKey, int logLevel)
    {
        User(serviceKey);
        return m_Operations.GetLog(operationKey);
    }

    private string Start(string operation, string serviceKey, string config) =>
        m_Operations.Start(operation, Environment.MachineName, User(serviceKey), config, (key, message) => { }, (key, result) => { });

    private string User(string serviceKey) =>
        serviceKey != null && m_Users.TryGetValue(serviceKey, out string user)
            ? user : throw new ArgumentException("Unknown service key: " + serviceKey);
}
