using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Jaldenix.Filter.Driver;
using Xunit;

namespace Jaldenix.Filter.Tests
{
    /// <summary>
    /// Pseudo-terminal pairs made by socat, with the pump stand-in on one end: two pumps, one
    /// behind an echoing bus and one end with nothing on it. The controller, a process-wide
    /// singleton, is created once and opened on the first pump.
    /// </summary>
    public class PumpFixture : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jaldenix-" + Guid.NewGuid().ToString("N"));
        private readonly List<Process> _processes = new List<Process>();

        public PumpFixture()
        {
            Directory.CreateDirectory(_folder);
            PumpPort = StartPump("pump", "");
            SecondPumpPort = StartPump("second", "");
            EchoPort = StartPump("echo", "--echo");
            SilentPort = StartPair("silent");

            FilterController.CreateInstance();
            Controller = FilterController.Instance;
            Controller.InitializeFilterDriver(PumpPort);
        }

        public FilterController Controller { get; private set; }
        public string PumpPort { get; private set; }
        public string SecondPumpPort { get; private set; }
        public string EchoPort { get; private set; }
        public string SilentPort { get; private set; }

        /// <summary>
        /// Opens the controller on the first pump again, as a plain serial device.
        /// </summary>
        public void Restore()
        {
            Controller.SetDeviceType(false);
            Controller.InitializeFilterDriver(PumpPort);
        }

        private string StartPump(string name, string options)
        {
            string driverEnd = StartPair(name);
            Process pump = Start("dotnet", string.Format("\"{0}\" {1}/{2}A {3}",
                Path.Combine(AppContext.BaseDirectory, "PumpStandIn.dll"), _folder, name, options));
            // The stand-in prints its first line once its port is open.
            pump.StandardOutput.ReadLine();
            return driverEnd;
        }

        private string StartPair(string name)
        {
            string end = Path.Combine(_folder, name);
            Start("socat", string.Format("pty,raw,echo=0,link={0}A pty,raw,echo=0,link={0}B", end));
            for (int i = 0; i < 100 && !(File.Exists(end + "A") && File.Exists(end + "B")); i++)
            {
                Thread.Sleep(50);
            }
            return end + "B";
        }

        private Process Start(string fileName, string arguments)
        {
            Process process = Process.Start(new ProcessStartInfo(fileName, arguments)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            });
            _processes.Add(process);
            return process;
        }

        public void Dispose()
        {
            Controller.UninitializeCurrentPort();
            foreach (Process process in _processes)
            {
                process.Kill();
            }
            Directory.Delete(_folder, true);
        }
    }

    [CollectionDefinition("Pump")]
    public class PumpCollection : ICollectionFixture<PumpFixture>
    {
    }
}
