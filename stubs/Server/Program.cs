// Stand-in for the PI Web API, tag-list API and app backend servers: the program.
//   dotnet run --project stubs/Server -- [--data <file>] [--ca <file>] [--port <n>]
// Defaults: data.json beside Server.csproj, /tmp/lanlalor/ca.pem, proxy port 8866.
namespace Server
{
    static class Program
    {
        public static int Main(string[] args)
        {
            string data = null, ca = "/tmp/lanlalor/ca.pem";
            int port = 8866;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": data = args[i + 1]; break;
                    case "--ca": ca = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    default:
                        Console.Error.WriteLine($"unknown option {args[i]}; use --data <file> --ca <file> --port <n>");
                        return 2;
                }
            }
            using ServerHost host = ServerHost.Start(data ?? DefaultDataFile(), ca, port);
            Console.WriteLine($"proxy {host.ProxyUri.GetLeftPart(UriPartial.Authority)}");
            host.WaitForShutdown();
            return 0;
        }

        // data.json beside Server.csproj: found upwards from the build output, else under the current folder.
        static string DefaultDataFile()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Server.csproj")))
                {
                    return Path.Combine(dir.FullName, "data.json");
                }
            }
            return File.Exists("data.json") ? "data.json" : Path.Combine("stubs", "Server", "data.json");
        }
    }
}
