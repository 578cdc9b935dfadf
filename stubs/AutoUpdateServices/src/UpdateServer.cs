// Stand-in for the outside services of the auto-updater: the version service (VCMUrl +
// /VersionControlService/...), the installer downloads it points at, and the instrumentation
// logger (baseUrl + /LoggerService/...). Listens on 127.0.0.1 only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;

namespace AutoUpdateServices
{
    /// <summary>
    /// Answers from the products given in a file such as
    /// &lt;products&gt;&lt;product applicationToken="APP-A" version="5.3" installer="A-5.3.msi" /&gt;&lt;/products&gt;:
    /// a version request names its product by the X-BRALATRA-Application header and gets that
    /// product's latest version and installer URL; installers are read from the file's folder.
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        private static readonly XNamespace VcmNamespace = "http://services.updates.example/shared/versionconfigurationmanager/1";
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, XElement> products;
        private readonly string folder;

        /// <summary>Every LogEntryData (or error) element the logger has received.</summary>
        public readonly ConcurrentQueue<XElement> LogEntries = new ConcurrentQueue<XElement>();

        public string BaseUrl { get; }

        public UpdateServer(string productsFile, int port = 0)
        {
            products = XElement.Load(productsFile).Elements("product").ToDictionary(p => (string)p.Attribute("applicationToken"));
            folder = Path.GetDirectoryName(Path.GetFullPath(productsFile));
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception ex) { Console.Error.WriteLine(ex.Message); context.Response.StatusCode = 500; }
                context.Response.Close();
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            XElement product;
            if (path.StartsWith("/VersionControlService/VersionControlService/Version", StringComparison.OrdinalIgnoreCase))
            {
                string token = context.Request.Headers["X-BRALATRA-Application"];
                if (token == null || !products.TryGetValue(token, out product))
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                string[] version = ((string)product.Attribute("version")).Split('.');
                string url = BaseUrl + "/installers/" + Uri.EscapeDataString(Path.GetFileName((string)product.Attribute("installer")));
                Write(context, new XElement(VcmNamespace + "versionConfiguration",
                    new XElement(VcmNamespace + "applicationMajorVersion", version[0]),
                    new XElement(VcmNamespace + "applicationMinorVersion", version.Length > 1 ? version[1] : "0"),
                    new XElement(VcmNamespace + "download32Url", url),
                    new XElement(VcmNamespace + "download64Url", url)).ToString());
            }
            else if (path.StartsWith("/installers/", StringComparison.OrdinalIgnoreCase))
            {
                string name = Uri.UnescapeDataString(path.Substring("/installers/".Length));
                product = products.Values.FirstOrDefault(p => Path.GetFileName((string)p.Attribute("installer")) == name);
                if (product == null)
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                byte[] file = File.ReadAllBytes(Path.Combine(folder, (string)product.Attribute("installer")));
                context.Response.OutputStream.Write(file, 0, file.Length);
            }
            else if (path.StartsWith("/LoggerService/", StringComparison.OrdinalIgnoreCase) && context.Request.HttpMethod == "POST")
            {
                XElement body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    body = XElement.Parse(reader.ReadToEnd());
                }
                // A list (logentrylist) holds one element per entry; logentry and error hold one.
                foreach (XElement entry in path.EndsWith("list", StringComparison.OrdinalIgnoreCase) ? body.Elements() : new[] { body })
                {
                    LogEntries.Enqueue(entry);
                    Console.WriteLine(path + ": " + (string)entry.Element("Functionality") + " " + (string)entry.Element("UserId"));
                }
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }

        private static void Write(HttpListenerContext context, string xml)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(xml);
            context.Response.ContentType = "application/xml";
            context.Response.OutputStream.Write(data, 0, data.Length);
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
