// Stand-in for the Argus secure-messaging server: hosts the project's own ArgusWebServiceAPI contract (SOAP 1.1, BasicHttpBinding).
// State lives in memory: users and sessions, an address book (<service> entries with identifiers, interactions and service
// categories), the messages queued by queueHL7Document/queueCDAPackage and their statuses. A send/receive (invokeSendReceive,
// or every --interval seconds) delivers queued messages (UNDELIVERED -> DELIVERED, or ERROR when the recipient does not accept
// the service category) and turns delivered ones into ACKNOWLEDGED on the next exchange, or ACKNOWLEDGED_ERROR when the
// recipient's entry is marked nack="true" (it answers with a negative acknowledgement).
// Usage: ArgusStub.exe [url] [--data file.xml] [--user name:password[:addressBookId]] [--interval seconds]
// Data file: <argus><user name="" password="" addressbookid=""/><services><service [nack="true"]>..as listAddresses returns..</service></services></argus>
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using RenleRio.ArgusWebService;

namespace ArgusStub
{
    static class Program
    {
        static Timer _timer; // a field, so the collector keeps the send/receive timer alive
        static void Main(string[] args)
        {
            string url = "http://localhost:60000/ArgusWebServiceAPI/ArgusWebServiceAPI";
            int interval = 0;
            var server = new ArgusServer();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data") server.Load(XDocument.Load(args[++i]).Root);
                else if (args[i] == "--user") { var p = args[++i].Split(':'); server.AddUser(p[0], p.Length > 1 ? p[1] : "", p.Length > 2 ? p[2] : null); }
                else if (args[i] == "--interval") interval = int.Parse(args[++i]);
                else url = args[i];
            }
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = 64 << 20, MaxBufferSize = 64 << 20 };
            binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            var host = new ServiceHost(server, new Uri(url));
            host.AddServiceEndpoint(typeof(ArgusWebServiceAPI), binding, "");
            host.Open();
            _timer = interval > 0 ? new Timer(_ => server.SendReceive(), null, interval * 1000, interval * 1000) : null;
            Console.WriteLine("Argus stand-in listening on " + url);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    class Message
    {
        public string Id, TrackingId, User, RecipientId, SenderId, Category, Status = "UNDELIVERED", Description;
        public byte[] Payload;
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    class ArgusServer : ArgusWebServiceAPI
    {
        const int ErrLogin = 1, ErrSession = 2, ErrAddress = 3, ErrAttachment = 4, ErrDelivery = 5;
        static readonly string[] Fields = { "service_pk_argus_service_address_book", "service_servicename", "service_sitename",
            "site_facsimiletelephonenumber", "site_telephonenumber", "service_facsimiletelephonenumber", "service_telephonenumber",
            "service_website", "service_foreign_key", "site_foreign_key", "service_postcode", "service_street", "service_suburb",
            "service_state", "svc_identifier_type", "svc_identifier_value", "interaction_service_category", "interaction_service_interface",
            "interaction_service_provider", "interaction_service_endpoint", "interaction_els_url", "interaction_els_type" };
        readonly object _lock = new object();
        readonly Dictionary<string, string[]> _users = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase); // name -> password, address book id
        readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        readonly Dictionary<string, HashSet<string>> _categories = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<int, string> _errors = new Dictionary<int, string>();
        readonly List<XElement> _book = new List<XElement>();
        readonly List<Message> _messages = new List<Message>();
        readonly string _run = DateTime.UtcNow.Ticks.ToString("x"); // message ids stay unique across runs, as databases keep them
        int _nextId = 1;

        public void AddUser(string name, string password, string addressBookId)
        {
            _users[name] = new[] { password, addressBookId };
            _categories[name] = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }

        public void Load(XElement root)
        {
            foreach (var u in root.Elements("user")) AddUser((string)u.Attribute("name"), (string)u.Attribute("password") ?? "", (string)u.Attribute("addressbookid"));
            _book.AddRange(root.Descendants("service"));
            foreach (var u in _users) // categories the user's own entry already offers count as registered
                _categories[u.Key].UnionWith(Interactions(Find(u.Value[1])).Select(i => (string)i.Element("interaction_service_category")).Where(c => c != null));
        }

        static string V(XElement e, string name) => (string)e?.Element(name);
        XElement Find(string id) => id == null ? null : _book.FirstOrDefault(s => string.Equals(V(s, "service_foreign_key"), id, StringComparison.OrdinalIgnoreCase));
        static IEnumerable<XElement> Interactions(XElement svc) => svc == null ? Enumerable.Empty<XElement>() : svc.Descendants("interaction");
        static bool Accepts(XElement svc, string category) => string.IsNullOrEmpty(category) || // "%" stands for any text, e.g. "GP %"
            Interactions(svc).Any(i => Regex.IsMatch(V(i, "interaction_service_category") ?? "", "^" + Regex.Escape(category).Replace("%", ".*") + "$", RegexOptions.IgnoreCase));

        string Error(int code, string description)
        {
            _errors[code] = description;
            return new XElement("error", new XElement("errorcode", code), new XElement("description", description)).ToString(SaveOptions.DisableFormatting);
        }

        // Runs one operation under the lock; a missing or unknown session gives the error reply.
        string Call(string op, string sessionId, Func<string, string> body)
        {
            lock (_lock)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + op);
                string user = null;
                if (sessionId != null && !_sessions.TryGetValue(sessionId.Trim().ToLowerInvariant(), out user))
                    return Error(ErrSession, "Invalid or expired session");
                return body(user);
            }
        }

        public initialiseResponse initialise(initialiseRequest r) => new initialiseResponse(new initialiseResponseBody(Call("initialise", null, _ =>
        {
            string[] u;
            if (r.Body?.user == null || !_users.TryGetValue(r.Body.user, out u) || u[0] != (r.Body.password ?? ""))
                return Error(ErrLogin, "Invalid user name or password");
            var id = Guid.NewGuid().ToString("N");
            _sessions[id] = r.Body.user;
            return "<sessionid>" + id + "</sessionid>";
        })));

        public disconnectFromAPIResponse disconnectFromAPI(disconnectFromAPIRequest r)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " disconnectFromAPI");
            lock (_lock) return new disconnectFromAPIResponse(new disconnectFromAPIResponseBody(r.Body?.sessionID != null && _sessions.Remove(r.Body.sessionID.Trim().ToLowerInvariant())));
        }

        public getAddressFieldListResponse getAddressFieldList(getAddressFieldListRequest r) =>
            new getAddressFieldListResponse(new getAddressFieldListResponseBody(Call("getAddressFieldList", r.Body?.sessionID ?? "", _ =>
                new XElement("fields", Fields.Select(f => new XElement("field", f))).ToString(SaveOptions.DisableFormatting))));

        public listAddressesResponse listAddresses(listAddressesRequest r) => new listAddressesResponse(new listAddressesResponseBody(Call("listAddresses", r.Body?.sessionID ?? "", _ =>
        {
            var b = r.Body;
            var found = _book.Where(s =>
                (string.IsNullOrEmpty(b.searchEIDValue) || s.Descendants("serviceidentifier").Any(i => V(i, "svc_identifier_value") == b.searchEIDValue
                    && (string.IsNullOrEmpty(b.searchEIDType) || string.Equals(V(i, "svc_identifier_type"), b.searchEIDType, StringComparison.OrdinalIgnoreCase))))
                && (string.IsNullOrEmpty(b.searchOrgName) || (V(s, "service_servicename") + "|" + V(s, "service_sitename")).IndexOf(b.searchOrgName, StringComparison.OrdinalIgnoreCase) >= 0)
                && (string.IsNullOrEmpty(b.searchServiceCategoryName) || Interactions(s).Any(i => (V(i, "interaction_service_category") ?? "").IndexOf(b.searchServiceCategoryName, StringComparison.OrdinalIgnoreCase) >= 0)))
                .Skip(Math.Max(b.startPosition, 1) - 1).Take(b.returnMaxResults > 0 ? b.returnMaxResults : int.MaxValue).ToList();
            return found.Count == 0 ? Error(ErrAddress, "No addresses match the search")
                : new XElement("services", found).ToString(SaveOptions.DisableFormatting);
        })));

        public getAddressResponse getAddress(getAddressRequest r) => new getAddressResponse(new getAddressResponseBody(Call("getAddress", r.Body?.sessionID ?? "", _ =>
        {
            var svc = Find(r.Body.addressID);
            if (svc == null) return Error(ErrAddress, "Address " + r.Body.addressID + " not found");
            svc = new XElement(svc);
            var fields = new HashSet<string>((r.Body.fields ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries), StringComparer.OrdinalIgnoreCase);
            if (fields.Count > 0) // keep only the requested fields and the elements that hold them
                foreach (var e in svc.Descendants().Reverse().ToList())
                    if (!e.HasElements && !fields.Contains(e.Name.LocalName)) e.Remove(); // children come first, so emptied holders go too
            return new XElement("services", svc).ToString(SaveOptions.DisableFormatting);
        })));

        string Queue(string user, string recipientId, string senderId, string category, byte[] payload)
        {
            var m = new Message { Id = _run + "-" + _nextId++, TrackingId = Guid.NewGuid().ToString(), User = user, RecipientId = recipientId, SenderId = senderId, Category = category, Payload = payload };
            _messages.Add(m);
            return new XElement("message", new XElement("messageid", m.Id), new XElement("trackingid", m.TrackingId)).ToString(SaveOptions.DisableFormatting);
        }

        string CheckAddresses(string recipientId, string senderId) =>
            Find(recipientId) == null ? Error(ErrAddress, "Recipient address " + recipientId + " not found")
            : !string.IsNullOrEmpty(senderId) && Find(senderId) == null ? Error(ErrAddress, "Sender address " + senderId + " not found") : null;

        public queueHL7DocumentResponse queueHL7Document(queueHL7DocumentRequest r) => new queueHL7DocumentResponse(new queueHL7DocumentResponseBody(Call("queueHL7Document", r.Body?.sessionID ?? "", user =>
        {
            var b = r.Body;
            if (b.attachment == null || !Encoding.UTF8.GetString(b.attachment).TrimStart('\uFEFF').StartsWith("MSH|"))
                return Error(ErrAttachment, "The attachment is not an HL7 v2 message");
            return CheckAddresses(b.recipientAddressBookID, b.senderAddressBookID) ?? Queue(user, b.recipientAddressBookID, b.senderAddressBookID, b.recipientServiceCategory, b.attachment);
        })));

        public queueCDAPackageResponse queueCDAPackage(queueCDAPackageRequest r) => new queueCDAPackageResponse(new queueCDAPackageResponseBody(Call("queueCDAPackage", r.Body?.sessionID ?? "", user =>
        {
            var b = r.Body;
            if (b.documentCDAPackage == null || b.documentCDAPackage.Length < 4 || b.documentCDAPackage[0] != 'P' || b.documentCDAPackage[1] != 'K')
                return Error(ErrAttachment, "The CDA package is not a zip file");
            return CheckAddresses(b.recipientAddressBookID, b.senderAddressBookID) ?? Queue(user, b.recipientAddressBookID, b.senderAddressBookID, b.recipientServiceCategory, b.documentCDAPackage);
        })));

        public getMessageStatusResponse getMessageStatus(getMessageStatusRequest r) => new getMessageStatusResponse(new getMessageStatusResponseBody(Call("getMessageStatus", r.Body?.sessionID ?? "", user =>
            new XElement("messages", (r.Body.messageID ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(id =>
            {
                var m = _messages.FirstOrDefault(x => x.Id == id.Trim() && string.Equals(x.User, user, StringComparison.OrdinalIgnoreCase));
                return new XElement("message", new XElement("message_messageid", id.Trim()), m == null ? null : new XElement("message_trackingid", m.TrackingId),
                    new XElement("message_messagestatus", m == null ? "ERROR" : m.Status),
                    m == null ? new XElement("description", "Message not found") : m.Description == null ? null : new XElement("description", m.Description));
            })).ToString(SaveOptions.DisableFormatting))));

        public updateArgusServiceCategoriesResponse updateArgusServiceCategories(updateArgusServiceCategoriesRequest r) =>
            new updateArgusServiceCategoriesResponse(new updateArgusServiceCategoriesResponseBody(Call("updateArgusServiceCategories", r.Body?.sessionID ?? "", user =>
        {
            var own = Find(_users[user][1]);
            var results = new XElement("results");
            foreach (var c in (r.Body.serviceCategories ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()))
            {
                string result;
                if (r.Body.addServiceCategory)
                {
                    result = _categories[user].Add(c) ? "Success: Service category registered OK." : "Success: Service category is already registered.";
                    if (own != null && !Accepts(own, c)) // publish it on the user's own address book entry
                    {
                        var id = own.Element("serviceidentifiers")?.Element("serviceidentifier") ?? own;
                        if (id.Element("interactions") == null) id.Add(new XElement("interactions"));
                        id.Element("interactions").Add(new XElement("interaction", new XElement("interaction_service_category", c)));
                    }
                }
                else
                {
                    result = _categories[user].Remove(c) ? "Success: Service category removed OK." : "Error: Service category is not registered.";
                    Interactions(own).Where(i => string.Equals(V(i, "interaction_service_category"), c, StringComparison.OrdinalIgnoreCase)).ToList().ForEach(i => i.Remove());
                }
                results.Add(new XElement("result", result));
            }
            return results.ToString(SaveOptions.DisableFormatting);
        })));

        // One send/receive exchange; returns the number of messages that failed.
        public int SendReceive()
        {
            lock (_lock)
            {
                int failed = 0;
                foreach (var m in _messages)
                {
                    if (m.Status == "DELIVERED") m.Status = (string)Find(m.RecipientId)?.Attribute("nack") == "true" ? "ACKNOWLEDGED_ERROR" : "ACKNOWLEDGED";
                    else if (m.Status == "UNDELIVERED")
                    {
                        var to = Find(m.RecipientId);
                        if (to != null && Accepts(to, m.Category)) m.Status = "DELIVERED";
                        else
                        {
                            m.Status = "ERROR";
                            m.Description = to == null ? "Recipient address " + m.RecipientId + " no longer exists" : "Recipient does not accept service category " + m.Category;
                            failed++;
                        }
                    }
                }
                if (failed > 0) Error(ErrDelivery, failed + " message(s) could not be delivered");
                return failed;
            }
        }

        // Arrives with no body (and so no session), as ArgusWrapper sends it.
        public invokeSendReceiveResponse invokeSendReceive(invokeSendReceiveRequest r)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " invokeSendReceive");
            return new invokeSendReceiveResponse(new invokeSendReceiveResponseBody(SendReceive() == 0 ? 0 : ErrDelivery));
        }

        public getErrorDetailResponse getErrorDetail(getErrorDetailRequest r)
        {
            lock (_lock)
            {
                int code = r.Body?.errorCode ?? 0;
                string d;
                return new getErrorDetailResponse(new getErrorDetailResponseBody(
                    new XElement("error", new XElement("errorcode", code), new XElement("description", _errors.TryGetValue(code, out d) ? d : "Unknown error code")).ToString(SaveOptions.DisableFormatting)));
            }
        }

        /// <summary>
        /// In this stub, every operation declared below only throws this fault, whereas the real
        /// server answers each of them; a client that calls any of them here gets a SOAP fault
        /// instead of a reply.
        /// </summary>
        static Exception NotSupported() => new FaultException("Not supported by the Argus stand-in");
        public getVersionResponse getVersion(getVersionRequest r) => throw NotSupported();
        public getExternalAddressLookupListResponse getExternalAddressLookupList(getExternalAddressLookupListRequest r) => throw NotSupported();
        public getExternalLookupTypesListResponse getExternalLookupTypesList(getExternalLookupTypesListRequest r) => throw NotSupported();
        public getExtractDataTypeLookupListResponse getExtractDataTypeLookupList(getExtractDataTypeLookupListRequest r) => throw NotSupported();
        public getMessageFieldListResponse getMessageFieldList(getMessageFieldListRequest r) => throw NotSupported();
        public getMessagePayloadResponse getMessagePayload(getMessagePayloadRequest r) => throw NotSupported();
        public getStatusListResponse getStatusList(getStatusListRequest r) => throw NotSupported();
        public getSearchTypesListResponse getSearchTypesList(getSearchTypesListRequest r) => throw NotSupported();
        public listCategoriesResponse listCategories(listCategoriesRequest r) => throw NotSupported();
        public listFoldersResponse listFolders(listFoldersRequest r) => throw NotSupported();
        public listMessagesResponse listMessages(listMessagesRequest r) => throw NotSupported();
        public removeAddressResponse removeAddress(removeAddressRequest r) => throw NotSupported();
        public retrieveMessageResponse retrieveMessage(retrieveMessageRequest r) => throw NotSupported();
        public retrieveNewMessagesResponse retrieveNewMessages(retrieveNewMessagesRequest r) => throw NotSupported();
        public setMessageStatusResponse setMessageStatus(setMessageStatusRequest r) => throw NotSupported();
        public switchUserResponse switchUser(switchUserRequest r) => throw NotSupported();
        public updateAddressBookResponse updateAddressBook(updateAddressBookRequest r) => throw NotSupported();
    }
}
