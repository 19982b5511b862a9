// Stand-in for the Ixdaria API server: `mono IxdariaApi.exe [--port 8910] [--apikey KEY] [--jwt TOKEN]` serves until killed.
using System;
using System.Threading;

namespace IxdariaApi
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8910;
            string apiKey = null, jwt = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--apikey": apiKey = args[i + 1]; break;
                    case "--jwt": jwt = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("usage: IxdariaApi.exe [--port 8910] [--apikey KEY] [--jwt TOKEN]");
                        return 2;
                }
            }

            var server = new ApiServer(port, apiKey, jwt);
            server.Start();
            Console.WriteLine("Ixdaria API stand-in listening on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
