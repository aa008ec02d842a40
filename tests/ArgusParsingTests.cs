/*
 * Checks how ArgusWrapper turns XML replies into message ids, errors, address records, message
 * statuses and a registration result, and what it puts in each request. Each test fills a
 * FakeArgus with one reply string per operation name. Wrapper() then returns an ArgusWrapper built
 * without its constructor, whose client field is the fake's transparent proxy. Every call the
 * wrapper makes lands in Invoke, which records the request object and returns the preset string as
 * the operation's return value. Tests read the sent requests back through Request<T>() or
 * Requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Text;
using RenleRio.ArgusWebService;
using RenleRio.Messaging.Argus;
using Xunit;

namespace RenleRio.Tests
{
    /// <summary>
    /// How ArgusWrapper reads the Argus replies the secure-messaging, address lookup, status tracking and capability jobs
    /// rest on. The replies come from a fake ArgusWebServiceAPI put in place of the WCF client.
    /// </summary>
    public class ArgusParsingTests
    {
        private const string Hpio = "8003621566684455";
        private const string Referral = "http://ns.electronichealth.net.au/er/sc/deliver/hl7Mdm/2012";
        /// <summary>
        /// A queued-message reply and an error reply; each parser is also fed the other one to show
        /// it yields null for a reply of the wrong shape.
        /// </summary>
        private const string Ids = "<message><messageid>M1</messageid><trackingid>T1</trackingid></message>";
        private const string Error = "<error><errorcode>101</errorcode><description>Bad session</description></error>";

        /// <summary>
        /// Builds one service element whose name is "Clinic " plus the key. The ids text, when
        /// given, is appended inside it, so Service("AB1") is a service with no identifier block at
        /// all.
        /// </summary>
        private static string Service(string key, string ids = "")
        {
            return "<service><service_foreign_key>" + key + "</service_foreign_key><service_servicename>Clinic " + key +
                   "</service_servicename><address><service_suburb>Carlton</service_suburb></address>" + ids + "</service>";
        }

        /// <summary>
        /// One HPI-O identifier for Hpio offering a single interaction in the given service
        /// category; the tests vary the category to hit a match, a case-only difference or a
        /// mismatch.
        /// </summary>
        private static string IdWith(string category)
        {
            return "<serviceidentifiers><serviceidentifier><svc_identifier_type>HPI-O</svc_identifier_type><svc_identifier_value>" + Hpio +
                   "</svc_identifier_value><interactions><interaction><interaction_service_category>" + category +
                   "</interaction_service_category></interaction></interactions></serviceidentifier></serviceidentifiers>";
        }

        [Fact]
        public void Message_reply_gives_ids_and_other_replies_none()
        {
            ArgusMessageIdentifier ids = ArgusMessageIdentifier.TryParseArgusMessageIdentifier(Ids);
            Assert.Equal("M1", ids.MessageId);
            Assert.Equal("T1", ids.TrackingId);
            Assert.Null(ArgusMessageIdentifier.TryParseArgusMessageIdentifier(Error));
        }

        /// <summary>
        /// The description is rebuilt as "Argus Error " + code + " - " + reply description, the
        /// same text later seen at the end of send errors.
        /// </summary>
        [Fact]
        public void Error_reply_gives_code_and_formatted_description_and_other_replies_none()
        {
            ArgusError error = ArgusError.TryParseArgusError(Error);
            Assert.Equal("101", error.Code);
            Assert.Equal("Argus Error 101 - Bad session", error.Description);
            Assert.Null(ArgusError.TryParseArgusError(Ids));
        }

        [Fact]
        public void GetAddress_returns_the_first_service_of_the_reply_with_its_identifiers()
        {
            // Two services in one reply: the wrapper is expected to take the first, so nothing
            // from AB2 may show up in the result.
            var fake = new FakeArgus { ["getAddress"] = "<services>" + Service("AB1", IdWith(Referral)) + Service("AB2") + "</services>" };
            var service = fake.Wrapper().GetAddress("AB1");

            Assert.Equal("AB1", service.ServiceForeignKey);
            Assert.Equal("Carlton", service.Address.Suburb);
            Assert.Equal(Hpio, service.Ids[0].IdentifierValue);
            Assert.Equal(Referral, service.Ids[0].Interactions[0].ServiceCategory);
            // The getAddress request names the wanted fields as one pipe-joined string; this pins
            // the exact list and its order.
            Assert.Equal("service_foreign_key|interaction_els_url|interaction_els_type|interaction_service_category",
                fake.Request<getAddressRequest>().Body.fields);
            // A reply with no service element yields null rather than an exception.
            Assert.Null(new FakeArgus { ["getAddress"] = "<services></services>" }.Wrapper().GetAddress("AB1"));
        }

        [Fact]
        public void GetAddress_error_reply_is_address_not_found_with_the_reply_inside()
        {
            // An error reply is not parsed as an address: the ArgumentException names the key
            // asked for and keeps the raw reply text as its inner exception's message.
            var e = Assert.Throws<ArgumentException>(() => new FakeArgus { ["getAddress"] = Error }.Wrapper().GetAddress("AB9"));
            Assert.Equal("Address AB9 not found.", e.Message);
            Assert.Equal(Error, e.InnerException.Message);
        }

        [Fact]
        public void Address_book_id_by_hpio_and_category_matches_the_category_without_case()
        {
            // The lookup takes two calls: listAddresses finds the address book id for the HPI-O,
            // then getAddress on that id is checked for the category. The category in the reply is
            // upper-cased here, so a match shows the comparison ignores case.
            var fake = new FakeArgus
            {
                ["listAddresses"] = "<services>" + Service("AB1") + "</services>",
                ["getAddress"] = "<services>" + Service("AB1", IdWith(Referral.ToUpperInvariant())) + "</services>",
            };
            Assert.Equal("AB1", fake.Wrapper().GetArgusAddressBookIdByHpiOAndServiceCategory(Hpio, Referral));

            listAddressesRequestBody search = fake.Request<listAddressesRequest>().Body;
            Assert.Equal("HPI-O", search.searchEIDType);
            Assert.Equal(Hpio, search.searchEIDValue);
            // The search asks for one result from position 1, so it expects at most one service
            // back.
            Assert.Equal(1, search.returnMaxResults);
            Assert.Equal(1, search.startPosition);
            // GetArgusAddressBookIdByHpiO, the first step on its own, returns null when nothing is
            // listed.
            Assert.Null(new FakeArgus { ["listAddresses"] = "<services></services>" }.Wrapper().GetArgusAddressBookIdByHpiO(Hpio));
        }

        /// <summary>
        /// Each case fails a different stage: an error reply from listAddresses, a service with no
        /// identifiers, and an identifier whose only category differs from the one asked for. The
        /// message says which stage failed.
        /// </summary>
        [Theory]
        [InlineData(Error, "", "HpiO Address '" + Hpio + "' not found")]
        [InlineData("<services><service><service_foreign_key>AB1</service_foreign_key></service></services>", "",
            "HPI-O " + Hpio + " does not have ELS interactions")]
        [InlineData("<services><service><service_foreign_key>AB1</service_foreign_key></service></services>", "other",
            "HPI-O " + Hpio + " does not support ServiceCategory '" + Referral + "'")]
        public void Address_book_id_by_hpio_and_category_reports_what_is_missing(string listReply, string category, string expected)
        {
            // An empty category gives Service no identifier block at all, while listReply decides
            // whether the first stage finds AB1.
            var fake = new FakeArgus { ["listAddresses"] = listReply, ["getAddress"] = "<services>" + Service("AB1", category.Length > 0 ? IdWith(category) : "") + "</services>" };
            var e = Assert.Throws<ArgusAddressNotFoundException>(() => fake.Wrapper().GetArgusAddressBookIdByHpiOAndServiceCategory(Hpio, Referral));
            Assert.Equal(expected, e.Message);
        }

        /// <summary>
        /// The recipient may come as an OID-style id, with Hpio after "1.2.36.1." and an ^^^^^ISO
        /// suffix, or as the bare number; both forms must search on the bare Hpio.
        /// </summary>
        [Theory]
        [InlineData("1.2.36.1." + Hpio + "^^^^^ISO")]
        [InlineData(Hpio)]
        public void QueueHL7DocumentByHpiO_looks_up_the_bare_hpio_and_sends_crlf_lines(string recipientHpiO)
        {
            var fake = new FakeArgus
            {
                ["listAddresses"] = "<services>" + Service("AB1") + "</services>",
                ["getAddress"] = "<services>" + Service("AB1", IdWith(Referral)) + "</services>",
                ["queueHL7Document"] = Ids,
            };
            // The document mixes bare LF and CRLF line ends; the sent attachment must end every
            // line with CRLF without doubling a CR already present.
            ArgusMessageIdentifier ids = fake.Wrapper().QueueHL7DocumentByHpiO(recipientHpiO, "", Referral, "MSH|a\nEVN|b\r\nOBX|c\n");

            Assert.Equal("M1", ids.MessageId);
            Assert.Equal(Hpio, fake.Request<listAddressesRequest>().Body.searchEIDValue);
            queueHL7DocumentRequestBody sent = fake.Request<queueHL7DocumentRequest>().Body;
            Assert.Equal("AB1", sent.recipientAddressBookID);
            Assert.Equal("MSH|a\r\nEVN|b\r\nOBX|c\r\n", Encoding.UTF8.GetString(sent.attachment));
        }

        [Fact]
        public void QueueHL7DocumentByAddressBookId_refuses_unknown_addresses_and_error_replies()
        {
            var unknown = new FakeArgus { ["getAddress"] = Error };
            Assert.Throws<ArgumentException>(() => unknown.Wrapper().QueueHL7DocumentByAddressBookId("AB9", null, Referral, "MSH|"));
            // The address check comes first: an unknown id throws before any queueHL7Document
            // request is made, so the fake records none.
            Assert.Empty(unknown.Requests.OfType<queueHL7DocumentRequest>());

            var refused = new FakeArgus { ["getAddress"] = "<services>" + Service("AB1") + "</services>", ["queueHL7Document"] = Error };
            // A known address whose queue reply is an error becomes an ArgusSendException: a fixed
            // prefix followed by the formatted error description.
            var e = Assert.Throws<ArgusSendException>(() => refused.Wrapper().QueueHL7DocumentByAddressBookId("AB1", "AB1", Referral, "MSH|"));
            Assert.Equal("Error sending HL7 via ArgusSMD - Argus Error 101 - Bad session", e.Message);
        }

        [Fact]
        public void Message_statuses_are_read_per_message_with_the_reason_of_errors()
        {
            var fake = new FakeArgus
            {
                ["getMessageStatus"] = "<messages><message><message_messageid>M1</message_messageid><message_messagestatus>delivered</message_messagestatus></message>" +
                                       "<message><message_messageid>M2</message_messageid><message_messagestatus>ERROR</message_messagestatus><description>Message not found</description></message></messages>"
            };
            // Only MessageId is set on the stored entries; the wrapper asks about all of them in
            // one request and fills status and reason from the reply.
            var stored = new List<ArgusSMDMessageStatus> { new ArgusSMDMessageStatus { MessageId = "M1" }, new ArgusSMDMessageStatus { MessageId = "M2" } };
            List<ArgusSMDMessageStatus> statuses = fake.Wrapper().GetMessageStatusList(stored);

            Assert.Equal("M1|M2", fake.Request<getMessageStatusRequest>().Body.messageID);
            Assert.Equal(2, statuses.Count);
            // The reply's lowercase "delivered" maps to ArgusStatus.DELIVERED. Only the ERROR
            // message carries a description, and that becomes its reason.
            Assert.Equal(ArgusStatus.DELIVERED, statuses[0].MessageStatus);
            Assert.Null(statuses[0].MessageStatusReason);
            Assert.Equal(ArgusStatus.ERROR, statuses[1].MessageStatus);
            Assert.Equal("Message not found", statuses[1].MessageStatusReason);
            // The tracking job matches the statuses to its stored messages by id.
            Assert.Equal(new[] { "M1", "M2" }, statuses.Select(s => s.MessageId));

            // This fake has no getMessageStatus reply and would throw if asked. Together with the
            // empty Requests, this shows an empty list returns at once without calling the
            // service.
            var none = new FakeArgus();
            Assert.Empty(none.Wrapper().GetMessageStatusList(new List<ArgusSMDMessageStatus>()));
            Assert.Empty(none.Requests);
        }

        /// <summary>
        /// Registration counts as done only when four results each say registered OK or already
        /// registered, in any letter case. Three results, one failure, or an error reply all give
        /// false.
        /// </summary>
        [Theory]
        [InlineData("Success: Service category registered OK.|SUCCESS: SERVICE CATEGORY IS ALREADY REGISTERED.|Success: Service category registered OK.|Success: Service category is already registered.", true)]
        [InlineData("Success: Service category registered OK.|Success: Service category registered OK.|Success: Service category registered OK.", false)]
        [InlineData("Success: Service category registered OK.|Failure: unknown category|Success: Service category registered OK.|Success: Service category registered OK.", false)]
        [InlineData(null, false)]
        public void UpdateArgusServiceCategories_succeeds_only_when_all_four_categories_are_registered(string results, bool expected)
        {
            // Each pipe-separated result becomes one result element. A null results string instead
            // sends an error reply behind an XML declaration, so the parser must read past the
            // declaration and still return false.
            string reply = results == null ? "<?xml version=\"1.0\"?>" + Error
                : "<results>" + string.Concat(results.Split('|').Select(r => "<result>" + r + "</result>")) + "</results>";
            var fake = new FakeArgus { ["updateArgusServiceCategories"] = reply };

            Assert.Equal(expected, fake.Wrapper().UpdateArgusServiceCategories());
            // Whatever the reply, the request always lists four pipe-separated categories.
            Assert.Equal(4, fake.Request<updateArgusServiceCategoriesRequest>().Body.serviceCategories.Split('|').Length);
        }

        [Fact]
        public void Unreachable_server_is_a_connection_failure()
        {
            // The constructor is expected to fail with ArgusConnectionFailureException when its
            // endpoint cannot be reached; the other tests avoid it by building the wrapper through
            // Wrapper().
            Assert.Throws<ArgusConnectionFailureException>(() => new ArgusWrapper("user", "password", "http://localhost:1/ArgusWebServiceAPI"));
        }

        /// <summary>
        /// Answers each ArgusWebServiceAPI operation with the reply set for its name and keeps the requests.
        /// </summary>
        private sealed class FakeArgus : RealProxy
        {
            /// <summary>
            /// Preset so every fake answers getAddressFieldList without each test setting it. Any
            /// operation without a reply makes the dictionary lookup in Invoke throw
            /// KeyNotFoundException.
            /// </summary>
            private readonly Dictionary<string, string> _replies = new Dictionary<string, string> { ["getAddressFieldList"] = "<fields><field>service_foreign_key</field></fields>" };
            /// <summary>
            /// The first argument of each call, in call order.
            /// </summary>
            public readonly List<object> Requests = new List<object>();

            public FakeArgus() : base(typeof(ArgusWebServiceAPI)) { }

            /// <summary>
            /// A set-only indexer lets tests fill replies in an object initialiser; setting the
            /// same name again replaces the earlier reply.
            /// </summary>
            public string this[string operation] { set { _replies[operation] = value; } }

            /// <summary>
            /// Single throws unless exactly one request of type T was made, so reading a request
            /// also checks its operation ran once.
            /// </summary>
            public T Request<T>() { return Requests.OfType<T>().Single(); }

            public ArgusWrapper Wrapper()
            {
                // GetUninitializedObject creates the wrapper without running its constructor, so
                // no connection attempt happens. Only _argus and _sessionId are then set by
                // reflection; every other field keeps its default.
                var wrapper = (ArgusWrapper)FormatterServices.GetUninitializedObject(typeof(ArgusWrapper));
                typeof(ArgusWrapper).GetField("_argus", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(wrapper, GetTransparentProxy());
                typeof(ArgusWrapper).GetField("_sessionId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(wrapper, "session1");
                return wrapper;
            }

            /// <summary>
            /// Builds the object a message-contract client method returns: an instance of the
            /// method's return type whose Body field holds a body object, with the body's "return"
            /// field set to the preset string.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                Requests.Add(call.Args[0]);
                FieldInfo bodyField = method.ReturnType.GetField("Body");
                object body = Activator.CreateInstance(bodyField.FieldType);
                bodyField.FieldType.GetField("return").SetValue(body, _replies[method.Name]);
                object response = Activator.CreateInstance(method.ReturnType);
                bodyField.SetValue(response, body);
                // A ReturnMessage with no out arguments hands the response back through the proxy
                // as the method's return value.
                return new ReturnMessage(response, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
