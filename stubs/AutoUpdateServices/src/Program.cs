// Stand-in for the auto-updater's version service and instrumentation logger, run as a console
// program: AutoUpdateServices.exe <products.xml> [port] (port 5080 by default, as in the app's config).
using System;
using System.Threading;

namespace AutoUpdateServices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AutoUpdateServices.exe <products.xml> [port]");
                return 1;
            }
            using (UpdateServer server = new UpdateServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 5080))
            {
                Console.WriteLine("Version service and logger listening on " + server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
