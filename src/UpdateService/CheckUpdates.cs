/*
 * A SOAP client for the update service. The constructor takes the endpoint from the application
 * settings. CheckVersion calls the service's CheckVersion operation with no arguments and returns
 * its result as a string.
 */
namespace RagsDesigner.UpdateService
{
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;

    [DesignerCategory("code")]
    [WebServiceBinding(Name = "CheckUpdatesSoap", Namespace = "http://gamemaker.example/")]
    public partial class CheckUpdates : SoapHttpClientProtocol
    {
        public CheckUpdates()
        {
            this.Url = global::RagsDesigner.Properties.Settings.Default.RagsDesigner_UpdateService_CheckUpdates;
        }

        [SoapDocumentMethod("http://gamemaker.example/CheckVersion", RequestNamespace = "http://gamemaker.example/", ResponseNamespace = "http://gamemaker.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string CheckVersion()
        {
            object[] results = this.Invoke("CheckVersion", new object[0]);
            // Invoke returns the wrapped response values, and the first one holds the operation's
            // result.
            return (string)results[0];
        }
    }
}
