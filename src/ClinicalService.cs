using System;
using System.Configuration.Install;
using System.Data.SqlClient;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceProcess;
using System.Threading;
using FirebirdSql.Data.FirebirdClient;
using Nehta.VendorLibrary.Common;
using Nehta.VendorLibrary.PCEHR;
using Nehta.VendorLibrary.PCEHR.PCEHRProfile;
using RenleRio.Messaging;
using RenleRio.Messaging.Argus;
using Renmera.Common;

namespace RenleRio
{
    /// <summary>
    /// Windows service host. The name set in beforeInstall depends on the executable's file name.
    /// </summary>
    public class ClinicalService : ServiceBase
    {
        public static string serviceName { get; set; }
        public static string displayName { get; set; }
        public static string serviceDescription { get; set; }

        public static void beforeInstall()
        {

            // An executable named RenmeraV2ClinicalService.exe installs under the V2 names, which
            // lets two copies run side by side. Any other file name gets the default names.
            if (Assembly.GetExecutingAssembly().Location.EndsWith("RenmeraV2ClinicalService.exe", StringComparison.CurrentCultureIgnoreCase))
            {
                displayName = "Renmera V2 Clinical Service";
                serviceDescription = "RenleRio";
                serviceName = "RenmeraV2ClinicalService";
                return;
            }

            displayName = "RenmeraClinical";
            serviceDescription = "RenleRio";
            serviceName = "RenmeraClinical";

        }
        private const int DaysSinceCurrent = 3;
        /// <summary>
        /// The value is in milliseconds: 300000 ms is 5 minutes.
        /// </summary>
        private const int TimerInterval = 300000;//300000 5 minutes
        private ServiceHost _serviceHost;
        private JobThread _jobThread;
        private ErxNotification _erxNotification;
        private Thread _messagingCapabilitiesThread;
        private MessagingCapabilities _messagingCapabilities;
        private ArgusSMDStatusTracking _argusSMDStatusTracking;
        private CRLUpdateThread _crlUpdateThread;
        private string _iniLocation;
        private System.ComponentModel.IContainer components;

        private void ThreadMessagingCapabilities() 
        { 
            _messagingCapabilities = new MessagingCapabilities();
            _messagingCapabilities.PublishAllDatabases();
        }

        public ClinicalService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hosts the web service at the listen URL from officeapp_srv.ini and starts the workers.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            _iniLocation = Config.OfficeAppServerIniLocation;
            string url = IniFileUtils.GetIniSetting(_iniLocation, "Web Service", "ListenUrl", "http://localhost:8733/RenmeraClinical/ClinicalWebService");
            // CDA documents and packages travel in the messages, so the size limits are raised.
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue, ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max };
            _serviceHost = new ServiceHost(typeof(WebService.ClinicalWebService), new Uri(url));
            _serviceHost.AddServiceEndpoint(typeof(WebService.IClinicalWebService), binding, "");
            _serviceHost.Open();

            _jobThread = new JobThread();
            _erxNotification = new ErxNotification();
            _argusSMDStatusTracking = new ArgusSMDStatusTracking(DaysSinceCurrent);
            _crlUpdateThread = new CRLUpdateThread();
            _messagingCapabilitiesThread = new Thread(ThreadMessagingCapabilities) { IsBackground = true };
            _messagingCapabilitiesThread.Start();
            ZedLog.ForceLog("Started RenleRio at " + url);
        }

        /// <summary>
        /// Event handler for when service is stopping. Close database and set Log to
        /// write to a file only.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                // A faulted host is aborted, since Close would throw and skip closing the workers;
                // a host that was never created is left alone.
                if (_serviceHost != null && _serviceHost.State == CommunicationState.Faulted)
                    _serviceHost.Abort();
                else if (_serviceHost != null)
                    _serviceHost.Close();

                if (_erxNotification != null) _erxNotification.Close();

                if (_jobThread != null) _jobThread.Close();

                if (_argusSMDStatusTracking != null)
                    _argusSMDStatusTracking.Close();

                if (_crlUpdateThread != null) _crlUpdateThread.Close();

                // Polls up to 600 times at 200 ms, which waits at most about 120 seconds for
                // everything to report closed.
                for (int i = 0; i < 600; i++)
                {
                    // A host or worker that was never created counts as closed.
                    if ((_serviceHost == null || _serviceHost.State == CommunicationState.Closed) &&
                        (_erxNotification == null || _erxNotification.IsClosed) && (_jobThread == null || _jobThread.IsClosed) &&
                        (_argusSMDStatusTracking == null || _argusSMDStatusTracking.IsClosed) && (_crlUpdateThread == null || _crlUpdateThread.IsClosed))
                    {
                        break;
                    }
                    Thread.Sleep(200);
                }


            }
            catch (Exception e)
            {
                ZedLog.Log(LogCategory.Error, "Error: Stopping RenleRio - Message " + e.Message);
            }

            // Logging stops last, so that messages written during shutdown are still recorded.
            ZedLog.ForceLog("Stopped RenleRio");
            ZedLog.StopLogging();
        }

        /// <summary>
        /// Allows the service to be run from a console app or debugged
        /// </summary>
        public void RunConsole(string[] args)
        {
            OnStart(args);
            Console.WriteLine(Assembly.GetExecutingAssembly().FullName);
            Console.WriteLine("running ... press <ENTER> to stop");
            Console.ReadLine();
            OnStop();
        }

       

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "ClinicalService";
        }
    }
}
