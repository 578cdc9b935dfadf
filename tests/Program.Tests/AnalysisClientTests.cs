using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;
using Symenex.DocumentAnalysis.AnalysisClient;
using Symenex.DocumentAnalysis.AnalysisClient.Authorization;
using Symenex.DocumentAnalysis.AnalysisClient.Exceptions;
using Symenex.DocumentAnalysis.Core.Common;
using Xunit;

namespace Program.Tests
{
    public class AnalysisClientTests
    {
        // A server on 127.0.0.1 that records each request and answers through the given rule.
        private sealed class Server : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly List<(string Path, NameValueCollection Headers, string Body)> Requests = new List<(string, NameValueCollection, string)>();

            public Server(Func<string, string, (int, string)> answer)
            {
                // Port 0 lets the OS pick a free port. The probe is stopped so HttpListener can
                // bind that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                BaseAddress = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                _listener.Prefixes.Add(BaseAddress + "/");
                _listener.Start();
                new Thread(() =>
                {
                    // Dispose closes the listener. GetContext then throws, the catch swallows it,
                    // and IsListening ends the loop.
                    while (_listener.IsListening)
                    {
                        try
                        {
                            var c = _listener.GetContext();
                            var body = new StreamReader(c.Request.InputStream).ReadToEnd();
                            // The request is recorded before answer runs, so tests still see it if
                            // the rule throws.
                            lock (Requests) Requests.Add((c.Request.Url.AbsolutePath, c.Request.Headers, body));
                            var (status, reply) = answer(c.Request.Url.AbsolutePath, body);
                            c.Response.StatusCode = status;
                            c.Response.Close(System.Text.Encoding.UTF8.GetBytes(reply), false);
                        }
                        catch (Exception) { }
                    }
                }) { IsBackground = true }.Start();
            }

            public string BaseAddress { get; }
            public void Dispose() => _listener.Close();
        }

        // The token endpoint: the password grant for "pw" gives A1/R1, the refresh grant for R1 gives A2.
        private static (int, string) Token(string body)
        {
            var form = HttpUtility.ParseQueryString(body);
            // Only this client id, secret and scope get tokens. Anything else is answered 400
            // invalid_grant.
            if (form["client_id"] == "client" && form["client_secret"] == "secret" && form["scope"] == "subscriptions")
            {
                if (form["grant_type"] == "password" && form["password"] == "pw") return (200, "{\"access_token\":\"A1\",\"refresh_token\":\"R1\",\"expires_in\":3600}");
                // The refresh grant returns no new refresh token, so R1 stays the stored one.
                if (form["grant_type"] == "refresh_token" && form["refresh_token"] == "R1") return (200, "{\"access_token\":\"A2\",\"expires_in\":3600}");
            }
            return (400, "{\"error\":\"invalid_grant\"}");
        }

        /// <summary>
        /// A fresh StorageDirectory per call keeps tokens remembered in one test out of every
        /// other. Login objects built from the same config share it.
        /// </summary>
        private static ApiConfiguration Configuration(Server server, bool oauth) => new ApiConfiguration
        {
            ServerBaseAddress = server.BaseAddress, ProductKey = "KEY-1", CustomerId = "C1", OAuth = oauth, OAuthServerBaseAddress = server.BaseAddress,
            OAuthClientId = "client", OAuthClientSecret = "secret", StorageDirectory = Path.Combine(Path.GetTempPath(), "AnalysisClient" + Guid.NewGuid().ToString("N"))
        };

        [Fact]
        public void OAuthLoginGetsTokensAndARememberedLoginIsRestoredByRefresh()
        {
            using (var server = new Server((path, body) => path == "/OAuth/Token" ? Token(body) : (404, "")))
            {
                var config = Configuration(server, true);
                var login = new AuthorizationService(config).CreateUserLoginObject();
                // A wrong password gets 400 from the token endpoint, which must throw and leave
                // the object logged out.
                Assert.ThrowsAny<Exception>(() => login.LogIn("ann@x.example", "wrong", true));
                Assert.False(login.IsLoggedIn);

                login.LogIn("ann@x.example", "pw", true);
                Assert.True(login.IsLoggedIn);

                // A new login object (the next start of Word) restores the session from the stored refresh token.
                var restored = new AuthorizationService(config).CreateUserLoginObject();
                Assert.True(restored.IsLoggedIn);
                Assert.Equal("ann@x.example", restored.UserName);
                // The last request is the refresh grant the restored object sent with the
                // remembered R1.
                Assert.Equal("R1", HttpUtility.ParseQueryString(server.Requests.Last().Body)["refresh_token"]);

                restored.LogOut();
                // After LogOut, a new object on the same storage finds nothing to restore.
                Assert.False(new AuthorizationService(config).CreateUserLoginObject().IsLoggedIn);
            }
        }

        [Fact]
        public void LogOutIsNotUndoneByRenewingAnExpiredAccessToken()
        {
            // A negative expires_in makes A1 expired on arrival, while R1 can still be refreshed
            // through Token.
            using (var server = new Server((path, body) => path != "/OAuth/Token" ? (404, "")
                : HttpUtility.ParseQueryString(body)["grant_type"] == "password" ? (200, "{\"access_token\":\"A1\",\"refresh_token\":\"R1\",\"expires_in\":-60}") : Token(body)))
            {
                var login = new AuthorizationService(Configuration(server, true)).CreateUserLoginObject();
                login.LogIn("ann@x.example", "pw", false);

                login.LogOut();

                // No authorization may come back, although the expired A1 and a valid R1 would
                // allow renewal.
                Assert.Null(login.GetAuthorization());
                Assert.False(login.IsLoggedIn);
            }
        }

        /// <summary>
        /// A flat OPC package with one XML part and one binary image part. The binary part must not
        /// reach the posted Xml.
        /// </summary>
        private const string FlatOpc = "<?xml version=\"1.0\" standalone=\"yes\"?><pkg:package xmlns:pkg=\"http://schemas.microsoft.com/office/2006/xmlPackage\">" +
            "<pkg:part pkg:name=\"/word/document.xml\" pkg:contentType=\"application/xml\"><pkg:xmlData>" +
            "<w:document xmlns:w=\"urn:w\"><w:t>The Lessee shall pay.</w:t></w:document>" +
            "</pkg:xmlData></pkg:part><pkg:part pkg:name=\"/word/media/image1.png\" pkg:contentType=\"image/png\"><pkg:binaryData>iVBORw0KGgo=</pkg:binaryData></pkg:part></pkg:package>";

        /// <summary>
        /// Three sources, the third an Anchor. The test expects two instances from them.
        /// </summary>
        private const string Reply = "{\"IsSuccess\":true,\"Version\":\"9.1\",\"LiveLinkWaitTime\":0,\"Messages\":[],\"Response\":{\"IsSuccess\":true," +
            "\"Documents\":[{\"AllTokensCount\":2,\"Tokens\":[{\"Id\":1,\"Text\":\"Lessee\",\"StoryLine\":2,\"Offset\":4,\"TrackChanges\":2},{\"Id\":2,\"Text\":\"pay\",\"StoryLine\":2,\"Offset\":17,\"TrackChanges\":4}]}]," +
            "\"Groups\":[{\"Group\":\"CompanyName\",\"GroupNameId\":\"g7\",\"GroupName\":\"Parties\"}]," +
            "\"Tiles\":[],\"ProcessingTimeInMilliseconds\":{},\"Lists\":[{\"Title\":\"Lessee\",\"Group\":\"Parties\",\"GroupNameId\":\"g7\",\"EngineName\":\"MicroEngineParties\",\"Sources\":[{\"TokenIds\":[{\"Id\":1}]},{\"TokenIds\":[{\"Id\":2}]},{\"Anchor\":true,\"TokenIds\":[{\"Id\":2}]}]}]}}";

        [Fact]
        public void PerformAnalysisPostsTheDocumentWithTheBearerTokenAndReadsTheFindings()
        {
            using (var server = new Server((path, body) => path == "/OAuth/Token" ? Token(body) : path == "/api/Tokenize/PostXml" ? (200, Reply) : (404, "")))
            {
                var config = Configuration(server, true);
                var login = new AuthorizationService(config).CreateUserLoginObject();
                login.LogIn("ann@x.example", "pw", false);

                var context = new AnalysisClient(config, login).PerformAnalysis(FlatOpc, ETrackChangesView.Final, false).Result;

                var (path, headers, body) = server.Requests.Last();
                Assert.Equal("/api/Tokenize/PostXml", path);
                Assert.Equal("Bearer A1", headers["Authorization"]);
                var request = JObject.Parse(body);
                Assert.Equal("KEY-1", (string)request["ProductKey"]);
                var xml = (string)request["DocumentsXml"][0]["Xml"];
                Assert.Contains("The Lessee shall pay.", xml);
                Assert.DoesNotContain("image/png", xml);

                var result = Assert.Single(context.Retrieve(new HashSet<EGroupName> { EGroupName.CompanyName }));
                Assert.Equal("Parties", result.Category);
                Assert.Equal(2, result.Instances.Count);
                Assert.Equal(new DocumentPoint(2, EStoryType.Main, 4, 0), result.Instances[0].StartDocumentPoint);
                // The end offset is the start plus the token length: 4 + "Lessee".Length = 10.
                Assert.Equal(new DocumentPoint(2, EStoryType.Main, 10, 0), result.Instances[0].EndDocumentPoint);
                // An inserted token is in a revision; a token under a comment only is not.
                var sources = context.Response.Lists[0].Sources;
                Assert.True(context.IsAnyTokenInARevision(sources[0]));
                Assert.False(context.IsAnyTokenInARevision(sources[1]));
            }
        }

        [Theory]
        [InlineData(401, "", typeof(NotAuthorizedException))]
        [InlineData(500, "{\"Message\":\"engine failed\"}", typeof(ApiException))]
        [InlineData(200, "{\"IsSuccess\":false,\"Messages\":[{\"Message\":\"Invalid productKey\"}]}", typeof(BadResponseException))]
        [InlineData(200, "<html><body>Log In</body></html>", typeof(NotAuthorizedException))]
        public void AFailedReplyBecomesItsException(int status, string reply, Type expected)
        {
            using (var server = new Server((path, body) => (status, reply)))
            {
                var config = Configuration(server, false);
                var client = new AnalysisClient(config, new AuthorizationService(config).CreateUserLoginObject());
                // GetAwaiter().GetResult() rethrows the original exception, whereas .Result would
                // wrap it in AggregateException.
                var error = Record.Exception(() => client.PerformAnalysis(FlatOpc, ETrackChangesView.Final, false).GetAwaiter().GetResult());
                Assert.IsType(expected, error);
            }
        }
    }
}
