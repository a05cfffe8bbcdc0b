// Stand-in for the Zimbra server and the vendor's licence/config/update servers, for local runs
// and tests. Usage: mono StandInServer.exe PORT [dataFile]   (default data file: mailbox.xml
// beside the exe; static files are served from files/ beside the data file).
using System;
using System.IO;
using System.Threading;

namespace StandInServer {
    public static class Program {
        public static int Main(string[] args) {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port)) {
                Console.Error.WriteLine("usage: StandInServer.exe PORT [dataFile]");
                return 2;
            }
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mailbox.xml");
            var server = new Server(data);
            server.Start(port);
            Console.WriteLine("Stand-in server listening on " + server.BaseUrl + " (data: " + Path.GetFullPath(data) + ")");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
