using System;
using System.Diagnostics;
using System.IO;

namespace Renmera.Common
{
    /// <summary>
    /// Installs and removes the Windows service through the service control command "sc", found
    /// on the PATH. sc writes to this console; a non-zero exit code is reported.
    /// </summary>
    public static class InstallHelper
    {
        public static void InstallService(string exePath, string serviceName, string displayName, string description)
        {
            if (RunSc("create " + serviceName + " binPath= " + Quote(exePath) + " DisplayName= " + Quote(displayName) + " start= auto") == 0)
                RunSc("description " + serviceName + " " + Quote(description));
        }

        public static void UninstallService(string serviceName)
        {
            RunSc("delete " + serviceName);
        }

        private static string Quote(string s)
        {
            return "\"" + (s ?? "").Replace("\"", "\\\"") + "\"";
        }

        private static int RunSc(string arguments)
        {
            ProcessStartInfo psi = new ProcessStartInfo(FindSc(), arguments);
            psi.UseShellExecute = false;
            using (Process p = Process.Start(psi))
            {
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    Console.WriteLine("sc " + arguments + " failed with exit code " + p.ExitCode);
                    ZedLog.Log(LogCategory.Error, "sc " + arguments + " failed with exit code " + p.ExitCode);
                }
                return p.ExitCode;
            }
        }

        /// <summary>
        /// sc (sc.exe on Windows) from the PATH; the bare name when it is not there.
        /// </summary>
        private static string FindSc()
        {
            string name = Path.DirectorySeparatorChar == '\\' ? "sc.exe" : "sc";
            foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
            {
                try
                {
                    string candidate = Path.Combine(dir.Trim('"'), name);
                    if (dir.Length > 0 && File.Exists(candidate))
                        return candidate;
                }
                catch (ArgumentException)
                {
                }
            }
            return name;
        }
    }
}
