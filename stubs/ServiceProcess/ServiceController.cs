// Stand-in for System.ServiceProcess, the Windows service control manager, which Mono does not implement on Linux.
// The installed services are the programs <name>.exe in the folder that SERVICES_DIR names; Start() runs one
// under mono and keeps its process id in <name>.pid beside it, by which Status and Stop() find it.
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, StartPending, StopPending, Running, ContinuePending, PausePending, Paused }

    public class ServiceController
    {
        private static string Folder => Environment.GetEnvironmentVariable("SERVICES_DIR");

        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; }

        private string PidFile => Path.Combine(Folder, ServiceName + ".pid");

        public ServiceControllerStatus Status => RunningProcess() != null ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;

        public static ServiceController[] GetServices() => string.IsNullOrEmpty(Folder) ? new ServiceController[0]
            : Directory.GetFiles(Folder, "*.exe").Select(f => new ServiceController(Path.GetFileNameWithoutExtension(f))).ToArray();

        public void Start()
        {
            var exe = Path.Combine(Folder, ServiceName + ".exe");
            var process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false });
            File.WriteAllText(PidFile, process.Id.ToString());
        }

        // This stand-in never pauses a service, so there is none to continue.
        public void Continue() => throw new InvalidOperationException(ServiceName + " is not paused");

        public void Stop() => RunningProcess()?.Kill();

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var end = DateTime.Now + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.Now > end) throw new TimeoutException("service did not reach " + desiredStatus);
                Thread.Sleep(100);
            }
        }

        private Process RunningProcess()
        {
            try
            {
                var process = Process.GetProcessById(int.Parse(File.ReadAllText(PidFile)));
                return process.HasExited ? null : process;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
