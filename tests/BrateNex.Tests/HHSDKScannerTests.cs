using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DrataVio;
using Xunit;

namespace BrateNex.Tests
{
    /// <summary>
    /// Runs the scanner on a pty pair from socat; the test process needs stubs/modemctl.so in
    /// LD_PRELOAD, since Mono's SerialPort cannot open a pty without it.
    /// </summary>
    public class HHSDKScannerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly List<Process> processes = new List<Process>();
        private readonly List<string> messages = new List<string>();
        private readonly Form form = new Form();

        public HHSDKScannerTests()
        {
            Directory.CreateDirectory(folder);
            IntPtr handle = form.Handle;
        }

        public void Dispose()
        {
            foreach (Process process in processes)
            {
                try
                {
                    process.Kill();
                }
                catch (InvalidOperationException)
                {
                    // socat and the device end by themselves once the scanner closes its end.
                }
            }
            form.Dispose();
            Directory.Delete(folder, true);
        }

        private void Start(string file, string arguments)
        {
            processes.Add(Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false }));
        }

        /// <summary>
        /// Makes a linked pty pair and gives the scanner's end; the device's end is that path with "-device".
        /// </summary>
        private string SerialLine()
        {
            string port = Path.Combine(folder, "scanner");
            Start("socat", "pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + port + "-device");
            for (int i = 0; i < 50 && !File.Exists(port + "-device"); i++)
                Thread.Sleep(100);
            return port;
        }

        private HHSDKScanner Scanner(string baudRate, string port)
        {
            HHSDKScanner scanner = new HHSDKScanner(baudRate, "None", "One", "8", port, form);
            scanner.ScannerDelegate = (s, type) => messages.Add(type + ": " + s);
            return scanner;
        }

        /// <summary>
        /// Starts the stand-in scanner (stubs/scanner-device) on the device's end of the line.
        /// </summary>
        private void StartDevice(string port)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            Start(Path.Combine(root, "stubs", "scanner-device"), port + "-device 4006381333931");
        }

        [Fact]
        public void OpenPortConfiguresTheStandInScanner()
        {
            string port = SerialLine();
            StartDevice(port);
            HHSDKScanner scanner = Scanner("9600", port);
            Assert.True(scanner.OpenPort(), string.Join("\n", messages));
            Assert.Empty(messages);
            scanner.ClosePort();
            Assert.StartsWith("Normal: Port CLOSED at ", Assert.Single(messages));
        }

        [Fact]
        public void ClosePortDuringAScanEndsItSoTheScanAfterReopeningRunsItsFullTimeout()
        {
            string port = SerialLine();
            StartDevice(port);
            HHSDKScanner scanner = Scanner("9600", port);
            Assert.True(scanner.OpenPort());
            scanner.ScanStart();
            scanner.ClosePort();
            Assert.True(scanner.OpenPort());
            scanner.ScanStart();
            DateTime started = DateTime.Now;
            // Mono never raises DataReceived, so the scan ends in Timeout, 5100 ms after it started.
            while (!messages.Contains("Timeout: Timeout") && DateTime.Now < started.AddSeconds(10))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.Contains("Timeout: Timeout", messages);
            Assert.InRange((DateTime.Now - started).TotalMilliseconds, 4600, 8000);
            scanner.ClosePort();
        }

        [Fact]
        public void OpenPortReportsAnErrorAndFailsWithoutAScannerOrWithBadSettings()
        {
            string port = SerialLine();
            Assert.False(Scanner("9600", port).OpenPort());
            Assert.Equal(new[] { "Error: Scanner not found!" }, messages);
            messages.Clear();
            Assert.False(Scanner("fast", port).OpenPort());
            Assert.Equal(new[] { "Error: Input string was not in a correct format." }, messages);
        }
    }
}
