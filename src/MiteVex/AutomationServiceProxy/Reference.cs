/*
 * Gives callers typed methods for the automation web service's SOAP operations. Each method sends
 * its arguments through SoapHttpClientProtocol.Invoke under an action made of the namespace plus
 * the operation name, and casts the first returned element. ConnectService turns a user name and
 * password into a string key, which every other call takes as its first argument.
 */
namespace MiteVex.AutomationServiceProxy
{
	using System.Web.Services;
	using System.Web.Services.Description;
	using System.Web.Services.Protocols;

	/// <summary>
	/// Web-reference proxy of the automation web service (document/literal SOAP 1.1).
	/// </summary>
	[WebServiceBinding(Name = "AutomationServiceSoap", Namespace = AutomationService.Namespace)]
	public class AutomationService : SoapHttpClientProtocol
	{
		/// <summary>
		/// This is the XML namespace of the request and response elements and the prefix of every
		/// SOAPAction. It must equal the service's namespace, or the server matches neither the
		/// action nor the wrapped elements.
		/// </summary>
		internal const string Namespace = "http://tempuri.org/";

		public AutomationService()
		{
			// This is the default endpoint on the local machine. Callers can set Url to another
			// server before calling, since Invoke posts to whatever Url holds at that moment.
			this.Url = "http://localhost/garretra.Services/AutomationService.asmx";
		}

		/// <summary>
		/// Wrapped style sends the parameters as child elements of a ConnectService element, named
		/// after the parameters. Invoke returns the return value followed by any out values, so
		/// element 0 is the result.
		/// </summary>
		[SoapDocumentMethod(Namespace + "ConnectService", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string ConnectService(string userName, string password)
		{
			// A SOAP fault from the server surfaces here as a SoapException rather than as a
			// returned value.
			return (string)this.Invoke("ConnectService", new object[] { userName, password })[0];
		}

		/// <summary>
		/// This method and the five string-returning methods after it differ only in operation
		/// name. The config string is sent as element text, so any XML inside it travels escaped.
		/// </summary>
		[SoapDocumentMethod(Namespace + "ExportModelData", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string ExportModelData(string serviceKey, string config)
		{
			return (string)this.Invoke("ExportModelData", new object[] { serviceKey, config })[0];
		}

		[SoapDocumentMethod(Namespace + "ImportModelData", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string ImportModelData(string serviceKey, string config)
		{
			return (string)this.Invoke("ImportModelData", new object[] { serviceKey, config })[0];
		}

		[SoapDocumentMethod(Namespace + "Calculate", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string Calculate(string serviceKey, string config)
		{
			return (string)this.Invoke("Calculate", new object[] { serviceKey, config })[0];
		}

		[SoapDocumentMethod(Namespace + "ExportReportData", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string ExportReportData(string serviceKey, string config)
		{
			return (string)this.Invoke("ExportReportData", new object[] { serviceKey, config })[0];
		}

		[SoapDocumentMethod(Namespace + "ValidateModel", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string ValidateModel(string serviceKey, string config)
		{
			return (string)this.Invoke("ValidateModel", new object[] { serviceKey, config })[0];
		}

		[SoapDocumentMethod(Namespace + "CopyModelData", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string CopyModelData(string serviceKey, string config)
		{
			return (string)this.Invoke("CopyModelData", new object[] { serviceKey, config })[0];
		}

		[SoapDocumentMethod(Namespace + "CancelOperation", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public void CancelOperation(string serviceKey, string operationKey)
		{
			// No result is read, so this call reports failure only by throwing, and it still waits
			// synchronously for the response.
			this.Invoke("CancelOperation", new object[] { serviceKey, operationKey });
		}

		[SoapDocumentMethod(Namespace + "GetOperationLog", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string GetOperationLog(string serviceKey, string operationKey, int logLevel)
		{
			// logLevel travels as an int element, and its meaning is left to the server.
			return (string)this.Invoke("GetOperationLog", new object[] { serviceKey, operationKey, logLevel })[0];
		}
	}
}
