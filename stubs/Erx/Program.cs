// Stand-in for the eRx script-exchange adapter: hosts the project's own IScriptExchangeAdapterOutbound contract (SOAP 1.1,
// BasicHttpBinding) at http://localhost:{port}/StandardAdapterService.svc/outbound/basic.
// State lives in memory: the SCIDs issued to each sender, the prescriptions sent with them (ERX001) and the state of their items,
// cancellations (ERX023), and the dispensing notifications pending for each prescriber (ERX007 hands out a batch of them,
// ERX047 acknowledges the batch by its token). Only GenerateSCIDWithSenderId and SendErxMessageWithSenderId are served (the
// service calls no other operation). Replies carry <OperationResult><Status>Success|Error</Status>[<Message>..]</OperationResult>.
// The pharmacy side is a line on standard input, answered with one line on standard output:
//   dispense|SCID|sequence|quantity|pharmacy|product[|notes]   one supply of the item (the original is supply 0, then one per repeat)
//   show|SCID                                                  the sender and each item as sequence:state
// Usage: ErxStub.exe [port]   (default 60100)
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using RenleRio.eRxService;

namespace ErxStub
{
    static class Program
    {
        static void Main(string[] args)
        {
            string url = "http://localhost:" + (args.Length > 0 ? args[0] : "60100") + "/StandardAdapterService.svc/outbound/basic";
            var adapter = new Adapter();
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = 16 << 20, MaxBufferSize = 16 << 20, ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max };
            var host = new ServiceHost(adapter, new Uri(url));
            host.AddServiceEndpoint(typeof(IScriptExchangeAdapterOutbound), binding, "");
            host.Open();
            Console.WriteLine("eRx stand-in listening on " + url);
            string line;
            while ((line = Console.ReadLine()) != null)
                if (line.Trim() != "") Console.WriteLine(adapter.Command(line.Trim()));
            Thread.Sleep(Timeout.Infinite); // standard input closed: keep serving
        }
    }

    class Item
    {
        public int Sequence, Repeats, Supplies;
        public string State = "Prescribed";
        public XElement Prescribed;
    }

    class Script
    {
        public string Scid, Sender;
        public XElement Message;
        public readonly SortedDictionary<int, Item> Items = new SortedDictionary<int, Item>();
    }

    class Batch
    {
        public string Token;
        public List<XElement> Notifications;
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    class Adapter : IScriptExchangeAdapterOutbound
    {
        static readonly XNamespace Ns = "http://erx.com.au/integration/v1";
        readonly object _lock = new object();
        readonly Dictionary<string, string> _issued = new Dictionary<string, string>(); // SCID -> sender
        readonly Dictionary<string, Script> _scripts = new Dictionary<string, Script>();
        readonly Dictionary<string, List<XElement>> _pending = new Dictionary<string, List<XElement>>(); // prescriber -> notifications
        readonly Dictionary<string, Batch> _batches = new Dictionary<string, Batch>(); // prescriber -> batch not yet acknowledged

        public string GenerateSCIDWithSenderId(string senderid)
        {
            if (string.IsNullOrEmpty(senderid)) throw new FaultException("A sender id is required");
            lock (_lock)
            {
                string scid;
                do scid = Guid.NewGuid().ToString("N").Substring(0, 18).ToUpperInvariant(); while (_issued.ContainsKey(scid));
                _issued[scid] = senderid;
                return scid;
            }
        }

        public ErxAdapterMessage SendErxMessageWithSenderId(object message, string messagetype, Guid conversationid, string senderid, string destinationid)
        {
            XElement request;
            try { request = XDocument.Parse(message as string ?? "").Root; }
            catch (Exception ex) { return Reply("ePrescriptionResponse", "The message is not XML: " + ex.Message); }
            lock (_lock)
            {
                switch (messagetype)
                {
                    case "ERX001": return Prescribe(request, senderid ?? "");
                    case "ERX023": return Cancel(request, senderid ?? "");
                    case "ERX007": return Notifications(request, senderid ?? "");
                    case "ERX047": return Acknowledge(request, senderid ?? "");
                    default: return Reply("ePrescriptionResponse", "Message type " + messagetype + " is not supported");
                }
            }
        }

        ErxAdapterMessage Prescribe(XElement request, string sender)
        {
            string scid = Value(request, "SCID"), issuedTo;
            var script = new Script { Scid = scid, Sender = sender, Message = request };
            string error = string.IsNullOrEmpty(scid) ? "The prescription has no SCID"
                : !_issued.TryGetValue(scid, out issuedTo) ? "SCID " + scid + " was not issued by this adapter"
                : issuedTo != sender ? "SCID " + scid + " was issued to another sender"
                : _scripts.ContainsKey(scid) ? "SCID " + scid + " has already been used" : null;
            foreach (var element in Items(request))
            {
                int sequence, repeats;
                if (error != null) break;
                if (!int.TryParse(Value(element, "Sequence"), out sequence) || script.Items.ContainsKey(sequence))
                    error = "An item has no Sequence or repeats one";
                else
                {
                    var prescribed = Child(Child(element, "Content"), "PrescribedItem");
                    int.TryParse(Value(prescribed, "NumberOfRepeatsAuthorised"), out repeats);
                    script.Items[sequence] = new Item { Sequence = sequence, Repeats = repeats, Prescribed = prescribed };
                }
            }
            if (error == null && script.Items.Count == 0) error = "The prescription has no items";
            if (error != null) return Reply("ePrescriptionResponse", error);
            _scripts[scid] = script;
            return Reply("ePrescriptionResponse", null);
        }

        ErxAdapterMessage Cancel(XElement request, string sender)
        {
            string scid = Value(request, "SCID");
            Script script;
            if (!_scripts.TryGetValue(scid ?? "", out script) || script.Sender != sender)
                return Reply("ePrescriptionResponse", "No prescription with SCID " + scid + " from this sender");
            var cancelled = new List<Item>();
            foreach (var element in Items(request))
            {
                int sequence;
                Item item;
                if (!int.TryParse(Value(element, "Sequence"), out sequence) || !script.Items.TryGetValue(sequence, out item))
                    return Reply("ePrescriptionResponse", "The prescription has no item " + Value(element, "Sequence"));
                if (Value(element, "State") != "Cancelled")
                    return Reply("ePrescriptionResponse", "Item " + sequence + ": only a cancellation can be sent for a sent prescription");
                if (item.State == "Cancelled" || item.Supplies > item.Repeats)
                    return Reply("ePrescriptionResponse", "Item " + sequence + " is " + (item.State == "Cancelled" ? "already cancelled" : "fully dispensed"));
                cancelled.Add(item);
            }
            if (cancelled.Count == 0) return Reply("ePrescriptionResponse", "The cancellation names no item");
            cancelled.ForEach(i => i.State = "Cancelled");
            return Reply("ePrescriptionResponse", null);
        }

        ErxAdapterMessage Notifications(XElement request, string sender)
        {
            int size;
            if (!int.TryParse(Value(request, "BatchSize"), out size) || size < 1) size = 10;
            var pending = Pending(sender);
            var batch = new Batch { Token = Guid.NewGuid().ToString(), Notifications = pending.Take(size).ToList() };
            _batches[sender] = batch; // a batch that was never acknowledged is handed out again
            return Message(new XElement(Ns + "ePrescriptionNotificationResponse",
                new XElement(Ns + "EPrescriptions", batch.Notifications.Select(n => new XElement(n))),
                new XElement(Ns + "NotificationBatchToken", batch.Token),
                new XElement(Ns + "TotalNotifications", pending.Count),
                Result(null)));
        }

        ErxAdapterMessage Acknowledge(XElement request, string sender)
        {
            string token = Value(request, "NotificationBatchToken");
            Batch batch;
            if (!_batches.TryGetValue(sender, out batch) || batch.Token != token)
                return Reply("ePrescriptionNotificationAckResponse", "No notification batch " + token + " is waiting for this sender");
            _batches.Remove(sender);
            Pending(sender).RemoveAll(batch.Notifications.Contains);
            return Reply("ePrescriptionNotificationAckResponse", null);
        }

        /// <summary>The pharmacy side: a supply of an item, which becomes a notification for the prescriber; or a look at a prescription.</summary>
        public string Command(string line)
        {
            var f = line.Split('|');
            lock (_lock)
            {
                Script script;
                Item item;
                int sequence, quantity;
                if (f.Length < 2 || !_scripts.TryGetValue(f[1], out script)) return "error no prescription with SCID " + (f.Length > 1 ? f[1] : "");
                if (f[0] == "show") return "script " + script.Scid + " " + script.Sender + " " + string.Join(" ", script.Items.Values.Select(i => i.Sequence + ":" + i.State));
                if (f[0] != "dispense" || f.Length < 6) return "error usage: dispense|SCID|sequence|quantity|pharmacy|product[|notes] or show|SCID";
                if (!int.TryParse(f[2], out sequence) || !script.Items.TryGetValue(sequence, out item)) return "error no item " + f[2];
                if (!int.TryParse(f[3], out quantity) || quantity < 1) return "error the quantity must be a positive number";
                if (item.State == "Cancelled" || item.Supplies > item.Repeats) return "error item " + sequence + " is " + (item.State == "Cancelled" ? "cancelled" : "fully dispensed");
                int supply = item.Supplies++;
                item.State = "Dispensed";
                Pending(script.Sender).Add(new XElement(Ns + "EPrescription", new XElement(Ns + "SCID", script.Scid),
                    new XElement(Ns + "Items", new XElement(Ns + "Item", new XElement(Ns + "Sequence", sequence), new XElement(Ns + "State", item.State),
                        new XElement(Ns + "Content",
                            item.Prescribed != null ? new XElement(item.Prescribed) : new XElement(Ns + "PrescribedItem", new XElement(Ns + "NumberOfRepeatsAuthorised", item.Repeats)),
                            new XElement(Ns + "Pharmacy", new XElement(Ns + "PharmacyName", f[4])),
                            new XElement(Ns + "DispensedItem", new XElement(Ns + "DispenseDate", DateTime.Now.ToString("s")),
                                new XElement(Ns + "SupplyNumber", supply), new XElement(Ns + "DispensedItemDescription", f[5]),
                                new XElement(Ns + "DispensedQuantity", quantity), new XElement(Ns + "PharmacyNotes", f.Length > 6 ? f[6] : "")))))));
                return "dispensed " + script.Scid + " " + sequence + " supply " + supply;
            }
        }

        List<XElement> Pending(string sender)
        {
            List<XElement> list;
            if (!_pending.TryGetValue(sender, out list)) _pending[sender] = list = new List<XElement>();
            return list;
        }

        static IEnumerable<XElement> Items(XElement message)
        {
            var items = Child(message, "Items");
            return items == null ? Enumerable.Empty<XElement>() : items.Elements().Where(e => e.Name.LocalName == "Item");
        }

        // Children by local name, as the service reads the adapter's replies.
        static XElement Child(XElement element, string name)
        {
            return element == null ? null : element.Elements().FirstOrDefault(e => e.Name.LocalName == name);
        }

        static string Value(XElement element, string name)
        {
            var child = Child(element, name);
            return child == null ? null : child.Value.Trim();
        }

        static XElement Result(string error)
        {
            return new XElement(Ns + "OperationResult", new XElement(Ns + "Status", error == null ? "Success" : "Error"),
                error == null ? null : new XElement(Ns + "Message", error));
        }

        static ErxAdapterMessage Reply(string root, string error)
        {
            return Message(new XElement(Ns + root, Result(error)));
        }

        static ErxAdapterMessage Message(XElement payload)
        {
            return new ErxAdapterMessage { Header = new ErxAdapterMessageHeader(), Payload = payload.ToString(SaveOptions.DisableFormatting) };
        }

        /// <summary>
        /// The real eRx adapter serves GenerateSCID, SendErxMessage, Ping, PingWithSenderId and
        /// GetAdapterVersion, but this stub answers each of these five with a
        /// NotSupportedException, which WCF returns to the caller as a SOAP fault.
        /// </summary>
        public string GenerateSCID() { throw new NotSupportedException("GenerateSCID: the service sends its sender id"); }
        public ErxAdapterMessage SendErxMessage(object message, string messagetype, Guid conversationid, string destinationid) { throw new NotSupportedException("SendErxMessage: the service sends its sender id"); }
        public PingResult[] Ping() { throw new NotSupportedException("Ping is not served"); }
        public PingResult[] PingWithSenderId(string senderId) { throw new NotSupportedException("PingWithSenderId is not served"); }
        public AdapterVersion GetAdapterVersion() { throw new NotSupportedException("GetAdapterVersion is not served"); }
    }
}
