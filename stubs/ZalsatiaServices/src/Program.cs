// Stand-in for the Zalsatia web services (citations, cite format, check quotes, TOA, work
// folders, sign-in/entitlement, preferences, version config), run as a console program:
// ZalsatiaServices.exe [dataFolder] [port]: port 8740 unless given (0: a free one), the "ServiceUrl" of the add-in's
// shipped ConfigManager.xml; point that setting at the address printed when another port is used.
using System;
using System.Threading;

namespace ZalsatiaServices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var server = new ZalsatiaServicesServer(args.Length > 0 ? args[0] : null, args.Length > 1 ? int.Parse(args[1]) : 8740))
            {
                Console.WriteLine("Zalsatia services listening on " + server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
