// A plain stand-in for the game's servers: runs StubServer.GameServer and StubServer.HttpServer
// (port 8080) on this machine until the process is killed. Usage: StubServer.exe [port] (default
// 5055, the port UserSc always uses); lines typed into its input are the operator's commands.
namespace StubServer
{
    using System;
    using System.Threading;

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5055;
            ServerData.LoadDataConfig(ServerData.FindRoot());
            var server = new GameServer();
            server.Start(port);
            Console.WriteLine("StubServer listening on " + server.Host + ":" + server.Port);
            var http = new HttpServer { Backend = new HttpBackend(server) };
            http.Start(8080);
            Console.WriteLine("StubServer HTTP on 127.0.0.1:" + http.Port + ", data " + http.DataPath);
            // The operator's console (GameServer.RunConsole) until the input ends; the servers run on.
            server.RunConsole(Console.In, Console.Out);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
