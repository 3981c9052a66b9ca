namespace BEHEPCSMon
{
    using System;
    using System.ServiceProcess;
    using System.Threading;
    using Common;

    /// <summary>
    /// The start: run from a console (interactive), the jobs run until Enter or Ctrl+C is pressed;
    /// started by the service control manager, the program runs as a Windows service.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Mono reports every process as not interactive, so mono-service runs this console path
            // too, with stdin closed: ReadLine then gives null, which doesn't stop the jobs; kill does.
            if (!Environment.UserInteractive && Type.GetType("Mono.Runtime") == null)
            {
                ServiceBase.Run(new MonitorService());
                return;
            }

            new Startup(false).Run();
            Console.WriteLine("Press Enter or Ctrl+C to stop.");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            new Thread(() => { if (Console.ReadLine() != null) stop.Set(); }) { IsBackground = true }.Start();
            stop.WaitOne();
        }
    }

    public class MonitorService : ServiceBase
    {
        public MonitorService()
        {
            ServiceName = Constants.ServiceName;
        }

        protected override void OnStart(string[] args)
        {
            new Startup(true).Run();
        }
    }
}
