using System;
using System.Windows.Forms;
using DrataVio;

namespace ScanExample
{
    /// <summary>
    /// Opens the barcode scanner, starts one scan and prints every message of the scanner until
    /// the read or the timeout. Usage: ScanExample.exe PORT BAUD PARITY STOPBITS DATABITS
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.Error.WriteLine("usage: ScanExample.exe PORT BAUD PARITY STOPBITS DATABITS");
                return 2;
            }
            Form form = new Form();
            // The scanner reports through Form.Invoke, which needs the window handle.
            IntPtr handle = form.Handle;
            HHSDKScanner scanner = new HHSDKScanner(args[1], args[2], args[3], args[4], args[0], form);
            scanner.ScannerDelegate = (s, type) =>
            {
                Console.WriteLine(type + ": " + s);
                if (type == HHSDKScanner.MessageType.Incoming || type == HHSDKScanner.MessageType.Timeout)
                {
                    scanner.ClosePort();
                    Application.ExitThread();
                }
            };
            bool opened = scanner.OpenPort();
            Console.WriteLine("OpenPort: " + opened);
            if (!opened)
                return 1;
            scanner.ScanStart();
            Application.Run();
            return 0;
        }
    }
}
