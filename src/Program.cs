/*
 * Entry point of a Windows service. The first argument, lowercased, chooses between installing,
 * uninstalling or running in the console; any other argument, or none, hands a new ClinicalService
 * to the service control manager.
 */
using System;
using System.Reflection;
using System.ServiceProcess;
using Renmera.Common;

namespace RenleRio
{
    class Program
    {
        
        static void Main(params string[] args)
        {
            string serviceMaintenanceParam = string.Empty;

            if (args.Length > 0)
            {
                serviceMaintenanceParam = args[0].ToLowerInvariant();
            }

            // Called before the switch, so it runs in every mode, not only on install.
            ClinicalService.beforeInstall();

            switch (serviceMaintenanceParam)
            {
                case "-i":
                case "--install":
                    InstallHelper.InstallService(Assembly.GetExecutingAssembly().Location, ClinicalService.serviceName, ClinicalService.displayName, ClinicalService.serviceDescription);
                    break;
                case "-u":
                case "--uninstall":
                    InstallHelper.UninstallService(ClinicalService.serviceName);
                    break;
                case "-c":
                case "--console":
                    ClinicalService svc = new ClinicalService();
                    // The whole argument array is passed on, including the console flag itself.
                    svc.RunConsole(args);
                    break;
                default:
                    ServiceBase[] ServicesToRun;

                    ServicesToRun = new ServiceBase[] { new ClinicalService() };

                    ServiceBase.Run(ServicesToRun);
                    break;
            }


        }
    }
}
