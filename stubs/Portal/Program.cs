// Stands in for the course portal: the command line that starts the portal stand-in.
using System;
using System.Threading;

namespace Stubs.Portal
{
    /// <summary>
    /// Starts the portal: `--data FILE`, `--prefix URL`, `--state FILE`; Enter stops it, and without a console it runs until killed.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dataFile = null;
            string stateFile = null;
            var prefix = "http://127.0.0.1:80/";
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": dataFile = args[i + 1]; break;
                    case "--prefix": prefix = args[i + 1]; break;
                    case "--state": stateFile = args[i + 1]; break;
                }
            }

            var server = PortalServer.Start(dataFile, prefix, stateFile);
            Console.WriteLine($"[portal] listening on {prefix}; press Enter to stop");
            if (Console.ReadLine() == null)
            {
                // Started in the background (stdin at its end): serve until killed.
                Thread.Sleep(Timeout.Infinite);
            }
            server.Stop();
        }
    }
}
