using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Office.Interop.Word;
using Newtonsoft.Json.Linq;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;
using Symenex.DocumentAnalysis.Core.Common;
using Xunit;

namespace Program.Tests
{
    public class AnalysisClientWordTests
    {
        // Symenex.DocumentAnalysis.AnalysisEngine's reply for the lease: "Lessee" at offset 14 of paragraph 2 (StoryLine 1, counted from 0), counted on the visible text "Clause 1: the Lessee shall pay.".
        private const string Reply = "{\"IsSuccess\":true,\"Version\":\"9.1\",\"Messages\":[],\"Response\":{\"IsSuccess\":true," +
            "\"Documents\":[{\"AllTokensCount\":1,\"Tokens\":[{\"Id\":1,\"Text\":\"Lessee\",\"StoryType\":0,\"StoryLine\":1,\"Offset\":14}]}]," +
            "\"Groups\":[{\"Group\":\"CompanyName\",\"GroupNameId\":\"g7\",\"GroupName\":\"Parties\"}],\"Tiles\":[],\"ProcessingTimeInMilliseconds\":{}," +
            "\"Lists\":[{\"Title\":\"Lessee\",\"Group\":\"Parties\",\"GroupNameId\":\"g7\",\"EngineName\":\"MicroEngineParties\",\"Sources\":[{\"TokenIds\":[{\"Id\":1}]}]}]}}";

        [Fact]
        public void TheDocumentIsAnalysedAndTheFindingIsSelectedInItsParagraph()
        {
            // Port 0 picks a free port, and the probe frees it for the listener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var baseAddress = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string request = null;
            var listener = new HttpListener();
            listener.Prefixes.Add(baseAddress + "/");
            listener.Start();
            // Serves exactly one request and then ends, so a second request from the client gets
            // no answer.
            new Thread(() =>
            {
                var c = listener.GetContext();
                // Assigned before the reply is sent, so it is set by the time PerformAnalysis
                // completes.
                request = c.Request.Url.AbsolutePath + " " + new StreamReader(c.Request.InputStream).ReadToEnd();
                c.Response.Close(System.Text.Encoding.UTF8.GetBytes(Reply), false);
            }) { IsBackground = true }.Start();

            var word = new ApplicationClass();
            object path = Path.GetFullPath("Data/AnalysisClientWord/lease.xml");
            var document = word.Documents.Open(ref path);
            try
            {
                // No OAuth settings, so the login object is not logged in.
                var config = new ApiConfiguration { ServerBaseAddress = baseAddress, ProductKey = "KEY-1", StorageDirectory = Path.GetTempPath() };
                var context = new AnalysisClientWord(config, new AuthorizationService(config).CreateUserLoginObject()).PerformAnalysis(document).Result;

                Assert.StartsWith("/api/Tokenize/PostXml ", request);
                var sent = JObject.Parse(request.Substring(request.IndexOf(' ') + 1));
                Assert.Contains("the Lessee shall pay.", (string)sent["DocumentsXml"][0]["Xml"]);
                // RawXmlSize is the character length of the Xml string that was sent.
                Assert.Equal(context.RawXmlSize, ((string)sent["DocumentsXml"][0]["Xml"]).Length);

                // Paragraph 2 starts after "Lease\r", so the finding lies at 6 + 14 in the story.
                var range = context.Navigation.GetNavigationRange(context.Response.Lists[0].Sources[0], context.AllDocumentTokens);
                Assert.Equal("Lessee", range.Text);
                Assert.Equal(20, range.Start);

                document.Highlight(range, false, false, 0, EStoryType.Main);
                Assert.Equal("Lessee", word.Selection.Range.Text);
            }
            finally
            {
                listener.Close();
                // Closes without saving, even when an assertion fails, so the sample file is never
                // changed.
                object no = false;
                document.Close(ref no);
            }
        }
    }
}
