// Stand-in for the DynamicWebService library that the load balancer calls and that can't be had here:
// it reads a SOAP web service's WSDL, builds a client proxy from it at run time, and calls its methods.
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Net;
using System.Reflection;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using Microsoft.CSharp;

namespace DynamicWebService
{
    public class DynamicWebService
    {
        private Uri _webServiceUri;
        private Assembly _proxyAssembly;

        public DynamicWebService(Uri webServiceUri)
        {
            _webServiceUri = webServiceUri;
        }

        public T InvokeMethod<T>(string serviceName, string methodName, params object[] args)
        {
            if (_proxyAssembly == null)
            {
                _proxyAssembly = BuildProxyAssembly();
            }
            SoapHttpClientProtocol proxy = (SoapHttpClientProtocol)_proxyAssembly.CreateInstance(serviceName);
            proxy.Credentials = CredentialCache.DefaultCredentials;
            return (T)proxy.GetType().GetMethod(methodName).Invoke(proxy, args);
        }

        private Assembly BuildProxyAssembly()
        {
            WebClient client = new WebClient();
            client.Credentials = CredentialCache.DefaultCredentials;
            ServiceDescriptionImporter importer = new ServiceDescriptionImporter();
            using (Stream wsdl = client.OpenRead(_webServiceUri))
            {
                importer.AddServiceDescription(ServiceDescription.Read(wsdl), null, null);
            }

            CodeNamespace proxyNamespace = new CodeNamespace();
            CodeCompileUnit unit = new CodeCompileUnit();
            unit.Namespaces.Add(proxyNamespace);
            importer.Import(proxyNamespace, unit);

            CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll", "System.Xml.dll", "System.Web.Services.dll" });
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromDom(parameters, unit);
            if (results.Errors.HasErrors)
            {
                throw new Exception("Unable to build a proxy for " + _webServiceUri + ": " + results.Errors[0].ErrorText);
            }
            return results.CompiledAssembly;
        }
    }
}
