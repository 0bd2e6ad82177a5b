// Stand-in for the Application Framework web service (the real one can't be had): serves the service on
// 127.0.0.1 (port from the first argument, default 8733) with its data in a folder (second argument, default
// "data" beside the executable).
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using System.Xml;

namespace ApplicationFrameworkService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = int.Parse(args.Length > 0 ? args[0] : "8733");
            var exeFolder = AppDomain.CurrentDomain.BaseDirectory;
            var dataFolder = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(exeFolder, "data"));
            var baseUrl = "http://127.0.0.1:" + port;
            var serviceUrl = baseUrl + "/services/ApplicationFrameworkService.svc";

            var store = new DataStore(dataFolder, exeFolder);
            var documents = new DocumentStore(dataFolder, exeFolder, baseUrl);
            var host = new ServiceHost(new ApplicationFrameworkService(store, documents), new Uri(serviceUrl));
            var binding = new BasicHttpBinding() { MaxBufferSize = int.MaxValue, MaxReceivedMessageSize = int.MaxValue, ReaderQuotas = XmlDictionaryReaderQuotas.Max, HostNameComparisonMode = HostNameComparisonMode.Exact };
            host.AddServiceEndpoint(typeof(IApplicationFrameworkService), binding, "");
            host.Open();
            new BlobListener(documents, baseUrl).Start();

            Console.WriteLine("Data folder " + dataFolder);
            Console.WriteLine("Listening on " + serviceUrl);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
