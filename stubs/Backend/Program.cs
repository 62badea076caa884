// Stand-in server for the app's backend and the directions web service: dotnet run -- <port>
using System;
using System.Threading;

namespace TeltaNex.Backend
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (var server = new BackendServer(port))
            {
                Console.WriteLine("Serving the backend and directions stand-ins on " + server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
