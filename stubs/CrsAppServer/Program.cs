// Stand-in for the CRS application server (the practice's office app server blob service).
// Start: mono stubs/CrsAppServer/bin/Debug/net48/CrsAppServer.exe <port> [officeapp_srv.ini]
// Hosts IBinaryFile at http://localhost:{port}/soap/IBinaryFile (BasicHttpBinding, as CrsAppServiceWrapper calls it) and
// serves GetBlob only: the request <GET_FILE_BLOB><PATIENT_ID/><TABLE/><FIELD/><KEY/><LOADFROM/></GET_FILE_BLOB> names a
// CRS_PATIENT_DOCUMENT (PATIENT_ID, DOCUMENT_ID = KEY) or CRS_REF_DOCUMENT (REFERRAL_ID = KEY) row and its DOCUMENT_BLOB or
// DOCUMENT_PDF_BLOB column, read from the clinical database of the [Session n] whose ServerPort is {port} in the ini
// (default: the one beside the program). Replies in chunks from LOADFROM, with <LOADFROM> (next offset) and <DATASIZE>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using FirebirdSql.Data.FirebirdClient;
using RenleRio.CRSAppServer;
using Renmera.Common;

namespace CrsAppServer
{
    /// <summary>The one operation of the project's IBinaryFile contract that the service calls.</summary>
    [ServiceContract(Name = "IBinaryFile")]
    public interface IBlobFile
    {
        [OperationContract(Action = "urn:GlobalInterface-IBinaryFile#GetBlob", ReplyAction = "*")]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc, SupportFaults = true, Use = OperationFormatUse.Encoded)]
        GetBlobResponse GetBlob(GetBlobRequest request);
    }

    static class Program
    {
        static void Main(string[] args)
        {
            int port = int.Parse(args[0], CultureInfo.InvariantCulture);
            string ini = args.Length > 1 ? args[1] : Utils.GetOfficeAppServerIni();
            string database = null;
            for (int i = 1; database == null; i++)
            {
                string section = "Session " + i, p = IniFileUtils.GetIniSetting(ini, section, "ServerPort", "");
                if (p.Length == 0) throw new ApplicationException("No session with ServerPort " + port + " in " + ini);
                if (p == args[0]) database = IniFileUtils.GetIniSetting(ini, section, "ClinicalDB", "");
            }
            var connection = new FbConnectionStringBuilder
            {
                DataSource = database.Substring(0, database.IndexOf(':')), Database = database.Substring(database.IndexOf(':') + 1),
                UserID = IniFileUtils.GetIniSetting(ini, "Database Login", "User", ""),
                Password = IniFileUtils.GetIniSetting(ini, "Database Login", "Password", ""), Port = 3050
            }.ConnectionString;
            string url = "http://localhost:" + port + "/soap/IBinaryFile";
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = 64 << 20, MaxBufferSize = 64 << 20 };
            var host = new ServiceHost(new BlobServer(connection), new Uri(url));
            host.AddServiceEndpoint(typeof(IBlobFile), binding, "");
            host.Open();
            Console.WriteLine("CRS application server stand-in listening on " + url);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    class BlobServer : IBlobFile
    {
        const int Chunk = 1 << 20; // under the wrapper's 5 MB message limit once in base64
        static readonly Dictionary<string, string> Keys = new Dictionary<string, string>
        {
            { "CRS_PATIENT_DOCUMENT", "PATIENT_ID = @patient AND DOCUMENT_ID = @key" },
            { "CRS_REF_DOCUMENT", "REFERRAL_ID = @key" }
        };
        readonly string _connection;

        public BlobServer(string connection) { _connection = connection; }

        public GetBlobResponse GetBlob(GetBlobRequest request)
        {
            try
            {
                XElement r = XElement.Parse(request.RequestXML);
                string table = (string)r.Element("TABLE"), field = (string)r.Element("FIELD"), from = (string)r.Element("LOADFROM");
                if (!Keys.ContainsKey(table) || (field != "DOCUMENT_BLOB" && field != "DOCUMENT_PDF_BLOB"))
                    return Error("Unknown blob " + table + "." + field);
                byte[] blob;
                using (var db = new FbConnection(_connection))
                using (var cmd = new FbCommand("SELECT " + field + " FROM " + table + " WHERE " + Keys[table], db))
                {
                    db.Open();
                    cmd.Parameters.AddWithValue("@patient", int.Parse((string)r.Element("PATIENT_ID")));
                    cmd.Parameters.AddWithValue("@key", int.Parse((string)r.Element("KEY")));
                    blob = cmd.ExecuteScalar() as byte[];
                }
                if (blob == null) return Error("No " + field + " in " + table + " for key " + (string)r.Element("KEY"));
                int start = string.IsNullOrEmpty(from) ? 0 : Math.Min(int.Parse(from), blob.Length), count = Math.Min(Chunk, blob.Length - start);
                byte[] data = new byte[count];
                Array.Copy(blob, start, data, 0, count);
                return new GetBlobResponse("<GET_FILE_BLOB_RESULT><LOADFROM>" + (start + count) + "</LOADFROM><DATASIZE>" + blob.Length +
                    "</DATASIZE></GET_FILE_BLOB_RESULT>", data, true);
            }
            catch (Exception e)
            {
                return Error(e.Message);
            }
        }

        static GetBlobResponse Error(string message)
        {
            return new GetBlobResponse(new XElement("GET_FILE_BLOB_RESULT", new XElement("ERROR", message)).ToString(), null, false);
        }
    }
}
