// Stand-in for the Zalsatia web services behind Telbeno.Zalsatia.ClientProxy, on 127.0.0.1.
// Requests and answers are DataContract XML; every answer is a ServiceResponse whose Output holds
// the result. It answers only from what it was sent: cites and the asked kinds of entity found in
// the posted text, the TOA in the layout asked for, folders and files it was asked to create (kept
// in memory), preferences it was given, the version config and the minimum version in its data
// folder. Sign-in signs in whoever asks; entitlement is "not entitled" until SetEntitlement.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Minerex.AbstractDocLibrary;
using Minerex.Common;

namespace ZalsatiaServices
{
    public sealed class ZalsatiaServicesServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFolder;
        private readonly ConcurrentDictionary<string, string> sessions = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, UserPreferenceDataResponse> preferences = new ConcurrentDictionary<string, UserPreferenceDataResponse>();
        private readonly ConcurrentDictionary<string, string> clientIds = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> documents = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> jobs = new ConcurrentDictionary<string, string>();
        private readonly object folderLock = new object();
        private readonly Dictionary<string, List<WorkFolderData>> folders = new Dictionary<string, List<WorkFolderData>> { { "work", new List<WorkFolderData>() }, { "clause", new List<WorkFolderData>() } };
        private readonly Dictionary<string, List<WorkFolderItemData>> items = new Dictionary<string, List<WorkFolderItemData>> { { "work", new List<WorkFolderItemData>() }, { "clause", new List<WorkFolderItemData>() } };
        private readonly Dictionary<string, string[]> files = new Dictionary<string, string[]>(); // id -> content, etag
        private string entitlementCodes;
        private Regex clientIdFormat;

        public string BaseUrl { get; }

        /// <summary>Every request received, as its path and body, in order.</summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public ZalsatiaServicesServer(string dataFolder = null, int port = 0)
        {
            this.dataFolder = dataFolder;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Entitles every signed-in user to the given comma list of feature codes.</summary>
        public void SetEntitlement(string codes) { entitlementCodes = codes; }

        /// <summary>The format a firm's client ids must match; without one any non-blank id passes.</summary>
        public void SetClientIdFormat(string pattern) { clientIdFormat = pattern == null ? null : new Regex(pattern); }

        /// <summary>Gives the service the full text of a cited document.</summary>
        public void AddDocument(string citation, string text) { documents[citation] = text; }

        public void Dispose() { listener.Close(); }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception ex) { Console.Error.WriteLine(ex); context.Response.StatusCode = 500; }
                context.Response.Close();
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) { body = reader.ReadToEnd(); }
            string path = context.Request.Url.AbsolutePath;
            Requests.Enqueue(path + " " + body);
            string session = context.Request.Headers["SessionToken"] ?? string.Empty;
            string user;
            sessions.TryGetValue(session, out user);
            if (path.StartsWith("/StandIn/SetEntitlement")) { SetEntitlement(body); Reply(context, string.Empty); return; }
            if (path != "/AuthenticationService/RetrieveSessionToken" && path != "/AuthenticationService/ValidateRequest" && user == null)
            {
                context.Response.StatusCode = 401;
                return;
            }
            string output = Answer(path, body, user, context.Request.QueryString);
            Reply(context, output);
        }

        private static void Reply(HttpListenerContext context, string output)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(Write(new ServiceResponse { Output = output, ResponseCode = 200 }));
            context.Response.ContentType = "application/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private string Answer(string path, string body, string user, System.Collections.Specialized.NameValueCollection query)
        {
            switch (path)
            {
                case "/AuthenticationService/RetrieveSessionToken":
                {
                    var request = Read<TokenRequest>(body);
                    string userId = string.IsNullOrEmpty(request.RMToken) ? "user" : request.RMToken;
                    string token = Guid.NewGuid().ToString("N");
                    sessions[token] = userId;
                    return Write(new TokenResponseData { SessionToken = token, AppToken = Guid.NewGuid().ToString("N"), UserId = userId });
                }
                case "/AuthenticationService/ValidateRequest":
                    return (user != null).ToString();
                case "/AuthenticationService/RetrieveEntitlement":
                {
                    var entitlement = string.IsNullOrEmpty(entitlementCodes) ? new UserEntitlement() : UserEntitlement.CreateInstance("Entitlement", entitlementCodes);
                    entitlement.CustomerId = user;
                    return Write(entitlement);
                }
                case "/AuthenticationService/RetrieveClientId":
                    return Write(new WamClientResponse { ClientFlag = clientIdFormat != null });
                case "/AuthenticationService/ValidateBillbackString":
                {
                    string id = Read<ClientIdRequest>(body).ClientId;
                    bool valid = !string.IsNullOrWhiteSpace(id) && (clientIdFormat == null || clientIdFormat.IsMatch(id));
                    if (valid) clientIds[user] = id;
                    return Write(new ClientIdResponse { ClientId = id, IsValid = valid, Message = valid ? null : "The Client you entered does not match the format set by your firm." });
                }
                case "/AuthenticationService/GetUserClientId":
                {
                    string id;
                    return Write(new ClientIdResponse { ClientId = clientIds.TryGetValue(user, out id) ? id : null, IsValid = id != null });
                }
                case "/AuthenticationService/GetUserPreference":
                {
                    UserPreferenceDataResponse stored;
                    return preferences.TryGetValue(user, out stored) ? Write(stored) : Write(new UserPreferenceDataResponse { ShowBanner = true });
                }
                case "/AuthenticationService/SaveUserPreference":
                    preferences.AddOrUpdate(user, u => new UserPreferenceDataResponse { UserPreferenceXml = Read<UserPreferenceData>(body).UserPreferenceXml, ShowBanner = true },
                        (u, old) => { old.UserPreferenceXml = Read<UserPreferenceData>(body).UserPreferenceXml; return old; });
                    return true.ToString();
                case "/AuthenticationService/SaveUserPreferenceVersion":
                    preferences.AddOrUpdate(user, u => new UserPreferenceDataResponse(), (u, old) => { old.ShowBanner = false; return old; });
                    return true.ToString();
                case "/VersionMgmtService/RetrieveConfig":
                {
                    // A version below the data folder's MinimumVersion.txt ("major.minor") is rejected, any other
                    // accepted; the kept configuration is the data folder's Config.xml.
                    var request = Read<VcmRequestData>(body);
                    string file = dataFolder == null ? null : Path.Combine(dataFolder, "Config.xml"), minimum = dataFolder == null ? null : Path.Combine(dataFolder, "MinimumVersion.txt");
                    bool rejected = minimum != null && File.Exists(minimum) && new Version(request.ApplicationMajorVersion + "." + request.ApplicationMinorVersion) < new Version(File.ReadAllText(minimum).Trim());
                    return Write(new VcmResponse { ApplicationMajorVersion = request.ApplicationMajorVersion, ApplicationMinorVersion = request.ApplicationMinorVersion, Status = rejected ? "Rejected" : "Accepted", MandatoryUpgrade = rejected, VcmConfig = file != null && File.Exists(file) ? File.ReadAllText(file) : null });
                }
                case "/VersionMgmtService/GetLsaFappDetails":
                {
                    string file = dataFolder == null ? null : Path.Combine(dataFolder, "VersionConfig.xml");
                    return file != null && File.Exists(file) ? File.ReadAllText(file) : null;
                }
                case "/DynamicUIService/GetDUIforPageId":
                {
                    string page = Path.GetFileName(Read<DUITemplateRequest>(body).PageId ?? string.Empty);
                    string file = dataFolder == null || page.Length == 0 ? null : Path.Combine(dataFolder, "Templates", page + ".xml");
                    return file != null && File.Exists(file) ? File.ReadAllText(file) : string.Empty;
                }
                case "/ERRDService/GetCitations":
                {
                    var request = Read<BackgroundRequest>(body);
                    return Write(Citations(request.HtmlText, false, EntityFinder.Find(null, request.HtmlText, request.EntitySourceNames)));
                }
                case "/ERRDService/GetCitationData":
                {
                    var request = Read<CitationRequest>(body);
                    return Write(Citations(request.HtmlText, false, EntityFinder.Find(null, request.HtmlText, request.EntitySourceNames)));
                }
                case "/ERRDService/GetCSRFullDocument":
                {
                    // By the document id the cite was given, else by a cite the citation holds.
                    var request = Read<DocumentRequest>(body);
                    string text, id = request.LniTerm ?? documents.Keys.FirstOrDefault(k => (request.Citation ?? string.Empty).Contains(k));
                    return id != null && documents.TryGetValue(id, out text) ? text : string.Empty;
                }
                case "/MinerexService/ProcessDoc":
                    return ProcessDoc(body);
                case "/CCFService/Process":
                {
                    AbstractDoc doc = Read<AbstractDoc>(body);
                    return Write(DocCites(doc, DocText(doc), doc.variables));
                }
                case "/CCFService/ParentTree":
                {
                    var request = Read<ParentTreeRequest>(body);
                    return Write((request.parentTree ?? new List<DocToolsCite>()).Select(c => Format(c, CiteFinder.Find(c.original_string).Select(f => f.Name).FirstOrDefault(), request.Variables)).ToList());
                }
                case "/CQService/Process":
                {
                    var quotes = Read<List<Quotation>>(body) ?? new List<Quotation>();
                    foreach (var quote in quotes)
                    {
                        // The cited document: registered under the citation, or under a cite the citation holds.
                        string source = documents.Where(d => d.Key == quote.citation || (quote.citation ?? string.Empty).Contains(d.Key)).Select(d => d.Value).FirstOrDefault();
                        if (source == null) { quote.fullCaseText = "Cited document not found"; quote.suggestedQuote = quote.fullCaseText; continue; }
                        quote.fullCaseText = "Success";
                        quote.suggestedQuote = quote.caseTextForQuote = ClosestStretch(quote.userQuote ?? string.Empty, source, out quote.levCost);
                    }
                    return Write(quotes);
                }
                case "/TOAService/Process":
                {
                    var request = Read<ErrdDtRequest>(body);
                    return Write(Citations(RequestText(request), true, EntityFinder.Find(string.IsNullOrEmpty(request.HtmlText) ? request.Document : null, RequestText(request), request.EntitySourceNames)));
                }
                case "/WorkFolderService/RetrieveFolderList":
                    lock (folderLock) return Write(new WorkFolderResponse { WorkFolderList = folders["work"].ToList() });
                case "/WorkFolderService/RetrieveFolderItemList":
                    lock (folderLock) return Write(new WorkFolderItemResponse { WorkFolderItemList = items["work"].ToList() });
                case "/WorkFolderService/RetrieveClauseBankFolderList":
                    lock (folderLock) return Write(new ClauseBankFolderResponse { ClauseBankFolderList = folders["clause"].Select(ToClauseFolder).ToList() });
                case "/WorkFolderService/RetrieveClauseBankFolderItemList":
                    lock (folderLock) return Write(new ClauseBankFolderItemResponse { ClauseBankFolderItemList = items["clause"].Select(ToClauseItem).ToList() });
                case "/WorkFolderService/CreateWorkFolderItem":
                    return Write(new WorkFolderResponse { WorkFolderList = new List<WorkFolderData> { CreateFolder("work", Read<WorkFolderRequest>(body).InputXml) } });
                case "/WorkFolderService/CreateClauseBankItem":
                    return Write(new ClauseBankFolderResponse { ClauseBankFolderList = new List<ClauseBankFolderData> { ToClauseFolder(CreateFolder("clause", Read<ClauseBankFolderRequest>(body).InputXml)) } });
                case "/WorkFolderService/UploadWorkFolderFile":
                {
                    var request = Read<WorkFolderItemUploadRequest>(body);
                    string[] made = AddFile("work", request.FileName, request.ParentFolderID, request.FileContent);
                    return Write(new WorkFolderMetaData { FolderId = made[0], ETAG = made[1] });
                }
                case "/WorkFolderService/UploadClauseBankFolderItem":
                {
                    var request = Read<ClauseBankFolderItemUploadRequest>(body);
                    string[] made = AddFile("clause", request.FileName, request.ParentFolderID, request.FileContent);
                    return Write(new ClauseBankMetaData { FolderId = made[0], ETAG = made[1] });
                }
                case "/WorkFolderService/UpdateWorkFolderFile":
                {
                    var request = Read<WorkFolderItemUpdateRequest>(body);
                    return UpdateFile(request.FileID, request.FileContent, query["etag"]);
                }
                case "/WorkFolderService/UpdateClauseBankFile":
                {
                    var request = Read<ClauseBankFolderItemUpdateRequest>(body);
                    return UpdateFile(request.FileID, request.FileContent, query["etag"]);
                }
                case "/WorkFolderService/GetCourierJobId":
                {
                    string id = Read<WorkFolderItemRequest>(body).FolderItemId;
                    lock (folderLock) { if (id == null || !files.ContainsKey(id)) return string.Empty; }
                    string job = Guid.NewGuid().ToString("N");
                    jobs[job] = id;
                    return job;
                }
                case "/WorkFolderService/Delivery":
                case "/DeliveryService/Delivery":
                {
                    string id;
                    if (!jobs.TryGetValue(query["jobid"] ?? string.Empty, out id)) return Write(new DeliveryResponse { ErrorMessage = "Unknown job." });
                    lock (folderLock)
                    {
                        var item = items.Values.SelectMany(l => l).First(i => i.FolderId == id);
                        return Write(new DeliveryResponse { DocumentName = item.FolderTitle, FileType = Path.GetExtension(item.FolderTitle), ResponseBytes = Encoding.UTF8.GetBytes(files[id][0] ?? string.Empty) });
                    }
                }
            }
            if (path.StartsWith("/ERRDService/Process/"))
            {
                var request = Read<ErrdDtRequest>(body);
                string text = RequestText(request);
                List<DocToolsCite> cites = DocCites(request.Document, text, null);
                if (string.Equals(request.Operation, "OneTouchTOA", StringComparison.OrdinalIgnoreCase))
                    cites.ForEach(c => c.parallel = TableOfAuthorities(cites, request.Document.variables));
                return Write(new ErrdDtResponse { DtCite = Write(cites), LsaData = Write(Citations(text, false, EntityFinder.Find(string.IsNullOrEmpty(request.HtmlText) ? request.Document : null, text, request.EntitySourceNames))) });
            }
            throw new InvalidOperationException("Unknown service path " + path);
        }

        /// <summary>The citations of the text, numbered in order, with the id of the document held for each (for the TOA its authorities grouped by kind, each its cite without the pinpoint at the place of its first cite), and the entities found.</summary>
        private ErrdResponse Citations(string text, bool groupByKind, List<EntityData> entities)
        {
            var found = CiteFinder.Find(text);
            IEnumerable<List<FoundCite>> ordered = groupByKind ? found.GroupBy(c => c.Authority).Select(g => g.ToList()).OrderBy(g => g[0].Kind == "case" ? 0 : g[0].Kind == "statute" ? 1 : 2).ThenBy(g => g[0].Authority, StringComparer.Ordinal) : found.Select(c => new List<FoundCite> { c });
            return new ErrdResponse
            {
                CitationList = ordered.Select((g, i) =>
                {
                    FoundCite c = g[0];
                    string cite = groupByKind ? g.Max(f => f.Unpinned) : c.Text;
                    return new CitationData { Id = i.ToString(), Display = cite, Name = c.Name == null ? cite : cite.Substring(c.Name.Length).TrimStart(',', ' '), CaseName = c.Name, CaseNameForDelivery = c.Name, Reporter = c.Reporter, EntityType = c.Kind, Offsets = c.Start + ":" + c.Text.Length, FullText = cite, DocumentId = documents.Keys.FirstOrDefault(k => cite.Contains(k)) };
                }).ToList(),
                EntityList = entities
            };
        }

        /// <summary>
        /// The cites of the document, each named after the client's mark over it (a fresh Psych_Cite
        /// name where it has none), placed in the document, its tab name its case name (else its text),
        /// in the format the variables ask for (when given) and with its kernel data: the cite node
        /// with its serialized strings.
        /// </summary>
        private static List<DocToolsCite> DocCites(AbstractDoc doc, string text, IDictionary<string, string> variables)
        {
            var cites = new List<DocToolsCite>();
            var segments = doc == null || doc.segments == null ? new List<TextSegment> { new TextSegment(0, text ?? string.Empty) } : doc.segments;
            foreach (TextSegment segment in segments.Where(s => s.Range != null))
            {
                foreach (FoundCite c in CiteFinder.Find(segment.Range.Text))
                {
                    NamedRange mark = (segment.namedRanges ?? new List<NamedRange>()).FirstOrDefault(n => n.Range != null && n.Range.Start < c.Start + c.Text.Length && n.Range.End > c.Start);
                    string name = mark != null ? mark.Name : "Psych_Cite_" + (9000 + cites.Count);
                    var cite = Format(new DocToolsCite { name = name, original_string = c.Text, shortText = c.Name ?? c.Text, start = segment.Offset + c.Start, end = segment.Offset + c.Start + c.Text.Length, story = segment.story }, c.Name, variables);
                    cite.kernel_data = new XElement("cite", new XElement("handle", name),
                        new XElement("serialized", new XElement("citation._original_string", c.Text), new XElement("citation._current_string", cite.current_string))).ToString(SaveOptions.DisableFormatting);
                    cites.Add(cite);
                }
            }
            return cites;
        }

        /// <summary>
        /// The kernel's table of authorities in the layout the client asks for (modification_TOA): a
        /// CASES_STATUTES_OTHER layout gives one heading per kind of authority in that order (federal
        /// and state apart in the FED_STATE_SPLIT layouts), any other layout the entries alone. A user
        /// layout (the user's headings in their order, each with the entries put under it, and the
        /// catch-all OTHER) gives its headings: each entry under the heading that holds it, else under
        /// its kind's heading where the user kept one, else under Other. Each entry is an authority's
        /// cite without the pinpoint, its case name in italics, with the handles of its cites.
        /// </summary>
        private static string TableOfAuthorities(List<DocToolsCite> cites, IDictionary<string, string> variables)
        {
            string layout;
            if (variables == null || !variables.TryGetValue("modification_TOA", out layout)) layout = string.Empty;
            bool grouped = layout.Contains("CASES_STATUTES_OTHER"), split = layout.Contains("FED_STATE_SPLIT");
            List<XElement> user = layout.Contains("<user_layout>") ? XElement.Parse("<TOA>" + layout + "</TOA>").Descendants("user_category").ToList() : null;
            var entries = cites.Select(c => new { Cite = c, Found = CiteFinder.Find(c.original_string).First() }).GroupBy(c => c.Found.Authority).Select(g =>
            {
                FoundCite f = g.Select(c => c.Found).OrderByDescending(c => c.Unpinned).First();
                string text = f.Unpinned;
                string kind = f.Kind == "case" ? "Cases" : f.Kind == "statute" ? "Statutes" : "Other Authorities";
                if (split && kind != "Other Authorities") kind = (Regex.IsMatch(f.Reporter, @"^(U\.S\.|S\. ?Ct\.|L\. ?Ed\.|F\.|C\.F\.R\.)") ? "Federal " : "State ") + kind;
                XElement mine = user == null ? null : user.FirstOrDefault(c => c.Descendants("master").Any(m => m.Value == text));
                if (user != null) kind = mine != null ? (string)mine.Element("heading") : user.Any(c => (string)c.Element("heading") == kind) ? kind : "Other";
                var entry = new XElement("entry", f.Name == null ? (object)text : new object[] { new XElement("i", f.Name), text.Substring(f.Name.Length) }, g.Select(c => new XElement("handle", c.Cite.name)));
                return new { Heading = kind, Entry = entry };
            }).ToList();
            if (!grouped && user == null) return new XElement("toa", entries.Select(e => e.Entry)).ToString(SaveOptions.DisableFormatting);
            string[] order = user != null ? user.Select(c => (string)c.Element("heading")).Concat(new[] { "Other" }).Distinct().ToArray()
                : new[] { "Cases", "Federal Cases", "State Cases", "Statutes", "Federal Statutes", "State Statutes", "Other Authorities" };
            return new XElement("toa", order.Where(h => entries.Any(e => e.Heading == h)).Select(h => new XElement("heading", h,
                new XElement("category", h.ToUpperInvariant().Replace(' ', '_')), entries.Where(e => e.Heading == h).Select(e => e.Entry)))).ToString(SaveOptions.DisableFormatting);
        }

        private static string RequestText(ErrdDtRequest request)
        {
            return !string.IsNullOrEmpty(request.HtmlText) ? request.HtmlText : DocText(request.Document);
        }

        private static string DocText(AbstractDoc doc)
        {
            return doc == null || doc.segments == null ? string.Empty : string.Join("\r", doc.segments.Select(s => s.Range == null ? string.Empty : s.Range.Text));
        }

        /// <summary>The cite with its case name in the format the variables ask for.</summary>
        private static DocToolsCite Format(DocToolsCite cite, string name, IDictionary<string, string> variables)
        {
            string text = cite.original_string ?? string.Empty;
            if (!string.IsNullOrEmpty(name) && variables != null)
            {
                string formatted = name;
                if (variables.ContainsKey("modification_use_bold")) formatted = "<b>" + formatted + "</b>";
                if (variables.ContainsKey("modification_use_underline")) formatted = "<u>" + formatted + "</u>";
                else if (variables.ContainsKey("modification_use_italics")) formatted = "<i>" + formatted + "</i>";
                int at = text.IndexOf(name, StringComparison.Ordinal);
                if (at >= 0) text = text.Substring(0, at) + formatted + text.Substring(at + name.Length);
            }
            cite.current_string = text;
            cite.fullText = text;
            cite.CaseName = name;
            return cite;
        }

        /// <summary>The stretch of the source the quote is closest to, and the fewest character edits between them (0: quoted exactly).</summary>
        private static string ClosestStretch(string quote, string source, out int cost)
        {
            var previous = new int[quote.Length + 1];
            var current = new int[quote.Length + 1];
            var previousStart = new int[quote.Length + 1];
            var currentStart = new int[quote.Length + 1];
            for (int i = 0; i <= quote.Length; i++) previous[i] = i;
            int best = quote.Length, bestStart = 0, bestEnd = 0;
            for (int j = 1; j <= source.Length; j++)
            {
                current[0] = 0;
                currentStart[0] = j;
                for (int i = 1; i <= quote.Length; i++)
                {
                    int substitute = previous[i - 1] + (quote[i - 1] == source[j - 1] ? 0 : 1), delete = previous[i] + 1, insert = current[i - 1] + 1;
                    current[i] = Math.Min(substitute, Math.Min(delete, insert));
                    currentStart[i] = current[i] == substitute ? previousStart[i - 1] : current[i] == delete ? previousStart[i] : currentStart[i - 1];
                }
                if (current[quote.Length] < best) { best = current[quote.Length]; bestStart = currentStart[quote.Length]; bestEnd = j; }
                var swap = previous; previous = current; current = swap;
                swap = previousStart; previousStart = currentStart; currentStart = swap;
            }
            cost = best;
            return source.Substring(bestStart, bestEnd - bestStart);
        }

        /// <summary>
        /// The cite kernel: each cite of the posted document as a cite node with its serialized strings,
        /// under the handle (the client's mark) it was posted with.
        /// </summary>
        private static string ProcessDoc(string body)
        {
            var posted = XDocument.Parse(body).Root;
            var doc = new XElement("doc", posted.Elements("cite").Select(c => new { Handle = (string)c.Element("handle"), Text = string.Concat(c.Nodes().OfType<XText>().Select(t => t.Value)) })
                .Select(c => new XElement("cite", new XElement("handle", c.Handle),
                    new XElement("serialized", new XElement("citation._original_string", c.Text), new XElement("citation._current_string", c.Text)))));
            return doc.ToString(SaveOptions.DisableFormatting);
        }

        private WorkFolderData CreateFolder(string kind, string inputXml)
        {
            XElement root = XElement.Parse(inputXml);
            string title = root.Descendants().First(e => e.Name.LocalName == "title").Value;
            XElement parent = root.Descendants().FirstOrDefault(e => e.Name.LocalName == "parenturi");
            string id = Guid.NewGuid().ToString("N");
            var folder = new WorkFolderData { FolderId = id, FolderTitle = title, FolderPath = "/shared/folder/" + id, ParentFolderPath = parent == null ? null : (string)parent.Attribute("href"), IsOwner = true, PermissionList = new List<string> { "read", "write" } };
            lock (folderLock) folders[kind].Add(folder);
            return folder;
        }

        private string[] AddFile(string kind, string name, string parent, string content)
        {
            string id = Guid.NewGuid().ToString("N");
            string etag = Guid.NewGuid().ToString("N");
            lock (folderLock)
            {
                items[kind].Add(new WorkFolderItemData { FolderId = id, FolderTitle = name, ItemType = "document", ParentFolderPath = parent, CoreDataItem = id, IsOwner = true, ModifiedDate = DateTime.UtcNow.ToString("s"), PermissionList = new List<string> { "read", "write" } });
                files[id] = new[] { content, etag };
            }
            return new[] { id, etag };
        }

        private string UpdateFile(string id, string content, string etag)
        {
            lock (folderLock)
            {
                string[] file;
                if (id == null || !files.TryGetValue(id, out file)) return string.Empty;
                if (!string.IsNullOrEmpty(etag) && etag != file[1]) return "Older Version";
                files[id] = new[] { content, Guid.NewGuid().ToString("N") };
                return files[id][1];
            }
        }

        private static ClauseBankFolderData ToClauseFolder(WorkFolderData f)
        {
            return new ClauseBankFolderData { FolderId = f.FolderId, FolderTitle = f.FolderTitle, FolderPath = f.FolderPath, ParentFolderPath = f.ParentFolderPath, IsOwner = f.IsOwner, PermissionList = f.PermissionList };
        }

        private static ClauseBankFolderItemData ToClauseItem(WorkFolderItemData i)
        {
            return new ClauseBankFolderItemData { FolderId = i.FolderId, FolderTitle = i.FolderTitle, ItemType = i.ItemType, Matter = i.Matter, ModifiedDate = i.ModifiedDate, ParentFolderPath = i.ParentFolderPath, CoreDataItem = i.CoreDataItem, IsShared = i.IsShared, IsOwner = i.IsOwner, PermissionList = i.PermissionList };
        }

        private static T Read<T>(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml)) return default(T);
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        }

        private static string Write<T>(T value)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(typeof(T)).WriteObject(stream, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
