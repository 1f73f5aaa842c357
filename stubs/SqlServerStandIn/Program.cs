// Stand-in for SQL Server, used only to run the project here:
//   mono SqlServerStandIn.exe <port> <seed.sql> [<database name>] [<more seed.sql> ...]
// serves the seed scripts' database on 127.0.0.1:<port> until killed.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono SqlServerStandIn.exe <port> <seed.sql> [<database name>] [<more seed.sql> ...]");
                return 2;
            }
            string seed = string.Join("\n", args.Skip(1).Where((a, i) => i != 1).Select(File.ReadAllText));
            var server = new Server(seed, args.Length > 2 ? args[2] : "StandIn");
            server.Start(int.Parse(args[0]));
            Console.WriteLine("listening on 127.0.0.1," + server.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
