using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using RenleRio.DB;
using RenleRio.WebService;
using Renmera.Common;
using Xunit;

namespace RenleRio.Tests
{
    /// <summary>
    /// Starts the service as the program does (OnStart: the web service host and the workers) in
    /// this process, and stops it through OnStop once the collection is done.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        private sealed class Service : ClinicalService
        {
            public void Start() { OnStart(new string[0]); }
            public void Stop() { OnStop(); }
        }

        private readonly Service _service = new Service();
        private readonly ChannelFactory<IClinicalWebService> _factory;
        private readonly string _ini;

        public ServiceFixture()
        {
            _ini = CrlUpdateTests.UseTestList();
            OnOwnThread(_service.Start);
            Port = DatabaseSessionHandler.GetSessions()[0].ServerPort;
            _factory = Factory(IniFileUtils.GetIniSetting(Utils.GetOfficeAppServerIni(), "Web Service", "ListenUrl", ""));
            Client = _factory.CreateChannel();
        }

        public IClinicalWebService Client { get; private set; }

        /// <summary>The ServerPort of the practice the ini names first.</summary>
        public int Port { get; private set; }

        public static ChannelFactory<IClinicalWebService> Factory(string url)
        {
            return new ChannelFactory<IClinicalWebService>(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, url);
        }

        public int Clinical(string sql)
        {
            using (var db = new DatabaseAccess(Port)) return db.ClinicalExecSql(sql);
        }

        public string ClinicalValue(string sql)
        {
            using (var db = new DatabaseAccess(Port)) return db.GetStringFromClinical("V", sql);
        }

        private static int _lastId = (int)(DateTime.UtcNow.Ticks / 10000 % 100000000) * 10;

        /// <summary>
        /// An id no earlier test run and no other test has used, so each test makes its own rows;
        /// the next nine ids are the caller's too.
        /// </summary>
        public static int NewId()
        {
            return Interlocked.Add(ref _lastId, 10);
        }

        /// <summary>Runs the program itself, as a person would from the command line.</summary>
        public static Process Mono(string exe, string args, string scFile = null)
        {
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            psi.EnvironmentVariables["PATH"] = Path.Combine(RepoRoot(), "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            if (scFile != null) psi.EnvironmentVariables["SC_SERVICES_FILE"] = scFile;
            return Process.Start(psi);
        }

        /// <summary>A localhost port no one listens on, for a stand-in server.</summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Waits until a server answers on the port (about 20 s at most).</summary>
        public static void WaitForPort(int port)
        {
            for (int i = 0; ; i++)
            {
                try { using (new TcpClient("localhost", port)) return; }
                catch (SocketException) { if (i == 100) throw; Thread.Sleep(200); }
            }
        }

        public static string RepoRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "sc"))) dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public void Dispose()
        {
            _factory.Abort();
            OnOwnThread(_service.Stop);
            CrlUpdateTests.WriteIni(Utils.GetOfficeAppServerIni(), _ini);
        }

        /// <summary>
        /// Mono's ServiceHost.Open and Close leave an ambient transaction on the calling thread, so
        /// they run on a thread of their own, as the service control manager's is in the program.
        /// </summary>
        private static void OnOwnThread(ThreadStart action)
        {
            var thread = new Thread(action);
            thread.Start();
            thread.Join();
        }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
